using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The scripts as the engine joins them: GameObjects with their components, stepped by the
/// stand-in's loop. Each test builds its own scene.
/// </summary>
public class ScriptsTests
{
    public ScriptsTests()
    {
        EngineLoop.Clear();
    }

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

    private static BoxCollider Box(Vector3 center, Vector3 size)
    {
        BoxCollider box = new GameObject("Box").AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        return box;
    }

    private static void Run(float seconds)
    {
        for (int frame = (int)System.Math.Round(seconds / Time.deltaTime); frame > 0; frame--)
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

        EngineLoop.Frame();
        Assert.True(feet.RightFootOffsetByGravAxis >= 0);
        Assert.Equal(-1, feet.LeftFootOffsetByGravAxis);
        Assert.Equal(1, animator.GetIKPositionWeight(AvatarIKGoal.RightFoot));
        Assert.Equal(0, animator.GetIKPositionWeight(AvatarIKGoal.LeftFoot));
    }
}
