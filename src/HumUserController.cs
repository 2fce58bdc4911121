/*
 * Every frame, copies cross-platform input into HumAimatorController. The Vertical axis sets
 * forward input, halved unless the Jump button is held, and the Horizontal axis sets turn input.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class HumUserController : MonoBehaviour {

    private const string buttonDynamOn = "Jump";

    private HumAimatorController hac;

	// Use this for initialization
	void Start () {
        hac = GetComponent<HumAimatorController>();
    }
	
	// Update is called once per frame
	void Update () {
        if(CrossPlatformInputManager.GetButton(buttonDynamOn))
        {
            hac.InputParamForward = CrossPlatformInputManager.GetAxis("Vertical");
        }
        else
        {
            hac.InputParamForward = CrossPlatformInputManager.GetAxis("Vertical") / 2f;
        }
        hac.InputParamTurn = CrossPlatformInputManager.GetAxis("Horizontal");
    }
}
