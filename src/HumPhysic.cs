/*
 * Moves the character by hand. FixedUpdate advances the Animator with the fixed step, and the
 * resulting OnAnimatorMove runs a custom gravity and ground pass before applying root motion.
 * Gravity is a settable vector whose cached direction and magnitude also steer FootIKPosition's
 * rays. Beyond GraundContactInterval the body falls. Otherwise it is pulled to the ground at a
 * speed-limited rate, and its up axis is kept opposite gravity with a separately tracked yaw.
 */
using UnityEngine;

public class HumPhysic : MonoBehaviour {

    public const float GRAVITY_STANDART = 9f;

    private HumAimatorController humAntCtrl;
    private Animator antr;
    private FootIKPosition fIKpos;
    private Rigidbody rgb;
    private CapsuleCollider cldr;

    private Vector3 gravity;
    private Vector3 gravityNormal = Vector3.down;
    private float gravityMagnit = GRAVITY_STANDART;
    private float checkGraundStartPosYCompensation = 0.7f;
    private float distToGround = 1f;
    private Vector3 prevVelocity = Vector3.zero;
    private float yAngle = 10f;
    private float animUpdateInterval;
    private bool isOnGround;

    /// <summary>
    /// Setting gravity refreshes the cached direction and magnitude; a zero vector gives a zero
    /// direction.
    /// </summary>
    public Vector3 Gravity
    {
        get
        {return gravity;}
        set
        {
            gravity = value;
            gravityNormal = gravity.normalized;
            gravityMagnit = gravity.magnitude;
        }
    }
    public Vector3 GravityNormal { get { return gravityNormal; } }
    public float GravityMagnit { get { return gravityMagnit; } }
    public float CheckGraundStartPosYCompensation { get { return checkGraundStartPosYCompensation; } }
    public float DistToGround { get { return distToGround; } }

    // Use this for initialization
    void Start () {
        humAntCtrl = GetComponent<HumAimatorController>();
        antr = GetComponent<Animator>();
        fIKpos = GetComponent<FootIKPosition>();

        Gravity = Physics.gravity;
        antr.Stop();
        // Engine gravity is off because ManualPhysicUpdate integrates the custom gravity itself,
        // and rotation is frozen so only this code orients the body.
        rgb = gameObject.AddComponent<Rigidbody>();
        rgb.useGravity = false;
        rgb.freezeRotation = true;
        cldr = gameObject.AddComponent<CapsuleCollider>();
        cldr.center = 1.1f * Vector3.up;
        cldr.radius = 0.25f;
        cldr.height = 1.2f;

        yAngle = transform.eulerAngles.y;
    }

    public float AnimUpdateInterval
    {
        get
        {
            return animUpdateInterval;
        }
    }

    void FixedUpdate()
    {
        // Stored so this class, FootIKPosition and HumAimatorController all use the same step for
        // the manual Animator update.
        animUpdateInterval = Time.fixedDeltaTime;
        antr.Update(animUpdateInterval);
    }


    void OnAnimatorMove()
    {
        ManualPhysicUpdate(animUpdateInterval);

        if (isOnGround)
        {
            transform.rotation = transform.rotation * antr.deltaRotation;
            rgb.velocity = antr.deltaPosition / animUpdateInterval;
        }
    }

    public float GraundContactInterval
    {
        get
        {
            return 0.5f;
        }
    }

    private void ManualPhysicUpdate(float timeInterval)
    {
        distToGround = GetDistPivotToGround();
        if (distToGround > GraundContactInterval)
        {
            isOnGround = false;
            // Gravity is integrated only while airborne: at 9 and a 0.02 step, speed grows by 0.18
            // each step.
            rgb.velocity = rgb.velocity + gravity * animUpdateInterval;
        }
        else
        {
            isOnGround = true;
        }

        humAntCtrl.SetGroundContact(isOnGround, rgb.velocity);
        if (isOnGround)
        {
            // Snap speed is the velocity magnitude clamped to 1..10 per second; at speed 3 and a
            // 0.02 step the limit is 0.06, so a 0.04 gap closes at once while larger gaps move
            // 0.06 per step.
            if (Mathf.Abs(distToGround) <= animUpdateInterval * 1f * Mathf.Clamp(rgb.velocity.magnitude, 1f, 10f))
            {
                transform.position += gravityNormal * distToGround;
            }
            else if (distToGround > 0)
            {
                transform.position += gravityNormal * animUpdateInterval * 1f * Mathf.Clamp(rgb.velocity.magnitude, 1f, 10f);
            }
            else
            {
                transform.position -= gravityNormal * animUpdateInterval * 1f * Mathf.Clamp(rgb.velocity.magnitude, 1f, 10f);
            }
        }


        // Up is reset opposite gravity and yaw is reapplied around it; yAngle gains 90 degrees per
        // second at full turn input.
        transform.up = -gravity;
        transform.Rotate(Vector3.up, yAngle, Space.Self);
        yAngle += humAntCtrl.InputParamTurn * 90 * animUpdateInterval;
        prevVelocity = rgb.velocity;
    }

    

    private float GetDistPivotToGround()
    {
        RaycastHit hit;
        // At gravity 9 and a 0.02 step this is 0.7 + 0.54 = 1.24, reaching 0.54 below the pivot.
        float maxdist = checkGraundStartPosYCompensation + gravityMagnit * animUpdateInterval * 3;
        if(rgb.velocity.magnitude < 1f)
        {
            // When slower than 1 and both feet found ground, the smaller foot offset decides:
            // offsets 0.1 and 0.05 give -0.07, so the body is moved against gravity.
            if(fIKpos.LeftFootOffsetByGravAxis > -fIKpos.FootLengsCompensation * 5 && fIKpos.RightFootOffsetByGravAxis > -fIKpos.FootLengsCompensation * 5)
            {
                return -Mathf.Min(fIKpos.LeftFootOffsetByGravAxis, fIKpos.RightFootOffsetByGravAxis) - 0.02f;
            }
        }
        if (Physics.Raycast(transform.position - gravityNormal * checkGraundStartPosYCompensation, gravityNormal, out hit, maxdist))
        {
            return hit.distance - checkGraundStartPosYCompensation;
        }
        else
        {
            // A miss reports the full reach below the pivot, 0.54 in the example above, which is
            // over 0.5 and so counts as airborne.
            return maxdist - checkGraundStartPosYCompensation;
        }
    }
}
