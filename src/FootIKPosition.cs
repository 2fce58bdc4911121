/*
 * Plants each foot during the animator's IK pass by casting a ray along HumPhysic's gravity
 * direction from just above the animated foot. If ground is within the contact interval, the foot
 * goal is pinned to the surface at full weight. If ground is farther away, the foot holds its last
 * planted position while its weight fades. If the ray misses, the weight drops to zero. Each
 * foot's signed offset is stored for HumPhysic's ground check.
 */
using UnityEngine;

public class FootIKPosition : MonoBehaviour {

    [SerializeField]
    private float footLengsCompensation = 0.1f;
    [SerializeField]
    private float footSpeed;

    private HumPhysic humPh;
    private Animator antr;

    private float rightFootOffsetByGravAxis;
    private float leftFootOffsetByGravAxis;
    private float rightFootWeight;
    private float leftFootWeight;
    private Vector3 rightFootPrevIKPosition = Vector3.zero;
    private Vector3 leftFootPrevIKPosition = Vector3.zero;

    public float FootLengsCompensation { get { return footLengsCompensation; } }

    // Use this for initialization
    void Start () {
        humPh = GetComponent<HumPhysic>();
        antr = GetComponent<Animator>();
	}

    public float RightFootOffsetByGravAxis { get { return rightFootOffsetByGravAxis; } }
    public float LeftFootOffsetByGravAxis { get { return leftFootOffsetByGravAxis; } }
    void OnAnimatorIK(int layerIndex)
    {
        rightFootOffsetByGravAxis = CheckFootGrounded(AvatarIKGoal.RightFoot);
        leftFootOffsetByGravAxis = CheckFootGrounded(AvatarIKGoal.LeftFoot);
    }

    /// <summary>
    /// Returns a positive distance when the foot was moved onto near ground, the negative distance
    /// to the planting point when ground is farther, and -1 when the ray misses.
    /// </summary>
    private float CheckFootGrounded(AvatarIKGoal goal)
    {
        Vector3 ikPos = antr.GetIKPosition(goal);
        Debug.DrawLine(ikPos, ikPos + Vector3.down);
        RaycastHit hit;
        // With defaults the ray starts 0.5 - 0.1 = 0.4 above the foot against gravity and is 0.5 +
        // 0.1 * 5 = 1.0 long, so it finds ground up to 0.6 below the foot.
        if (Physics.Raycast(antr.GetIKPosition(goal) - humPh.GravityNormal * (humPh.GraundContactInterval - footLengsCompensation), humPh.GravityNormal, out hit, humPh.GraundContactInterval + footLengsCompensation * 5))
        {
            if (hit.distance < humPh.GraundContactInterval)
            {
                antr.SetIKPosition(goal, hit.point - humPh.GravityNormal * footLengsCompensation);
                if (goal == AvatarIKGoal.RightFoot)
                {
                    rightFootPrevIKPosition = antr.GetIKPosition(goal);
                    rightFootWeight = 1f;
                    antr.SetIKPositionWeight(goal, rightFootWeight);
                }
                else
                {
                    leftFootPrevIKPosition = antr.GetIKPosition(goal);
                    leftFootWeight = 1f;
                    antr.SetIKPositionWeight(goal, leftFootWeight);
                }
                return Vector3.Distance(ikPos, antr.GetIKPosition(goal));
            }
            else
            {
                if (goal == AvatarIKGoal.RightFoot)
                {
                    if(rightFootWeight > 0f)
                    {
                        // The weight falls by AnimUpdateInterval * footSpeed each pass; with a
                        // 0.02 step and footSpeed 5 that is 0.1, so the foot is released over ten
                        // passes, still held at its previous planted point.
                        rightFootWeight -= humPh.AnimUpdateInterval * footSpeed;
                    }
                    else
                    {
                        rightFootWeight = 0f;
                    }
                    antr.SetIKPosition(goal, rightFootPrevIKPosition);
                    antr.SetIKPositionWeight(goal, rightFootWeight);
                }
                else
                {
                    if (leftFootWeight > 0f)
                    {
                        leftFootWeight -= humPh.AnimUpdateInterval * footSpeed;
                    }
                    else
                    {
                        leftFootWeight = 0f;
                    }
                    antr.SetIKPosition(goal, leftFootPrevIKPosition);
                    antr.SetIKPositionWeight(goal, leftFootWeight);
                }
                
                return -Vector3.Distance(ikPos, hit.point - humPh.GravityNormal * footLengsCompensation);
            }
        }
        else
        {
            if (goal == AvatarIKGoal.RightFoot)
            {
                rightFootWeight = 0f;
            }
            else
            {
                leftFootWeight = 0f;
            }
            // Zero weight hands the foot back to the animation, and -1 is below HumPhysic's -0.5
            // threshold, so a missing foot disables the IK-based ground distance.
            antr.SetIKPositionWeight(goal, 0f);
            return -1;
        }
    }
}
