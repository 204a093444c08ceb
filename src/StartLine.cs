/*
 * When a collider tagged "Car" enters, this turns off its own trigger, starts the camera following
 * and runs three tweens on unscaled time. The text and flag alpha fade from 1 to 0 over 1 s, the
 * line's x scale collapses over 0.5 s, and the text rect grows to five times its size over 1.2 s.
 * That last tween's completion deactivates the whole start line.
 */
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StartLine : RGMonoBehaviour {
    [SerializeField] private SpriteRenderer line;
    [SerializeField] private Camera2DFollow cameraFollow;
    [SerializeField] private TextMeshPro text;
    [SerializeField] private SpriteRenderer flag;

    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("Car")) {
            // The trigger is turned off so a second contact does not restart the fade.
            GetComponent<Collider2D>().enabled = false;
            cameraFollow.StartFollowing();
            HideElements();
        }
    }

    private void HideElements() {
        // Ignoring the time scale keeps these tweens running even if Time.timeScale is slowed or
        // zero.
        iTween.ValueTo(gameObject, new System.Collections.Hashtable() {
            {"from", 1f}, {"to", 0f}, {"time", 1f}, {"easetype", iTween.EaseType.easeOutSine}, {"onUpdate", "ColorUpdate"},
            {"onupdatetarget", gameObject}, {"ignoretimescale", true}
        });
        iTween.ScaleTo(line.gameObject, new System.Collections.Hashtable() {
            {"x", 0}, {"y", 1f}, {"time", .5f}, {"easetype", iTween.EaseType.easeOutSine}, {"ignoretimescale", true}
        });
        // At 1.2 s this is the longest tween, so its completion fires after the others have ended.
        // For example, a sizeDelta of (100,20) grows to (500,100).
        iTween.ValueTo(text.gameObject, new System.Collections.Hashtable() {
            {"from", text.rectTransform.sizeDelta}, {"to", text.rectTransform.sizeDelta * 5f}, {"time", 1.2f},
            {"easetype", iTween.EaseType.easeOutSine}, {"physics", true}, {"onupdate", "OnTextSizeUpdate"},
            {"onupdatetarget", gameObject}, {"oncomplete", "OnAnimationComplete"}, {"oncompletetarget", gameObject}, {"ignoretimescale", true} 
        });
    }

    void OnTextSizeUpdate(Vector2 newSize) {
        text.rectTransform.sizeDelta = newSize;
    }

    void OnAnimationComplete() {
        gameObject.SetActive(false);
    }

    private void ColorUpdate(float value) {
        text.color = text.color.ChangeAlpha(value);
        flag.color = flag.color.ChangeAlpha(value);
    }
}
