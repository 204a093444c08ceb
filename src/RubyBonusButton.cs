/*
 * Shows a rewarded ad when tapped. The configured bonus rubies are granted only if a reward event
 * arrives before the ad's close event: they are added with an animation, a sound plays and
 * OnRewardCollected is raised. The isEventsAdded flag guards the MoPub subscriptions, so repeated
 * taps subscribe only once. The subscriptions are removed after a play failure, after the ad
 * closes, or when the object is disabled. The button can also scale in, scale out and then
 * deactivate, or shake.
 */
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class RubyBonusButton : RGMonoBehaviour
{
    [SerializeField] private TextMeshProUGUI bonusAmountText;

    public UnityAction OnRewardCollected;

    private bool isRewarded;
    private bool isEventsAdded;

    void Start()
    {
        bonusAmountText.text = GameManager.Instance.GameSettings.BonusRubyButtonIncrease.ToString();
    }

    public void OnTap()
    {
        // Subscribing before the ad is shown means the reward and close callbacks raised during
        // playback are caught.
        AddEventsHandler();
        AdsManager.Instance.ShowRewarded();
    }

    public void RubyBonusScaleOut()
    {
        // When the shrink finishes, OnHideAnimationComplete deactivates the object, and the
        // resulting OnDisable drops any ad subscriptions.
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.25f, "easetype", iTween.EaseType.easeInBack, "oncomplete", "OnHideAnimationComplete"));
    }

    public void RubyBonusScaleIn()
    {
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", 0.25f, "easetype", iTween.EaseType.easeOutBack));
    }

    void OnHideAnimationComplete()
    {
        gameObject.SetActive(false);
    }

    public void AddEventsHandler()
    {
        if (isEventsAdded) return;
        isEventsAdded = true;
        
        MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosedEvent;
    }

    public void Shake()
    {
        if (gameObject.activeInHierarchy)
        {
            iTween.ShakeRotation(gameObject, iTween.Hash("z", 10f, "time", 0.3f, "easetype", iTween.EaseType.linear));
        }
    }

    public void RemoveEvents() 
    {
        if (!isEventsAdded) return;
        isEventsAdded = false;
            
        try 
        {
            MoPubManager.OnRewardedVideoFailedToPlayEvent -= OnRewardedVideoFailedToPlayEvent;
            MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedRewardEvent;
            MoPubManager.OnRewardedVideoClosedEvent -= OnRewardedVideoClosedEvent;
        } 
        catch { }
    }

    void OnRewardedVideoFailedToPlayEvent(string adUnitId, string error)
    {
        RemoveEvents();
    }

    void OnRewardedVideoReceivedRewardEvent(string adUnitId, string label, float amount)
    {
        // The reward is only recorded here. It is paid out in the close handler.
        isRewarded = true;
    }

    void OnRewardedVideoClosedEvent(string adUnitId)
    {
        // The flag is cleared before paying, so one reward pays out once. A close without a reward
        // only unsubscribes.
        if (isRewarded)
        {
            isRewarded = false;

            // If there is no currency panel, no rubies are added here, but the sound and the
            // callback still run.
            if (GameManager.Instance.CurrencyPanel != null)
            {
                GameManager.Instance.CurrencyPanel.AddValueWithAnimation(transform, GameManager.Instance.GameSettings.BonusRubyButtonIncrease, true);
            }

            SoundManager.PlaySound(AudioTypes.RubyBonus); // sfx
            
            if (OnRewardCollected != null) OnRewardCollected();
        }

        RemoveEvents();
    }

    private void OnDisable()
    {
        RemoveEvents();
    }
}
