/*
 * Feeds input and ground state into the Animator. While grounded, it sets the forward and turn
 * parameters and fades the jump layer out. While airborne, it fades the jump layer in three times
 * faster. HumPhysic reports contact through SetGroundContact, which fires the landing trigger when
 * the character goes from airborne to grounded. The input properties are written by other
 * components such as HumUserController.
 */
using UnityEngine;

public class HumAimatorController : MonoBehaviour {

    private const int JUMP_NUM_LAYER = 1;

    private Animator antr;
    private HumPhysic humPh;
    private Rigidbody rgb;

    private bool onGround = true;
    private float inputParamForward;
    private float inputParamTurn;
    private float inputParamJump;

    public float InputParamForward { get { return inputParamForward; } set { inputParamForward = value; } }
    public float InputParamTurn { get { return inputParamTurn; } set { inputParamTurn = value; } }
    public float InputParamJump { get { return inputParamJump; } set { inputParamJump = value; } }

    // Use this for initialization
    void Start () {
        antr = GetComponent<Animator>();
        humPh = GetComponent<HumPhysic>();
        rgb = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        float jumpW = antr.GetLayerWeight(JUMP_NUM_LAYER);
        if (onGround)
        {
            antr.SetFloat("forward", InputParamForward);
            // The turn parameter is only nonzero when there is no forward input, so turning
            // animates in place only; HumPhysic still rotates the body from InputParamTurn.
            if (InputParamForward == 0.0f)
            {
                antr.SetFloat("turn", InputParamTurn);
            }
            else
            {
                antr.SetFloat("turn", 0f);
            }

            if (jumpW > 0)
            {
                // With a 0.02 step each call removes 0.02, so full weight fades out in about fifty
                // steps, one second.
                antr.SetLayerWeight(JUMP_NUM_LAYER, jumpW - humPh.AnimUpdateInterval);
            }
            else if (jumpW < 0)
            {
                antr.SetLayerWeight(JUMP_NUM_LAYER, 0);
            }
        }
        else
        {
            if (jumpW < 1)
            {
                // Three times the fade-out rate: about a third of a second from 0 to 1.
                antr.SetLayerWeight(JUMP_NUM_LAYER, jumpW + humPh.AnimUpdateInterval *  3f);
            }
            else if (jumpW > 1)
            {
                antr.SetLayerWeight(JUMP_NUM_LAYER, 1);
            }

        }
    }

    public void SetGroundContact(bool isOnGround, Vector3 velocity)
    {
        if (isOnGround)
        {
            if (!onGround)
            {
                antr.SetTrigger("landing");
            }
        }
        onGround = isOnGround;
    }
}
