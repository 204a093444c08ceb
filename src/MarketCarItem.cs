/*
 * Shows one car in the market and turns taps into unlocks and selection. Setup stores the car
 * data, draws it with UpdateButton and starts an endless bobbing loop. The unlock paths here are a
 * ruby purchase, enough rewarded videos and the social button. Each ends in UnlockItem, which
 * selects the car and asks the owning MarketHandler to redraw all items and scroll. Rewarded-video
 * callbacks from MoPubManager are subscribed only around a video request and are dropped on close,
 * failure or disable.
 */
using System.Collections;
using System.Collections.Generic;
using GarnoNo.Haptic;
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MarketCarItem : RGMonoBehaviour {
    [SerializeField] private Sprite belvotecInstagram;
    [SerializeField] private Sprite rubyInstagram;
    [SerializeField] private Image carImage;
    [SerializeField] private Image carShadow;
    [SerializeField] private Image instagramButtonBg;
    [SerializeField] private TextMeshProUGUI priceText;
    [SerializeField] private TextMeshProUGUI videoText;
    [SerializeField] private GameObject instagramButton;
    [SerializeField] private GameObject videoButton;
    [SerializeField] private GameObject dailyButton;
    [SerializeField] private GameObject selectButton;
    [SerializeField] private GameObject selectedIcon;
    [SerializeField] private MarketBuyButton buyButton;


    /// <summary>
    /// Assigned by MarketHandler; when it is null, a failed purchase gives no feedback.
    /// </summary>
    [HideInInspector] public RubyBonusButton RubyBonus;

    /// <summary>
    /// Position of this car in the car details list; it is also compared with the selected car
    /// index and passed to OnTapEvent.
    /// </summary>
    public int Index;
    public UnityEngine.Events.UnityAction<int> OnTapEvent;
    /// <summary>
    /// Car data from Setup; UnlockItem and the video reward write their progress straight into it.
    /// </summary>
    CarSetup itemDetail;
    [HideInInspector]
    public MarketHandler Handler;

    /// <summary>
    /// phasing offsets where the bobbing loop starts so neighbouring cars move out of step; Setup
    /// must run before any member that reads the car data.
    /// </summary>
    public void Setup(CarSetup setup, float phasing) {
        itemDetail = setup;
        UpdateButton();
        StartCoroutine(HandleAnimation(phasing));
    }

    /// <summary>
    /// True for cars bought with rubies that are still locked; MarketHandler picks random unlocks
    /// only from these.
    /// </summary>
    public bool IsEligibleForRandom => (itemDetail.UnlockType == CarUnlockType.WithRubies && !itemDetail.IsUnlocked);

    public void UpdateButton() {
        carImage.sprite = itemDetail.Image;
        carShadow.sprite = itemDetail.Image;
        // Every control is hidden first so that at most one matching control is shown again below,
        // whatever the previous state was.
        instagramButton.SetActive(false);
        videoButton.SetActive(false);
        dailyButton.SetActive(false);
        buyButton.gameObject.SetActive(false);
        selectButton.SetActive(false);
        selectedIcon.SetActive(false);

        if (itemDetail.IsUnlocked) {
            // Unlocked cars show in full colour and offer either the selected mark or a select
            // button.
            carImage.color = Color.white;
            if (CarUserDataManager.Instance.SelectedCarIndex == Index) {
                selectedIcon.SetActive(true);
            }
            else {
                selectButton.SetActive(true);
            }
        }
        else {
            // Locked cars are drawn as a black silhouette.
            carImage.color = Color.black;
            switch (itemDetail.UnlockType) {
                case CarUnlockType.VideoWatch:
                    videoButton.SetActive(true);
                    // Shows the views still needed; with 3 required and 1 watched this reads x 2.
                    videoText.text = $"x {itemDetail.ValueToUnlock - itemDetail.AccumulatedValue}";
                    break;
                case CarUnlockType.WithRubies:
                    buyButton.gameObject.SetActive(true);
                    // The buy button stays visible either way and is only told whether the price
                    // is affordable.
                    var canAfford = GameManager.Instance.CanAfford(itemDetail.ValueToUnlock);
                    buyButton.SetAffordState(canAfford);
                    priceText.text = $"x {itemDetail.ValueToUnlock}";
                    break;
                case CarUnlockType.DailyReward:
                    // A daily car stays dark while more than one claim is still missing; with
                    // ValueToUnlock 5 and 4 claimed cars the difference is 1, so the car turns
                    // white.
                    if (itemDetail.ValueToUnlock - DailyRewardsManager.Instance.ClaimedCars > 1) {
                        carImage.color = Color.black;
                    }
                    else {
                        carImage.color = Color.white;
                    }

                    dailyButton.SetActive(true);
                    break;
                case CarUnlockType.LikeSocial:
                    // The car key picks which of the two social button sprites is shown.
                    if (itemDetail.Key == "CarInstagramRuby") {
                        instagramButtonBg.sprite = rubyInstagram;
                    }
                    else {
                        instagramButtonBg.sprite = belvotecInstagram;
                    }

                    instagramButton.SetActive(true);
                    break;
            }
        }

    }

    public void OnTap() {
        // Plays a light haptic impact before reporting the tap, and listeners receive this item's
        // Index.
        iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactLight);
        if (OnTapEvent != null) {
            OnTapEvent(Index);
        }
    }

    public void ChangeState(MarketItemState state) {
        
    }
    
    public IEnumerator HandleAnimation(float phasing = 0f)
    {
        // Wraps the phase into 0..1, so 1.2 becomes 0.2; with a 2 second animation the timer then
        // starts at 0.4 seconds.
        phasing = Mathf.Repeat(phasing, 1f);
        var animationTime = GameManager.Instance.GameSettings.CarMarketAnimationTime;
        var timer = Mathf.Lerp(0.0f, animationTime, phasing);
        var curve = GameManager.Instance.GameSettings.CarMarketAnimation;

        var rt = (carImage.GetComponent<RectTransform>());
        // The car bobs between its rest position and a point raised by the configured height.
        var maxAnimPos = rt.anchoredPosition + Vector2.up * GameManager.Instance.GameSettings.MaxCarAnimationHeight;
        var minAnimPos = rt.anchoredPosition;

        // Runs for the life of the coroutine; Unity stops it when the object is deactivated or
        // destroyed.
        while (true) {
            timer += TimeManager.DeltaTime;
            // The timer keeps cycling even while the car is not moving, so motion resumes at the
            // current phase.
            timer = Mathf.Repeat(timer, animationTime);

            // Moves unlocked cars that are not daily rewards, and daily-reward cars with at most
            // one claim missing; all other cars stay at their last position.
            if (!(itemDetail.UnlockType != CarUnlockType.DailyReward && !itemDetail.IsUnlocked) &&
                !(itemDetail.UnlockType == CarUnlockType.DailyReward &&
                  itemDetail.ValueToUnlock - DailyRewardsManager.Instance.ClaimedCars > 1)) {
                var tCurve = timer / animationTime;
                var tPos = curve.Evaluate(tCurve);

                rt.anchoredPosition = Vector2.Lerp(minAnimPos, maxAnimPos, tPos);
            }

            yield return null;
        }
    }

    public void SelectButtonPressed() {
        // The order matters: the index is set first so that the Handler redraw moves the selected
        // mark here and the scroll targets this car.
        CarUserDataManager.Instance.SelectedCarIndex = Index;
        Handler.UpdateUI();
        Handler.ScrollToSelected();
        GameManager.Instance.UpdateSelectedCar();
        // Plays the selection animation on the icon that the redraw has just shown.
        selectedIcon.GetComponent<Animator>().SetTrigger("Selected");
    }

    public void InstagramButtonPressed() {
        if (itemDetail.Key == "CarInstagramRuby") {
            // Opens the profile through the app URL scheme, and the car key picks which profile.
            Application.OpenURL("instagram://user?username=examplebrandone");
        }
        else {
            Application.OpenURL("instagram://user?username=examplebrandtwo");
        }

        // Unlocks 0.2 seconds later by method name, so renaming UnlockItem breaks this call
        // without a compile error.
        Invoke("UnlockItem", 0.2f);
    }

    public void VideoButtonPressed() {
        // Subscribes before the ad is shown so that no callback from this request is missed.
        AddEventsHandler();
        AdsManager.Instance.ShowRewarded();
    }

    /// <summary>
    /// Lets RemoveEvents skip the removal unless AddEventsHandler has run since the last removal.
    /// </summary>
    bool isEventsAdded;
    
    public void AddEventsHandler() {
        isEventsAdded = true;
        MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosedEvent;
    }

    public void RemoveEvents() {
        if (!isEventsAdded) {
            return;
        }
        
        isEventsAdded = false;
        
        MoPubManager.OnRewardedVideoFailedToPlayEvent -= OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent -= OnRewardedVideoClosedEvent;
    }

    private void OnRewardedVideoFailedToPlayEvent(string adUnitId, string error) {
        RemoveEvents();
    }

    private void OnRewardedVideoReceivedRewardEvent(string adUnitId, string label, float amount) {
        // Each received reward counts one view; the car unlocks when the count reaches
        // ValueToUnlock, and otherwise the remaining count is redrawn.
        itemDetail.AccumulatedValue++;

        if (itemDetail.AccumulatedValue >= itemDetail.ValueToUnlock) {
            UnlockItem();
        }
        else {
            UpdateButton();
        }
    }

    private void OnRewardedVideoClosedEvent(string adUnitId) {
        RemoveEvents();
    }

    public void BuyButtonPressed() {
        // Currency is spent only when the car is affordable and the spend reports success;
        // otherwise the ruby bonus button shakes with an error sound.
        if (GameManager.Instance.CanAfford(itemDetail.ValueToUnlock) && GameManager.Instance.SpendCurrency(itemDetail.ValueToUnlock)) {
            UnlockItem();
            Handler.ScrollToSelected();
        }
        else {
            if (RubyBonus != null) {
                SoundManager.PlaySound(AudioTypes.Error);
                RubyBonus.Shake();
            }
        }
    }

    public void UnlockItem() {
        // Marks the car unlocked, then selects it, which also refreshes every market item.
        itemDetail.IsUnlocked = true;
        SoundManager.PlaySound(AudioTypes.UnlockCar);
        SelectButtonPressed();
    }

    public void OnDisable() {
        // Drops any video subscriptions so a disabled item stops receiving video callbacks.
        RemoveEvents();
    }
}
