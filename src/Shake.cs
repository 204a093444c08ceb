using UnityEngine;

/// <summary>
/// Shakes the camera while shakeDuration runs down to 0, then puts it back where it was.
/// </summary>
public class Shake : MonoBehaviour
{
    public float shakeDuration;

    [SerializeField] private float shakeAmount = 0.3f;

    private bool isShaking;
    private Vector3 originalPosition;

    void Update()
    {
        if (shakeDuration > 0f)
        {
            if (!isShaking)
            {
                isShaking = true;
                originalPosition = transform.localPosition;
            }

            transform.localPosition = originalPosition + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * shakeAmount;
            shakeDuration -= Time.deltaTime;
        }
        else if (isShaking)
        {
            isShaking = false;
            shakeDuration = 0f;
            transform.localPosition = originalPosition;
        }
    }
}
