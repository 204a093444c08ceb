using GarnoNo;
using UnityEngine;

/// <summary>
/// The point a turn's rope is tied to. While attached, its joint keeps the car no farther than the
/// distance it had when the rope caught.
/// </summary>
public class Pin : RGMonoBehaviour
{
    [SerializeField] private DistanceJoint2D joint;
    [SerializeField] private GameObject activeMark;

    public void AttachToJoint(Rigidbody2D body)
    {
        // The car calls this every tethered frame; only the first call sets the distance.
        if (joint.enabled && joint.connectedBody == body) return;

        joint.connectedBody = body;
        joint.distance = (body.transform.position - transform.position).xy().magnitude;
        joint.enabled = true;
    }

    public void DetachFromJoint()
    {
        joint.enabled = false;
        joint.connectedBody = null;
    }

    public void Enable()
    {
        activeMark.SetActive(true);
    }

    public void Disable()
    {
        activeMark.SetActive(false);
    }

    public void RopeConnected()
    {
        animator.SetTrigger("Connect");
    }
}
