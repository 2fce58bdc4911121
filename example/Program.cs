// Plays the engine's part: builds a scene of the scripts and runs it on lines of typed input,
// each "SECONDS VERTICAL HORIZONTAL JUMP".
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

// Makes "0.5" parse and print with a dot as the decimal mark, whatever the machine's culture.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

// The box's top face lies at y 0: its centre is at -0.5, its height is 1, and it is 40 m across.
GameObject ground = new GameObject("Ground");
ground.transform.position = new Vector3(0, -0.5f, 0);
ground.AddComponent<BoxCollider>().size = new Vector3(40, 1, 40);

// Each AddComponent runs that script's Awake at once, so an Awake sees only the components added
// above it.
GameObject character = new GameObject("Character");
character.transform.position = new Vector3(0, 2, 0);
Animator animator = character.AddComponent<Animator>();
HumPhysic physic = character.AddComponent<HumPhysic>();
character.AddComponent<HumAimatorController>();
FootIKPosition feet = character.AddComponent<FootIKPosition>();
character.AddComponent<HumUserController>();
// The engine sets the scene's serialized fields.
typeof(FootIKPosition).GetField("footSpeed", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(feet, 5f);

new GameObject("Gravity zone").AddComponent<GravityAnomalia>().transform.position = new Vector3(4, 2, 5.5f);
// The tests expect only the first of two managers to stay live.
new GameObject("Ads").AddComponent<UAdsManager>();
new GameObject("Ads").AddComponent<UAdsManager>();

string line;
for (int number = 1; (line = Console.ReadLine()) != null; number++)
{
    // A token that fails to parse becomes NaN, which rejects the whole line, as does any count
    // other than four: "1 0.5 0" is rejected.
    float[] values = line.Split(' ', StringSplitOptions.RemoveEmptyEntries)
        .Select(s => float.TryParse(s, out float v) ? v : float.NaN).ToArray();
    if (values.Length != 4 || values.Any(float.IsNaN))
    {
        Console.Error.WriteLine($"line {number}: expected SECONDS VERTICAL HORIZONTAL JUMP, got \"{line}\"");
        continue;
    }
    CrossPlatformInputManager.SetAxis("Vertical", values[1]);
    CrossPlatformInputManager.SetAxis("Horizontal", values[2]);
    // Jump stays held on later lines until a line whose fourth value is not 1 releases it.
    if (values[3] == 1)
    {
        CrossPlatformInputManager.SetButtonDown("Jump");
    }
    else
    {
        CrossPlatformInputManager.SetButtonUp("Jump");
    }
    // Rounded to 0.02 s frames: 1.5 gives 75 frames, while 0.005 or a negative time gives none and
    // the state is only printed.
    for (int frame = (int)Math.Round(values[0] / Time.deltaTime); frame > 0; frame--)
    {
        EngineLoop.Frame();
    }
    // landed is true only if the landing trigger was set since the previous line, as the trigger
    // is cleared just after printing.
    Console.WriteLine($"t={Time.time:F2} position={character.transform.position} up={character.transform.up} forward={character.transform.forward}"
        + $" gravity={physic.Gravity} toGround={physic.DistToGround:F2} animForward={animator.GetFloat("forward"):F2} animTurn={animator.GetFloat("turn"):F2}"
        + $" jumpLayer={animator.GetLayerWeight(1):F2} landed={animator.GetBool("landing")} feet={feet.LeftFootOffsetByGravAxis:F2}/{feet.RightFootOffsetByGravAxis:F2}");
    // As the animator's landing transition would.
    animator.ResetTrigger("landing");
}
