/*
 * Each physics step, sets the HumPhysic character's gravity along its local y-z offset from this
 * object, at GRAVITY_STANDART strength, while it is within radius and its local x is below weight;
 * otherwise it restores Physics.gravity.
 */
using UnityEngine;

public class GravityAnomalia : MonoBehaviour {
    private float radius = 4f;
    [SerializeField]
    private float weight = 3f;

    private HumPhysic hp;

    // Use this for initialization
    void Start () {
        hp = FindObjectOfType<HumPhysic>();
    }
	
	void FixedUpdate () {
        var localPosSelf = transform.InverseTransformPoint(hp.transform.position);
        // Dropping x leaves a direction perpendicular to this object's local X axis.
        var localPosSelfX0 = new Vector3(0, localPosSelf.y, localPosSelf.z);

        if(localPosSelf.magnitude < radius && localPosSelf.x < weight)
        {
            hp.Gravity = localPosSelfX0.normalized * HumPhysic.GRAVITY_STANDART;
        }
        else
        {
            hp.Gravity = Physics.gravity;
        }
	}
}
