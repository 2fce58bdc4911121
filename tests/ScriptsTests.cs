using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

/// <summary>
/// The scripts as the engine joins them: GameObjects with their components, stepped by the
/// stand-in's loop. Each test builds its own scene.
/// </summary>
public class ScriptsTests
{
    /// <summary>
    /// xUnit makes a new instance per test, so FindObjectsOfType never returns the objects of
    /// earlier tests here.
    /// </summary>
    public ScriptsTests()
    {
        EngineLoop.Clear();
    }

    /// <summary>
    /// With footSpeed 5, a fading foot weight loses 5 × 0.02 = 0.1 per frame, as the last test
    /// checks.
    /// </summary>
    private static GameObject Character(Vector3 position)
    {
        GameObject character = new GameObject("Character");
        character.transform.position = position;
        character.AddComponent<Animator>();
        character.AddComponent<HumPhysic>();
        character.AddComponent<HumAimatorController>();
        FootIKPosition feet = character.AddComponent<FootIKPosition>();
        typeof(FootIKPosition).GetField("footSpeed", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(feet, 5f);
        return character;
    }

    /// <summary>
    /// Its GameObject stays at the origin unrotated, so center is the box's world position.
    /// </summary>
    private static BoxCollider Box(Vector3 center, Vector3 size)
    {
        BoxCollider box = new GameObject("Box").AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        return box;
    }

    /// <summary>
    /// Rounded to whole frames: 0.2 s is 10 frames, 2.9 s is 145.
    /// </summary>
    private static void Run(float seconds)
    {
        for (int frame = (int)Math.Round(seconds / Time.deltaTime); frame > 0; frame--)
        {
            EngineLoop.Frame();
        }
    }

    [Fact]
    public void DroppedCharacterFallsLandsAndStands()
    {
        Box(new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40));
        GameObject character = Character(new Vector3(0, 2, 0));
        Animator animator = character.GetComponent<Animator>();

        // The character is still falling from 2 m between 0.2 and 0.4 s, so its vertical velocity
        // drops by 9.81 × 0.2 = 1.962 m/s.
        Run(0.2f);
        Vector3 velocity = character.GetComponent<Rigidbody>().velocity;
        Run(0.2f);
        Assert.Equal(velocity.y + Physics.gravity.y * 0.2f, character.GetComponent<Rigidbody>().velocity.y, 2);
        Assert.False(animator.GetBool("landing"));

        Run(3f);
        Assert.True(animator.GetBool("landing"));
        Assert.InRange(character.transform.position.y, 0f, 0.1f);
    }

    [Fact]
    public void EachFootReportsItsOwnGround()
    {
        // A step under the right foot (local x 0.1) alone, its top a little above the pivot.
        Box(new Vector3(0.5f, 0.05f, 0), new Vector3(0.9f, 0.1f, 1));
        Animator animator = Character(Vector3.zero).GetComponent<Animator>();
        FootIKPosition feet = animator.GetComponent<FootIKPosition>();

        // There is no ground box here: the step spans x 0.05 to 0.95, under the right ankle at 0.1
        // but not under the left at -0.1.
        EngineLoop.Frame();
        Assert.True(feet.RightFootOffsetByGravAxis >= 0);
        Assert.Equal(-1, feet.LeftFootOffsetByGravAxis);
        Assert.Equal(1, animator.GetIKPositionWeight(AvatarIKGoal.RightFoot));
        Assert.Equal(0, animator.GetIKPositionWeight(AvatarIKGoal.LeftFoot));
    }

    [Fact]
    public void WalksRunsAndTurnsOnTheSpot()
    {
        Box(new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40));
        GameObject character = Character(Vector3.zero);
        character.AddComponent<HumUserController>();
        Animator animator = character.GetComponent<Animator>();
        CrossPlatformInputManager.SetAxis("Horizontal", 0);
        CrossPlatformInputManager.SetAxis("Vertical", 1);
        // Root motion is 1 m/s at "forward" 1, so 1 s of travel measures the settled forward
        // value: 0.5, then 1 with Jump held.
        foreach (float speed in new[] { 0.5f, 1f })
        {
            if (speed == 1f)
            {
                CrossPlatformInputManager.SetButtonDown("Jump");
            }
            Run(0.5f);
            Vector3 start = character.transform.position;
            Run(1f);
            Assert.Equal(speed, Vector3.Dot(character.transform.position - start, character.transform.forward), 2);
        }
        CrossPlatformInputManager.SetButtonUp("Jump");

        // With Vertical still 1, a sideways input leaves "turn" at 0.
        CrossPlatformInputManager.SetAxis("Horizontal", 1);
        Run(0.1f);
        Assert.Equal(0, animator.GetFloat("turn"));

        CrossPlatformInputManager.SetAxis("Vertical", 0);
        Run(0.1f);
        float yaw = character.transform.eulerAngles.y;
        Vector3 spot = character.transform.position;
        Run(1f);
        // The difference is wrapped into 0..360: a yaw going from 350 to 80 gives (80 - 350 + 360)
        // % 360 = 90.
        Assert.Equal(90, (character.transform.eulerAngles.y - yaw + 360) % 360, 0);
        Assert.Equal(1, animator.GetFloat("turn"));
        Assert.True(Vector3.Distance(spot, character.transform.position) < 0.01f);
    }

    [Fact]
    public void GravityZonePullsAwayFromItsAxis()
    {
        GameObject zone = new GameObject("Zone");
        zone.AddComponent<GravityAnomalia>();
        HumPhysic physic = Character(new Vector3(1, 1, 1)).GetComponent<HumPhysic>();

        Run(0.1f);
        // The zone is unrotated at the origin, so gravity should point along the offset with its x
        // part dropped.
        Vector3 local = physic.transform.position - zone.transform.position;
        Assert.Equal(HumPhysic.GRAVITY_STANDART, physic.Gravity.magnitude, 3);
        Assert.True(Vector3.Dot(physic.Gravity.normalized, new Vector3(0, local.y, local.z).normalized) > 0.999f);
        Assert.True(Vector3.Dot(physic.transform.up, -physic.Gravity.normalized) > 0.999f);

        // Past the zone's weight along its x axis, then past its radius.
        foreach (Vector3 offset in new[] { new Vector3(3.5f, 0, 0), new Vector3(0, 5, 0) })
        {
            zone.transform.position = physic.transform.position - offset;
            EngineLoop.Frame();
            Assert.Equal(Physics.gravity, physic.Gravity);
        }
    }

    [Fact]
    public void AdsShowAfterThreeSecondsThenEveryThirtyAtMostThrice()
    {
        StringWriter output = new StringWriter();
        // Each ad is one console line.
        Console.SetOut(output);
        UAdsManager first = new GameObject("Ads").AddComponent<UAdsManager>();
        new GameObject("Ads").AddComponent<UAdsManager>();

        float elapsed = 0;
        // Each pair gives the seconds since this test began and the number of ads expected by
        // then.
        foreach ((float until, int ads) in new[] { (2.9f, 0), (3.1f, 1), (33f, 1), (33.2f, 2), (63.2f, 3), (130f, 3) })
        {
            Run(until - elapsed);
            elapsed = until;
            Assert.Equal(ads, output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Length);
        }
        Assert.Equal(new[] { first }, UnityEngine.Object.FindObjectsOfType<UAdsManager>());
    }

    [Fact]
    public void JumpLayerFadesInThreePerSecondInTheAirAndOutOnePerSecondOnTheGround()
    {
        Box(new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40));
        Animator animator = Character(new Vector3(0, 5, 0)).GetComponent<Animator>();

        // Falling from 5 m, the weight gains 0.3 in 0.1 s, which is 3 per second.
        Run(0.1f);
        float weight = animator.GetLayerWeight(1);
        Run(0.1f);
        Assert.Equal(weight + 0.3f, animator.GetLayerWeight(1), 3);

        // Landed after about a second in the air.
        Run(1.1f);
        // A 5 m fall takes about √(2 × 5 / 9.81) ≈ 1.01 s, so the character has landed by 1.3 s.
        weight = animator.GetLayerWeight(1);
        Run(0.2f);
        Assert.Equal(weight - 0.2f, animator.GetLayerWeight(1), 3);
    }

    [Fact]
    public void LiftedFootKeepsItsPlantedPositionWhileItsWeightFades()
    {
        Box(new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40));
        BoxCollider step = Box(new Vector3(0.5f, 0.05f, 0), new Vector3(0.9f, 0.1f, 1));
        Animator animator = Character(Vector3.zero).GetComponent<Animator>();
        Run(0.5f);
        Vector3 planted = animator.GetIKPosition(AvatarIKGoal.RightFoot);
        Assert.Equal(1, animator.GetIKPositionWeight(AvatarIKGoal.RightFoot));

        // The step sinks into the ground, out of the foot's contact range.
        step.center = new Vector3(0.5f, -0.5f, 0);
        // The step's top is now at -0.45, under the ground. One frame later the goal stays put and
        // the weight is 1 - 0.02 × 5 = 0.9.
        EngineLoop.Frame();
        Assert.Equal(planted, animator.GetIKPosition(AvatarIKGoal.RightFoot));
        Assert.Equal(1 - Time.fixedDeltaTime * 5, animator.GetIKPositionWeight(AvatarIKGoal.RightFoot), 3);
    }
}
