using UnityEngine;

/// <summary>
/// Once started, keeps the camera at the offset it had from the target then, in x and y only.
/// </summary>
public class Camera2DFollow : MonoBehaviour
{
    [SerializeField] private Transform target;

    private bool isFollowing;
    private Vector3 offset;

    public void StartFollowing()
    {
        if (isFollowing) return;

        isFollowing = true;
        offset = transform.position - target.position;
    }

    void LateUpdate()
    {
        if (!isFollowing) return;

        var position = target.position + offset;
        transform.position = new Vector3(position.x, position.y, transform.position.z);
    }
}
