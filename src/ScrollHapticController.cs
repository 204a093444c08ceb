/*
 * Plays a scroll sound and a selection haptic whenever the scroll content has moved more than
 * sensitivity units from where the last one fired.
 */
using UnityEngine;
using UnityEngine.UI;
using GarnoNo;
using GarnoNo.Haptic;

public class ScrollHapticController : RGMonoBehaviour
{
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private float sensitivity = 10f;
    private Vector2 lastHapticTriggeredPos;


    // Start is called before the first frame update
    void Start()
    {
        scrollRect.onValueChanged.AddListener(OnScrollValueChanged);
        lastHapticTriggeredPos = Vector2.zero;
    }

    private void OnScrollValueChanged(Vector2 value)
    {
        // This uses the content's anchored position rather than the normalized value passed in.
        // With a sensitivity of 10, moving from (0,0) to (0,11) fires once and makes (0,11) the
        // new reference point.
        if (Vector2.Distance(scrollRect.content.anchoredPosition, lastHapticTriggeredPos) > sensitivity)
        {
            SoundManager.PlaySound(AudioTypes.MenuScroll);
            
            iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.SelectionChange);
            lastHapticTriggeredPos = scrollRect.content.anchoredPosition;
        }
    }
}
