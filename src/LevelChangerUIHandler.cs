/*
 * Drives the camera's orthographic size with iTween, routing each step through OnCameraSizeUpdate.
 * TransitionStart zooms out to 10.5 over 1 s, posts a perfect comment and refreshes fever visuals.
 * TransitionEnd returns to 8.5, and AnimateToZoom eases to any size over 2 s. With no camera
 * assigned, every method returns early.
 */
using UnityEngine;
using GarnoNo;

public class LevelChangerUIHandler : RGMonoBehaviour
{
    [SerializeField]
    private Camera currentCamera;
    
    public void TransitionStart()
    {
        if (currentCamera == null) return;

        iTween.ValueTo(gameObject, iTween.Hash(
            "from", currentCamera.orthographicSize,
            "to", 10.5f,
            "time", 1f,
            "easetype", iTween.EaseType.easeOutSine,
            "onUpdate", "OnCameraSizeUpdate"
            ));

        // Checks that the singleton instance exists before using it.
        if (MonoSingleton<ThrowCommentHandler>.Instance)
        {
            MonoSingleton<ThrowCommentHandler>.Instance.CommentThrow(ThrowComment.Perfect, string.Empty);
        }

        GameManager.Instance.UpdateFeverValues();
    }

    public void TransitionEnd()
    {
        if (currentCamera == null) return;

        iTween.ValueTo(gameObject, iTween.Hash(
            "from", currentCamera.orthographicSize,
            "to", 8.5f,
            "time", 1f,
            "easetype", iTween.EaseType.easeInSine,
            "onUpdate", "OnCameraSizeUpdate"
            ));
    }

    public void AnimateToZoom(float size)
    {
        if (currentCamera == null) return;

        // Stops every tween on this object, including transition tweens, so two size tweens never
        // fight.
        iTween.Stop(gameObject);

        iTween.ValueTo(gameObject, iTween.Hash(
            "from", currentCamera.orthographicSize,
            "to", size,
            "time", 2f,
            "easetype", iTween.EaseType.easeOutSine,
            "onUpdate", "OnCameraSizeUpdate"
            ));
    }
    void OnCameraSizeUpdate(float size)
    {
        if (currentCamera == null) return;

        currentCamera.orthographicSize = size;
    }
}
