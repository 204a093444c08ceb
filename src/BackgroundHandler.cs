using UnityEngine;

/// <summary>
/// Paints the level's background colour into the camera.
/// </summary>
public class BackgroundHandler : MonoBehaviour
{
    [SerializeField] private Camera targetCamera;

    public void ChangeBackgroundColor(Color color, bool isAnimated)
    {
        if (!isAnimated)
        {
            targetCamera.backgroundColor = color;
            return;
        }

        // The update callback is found by name.
        iTween.ValueTo(gameObject,
            iTween.Hash(
                "name", "BackgroundColor",
                "from", targetCamera.backgroundColor,
                "to", color,
                "time", 1f,
                "easetype", iTween.EaseType.easeInOutSine,
                "onupdate", "OnBackgroundColorUpdate"
            )
        );
    }

    void OnBackgroundColorUpdate(Color color)
    {
        targetCamera.backgroundColor = color;
    }
}
