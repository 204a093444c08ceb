using TMPro;
using UnityEngine;

/// <summary>
/// Offers to continue the round for a rewarded ad. The countdown runs ContinueTime seconds, "no
/// thanks" appears after NoThanksRevealTime, and the continue button beats meanwhile.
/// </summary>
public class ContinuePanel : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI countdownText;
    [SerializeField] private GameObject continueButton;
    [SerializeField] private GameObject noThanksButton;

    private float timeLeft;
    private bool isCounting;
    private bool isRewarded;
    private bool isEventsAdded;

    /// <summary>
    /// True once the player has continued, declined or run out of time.
    /// </summary>
    public bool IsDecided { get; private set; }
    public bool IsContinued { get; private set; }

    public void Show()
    {
        var settings = GameManager.Instance.GameSettings;

        IsDecided = false;
        IsContinued = false;
        isRewarded = false;
        timeLeft = settings.ContinueTime;
        isCounting = true;

        gameObject.SetActive(true);
        noThanksButton.SetActive(false);
        UpdateCountdownText();

        // One beat, out and back, every HeartbeatTime seconds.
        continueButton.transform.localScale = Vector3.one;
        iTween.ScaleTo(continueButton,
            iTween.Hash(
                "name", "Heartbeat",
                "scale", Vector3.one * (1f + 0.1f * settings.HeartbeatIntensity),
                "time", settings.HeartbeatTime * 0.5f,
                "easetype", iTween.EaseType.easeInOutSine,
                "looptype", iTween.LoopType.pingPong
            )
        );
    }

    void Update()
    {
        if (!isCounting) return;

        var settings = GameManager.Instance.GameSettings;

        timeLeft -= Time.deltaTime;
        UpdateCountdownText();

        if (!noThanksButton.activeSelf && settings.ContinueTime - timeLeft >= settings.NoThanksRevealTime)
        {
            noThanksButton.SetActive(true);
        }

        if (timeLeft <= 0f)
        {
            Decide(false);
        }
    }

    private void UpdateCountdownText()
    {
        countdownText.text = Mathf.CeilToInt(Mathf.Max(timeLeft, 0f)).ToString();
    }

    public void OnContinueTap()
    {
        if (!isCounting) return;

        // Subscribes before showing the ad so that no callback from it is missed.
        AddEventsHandler();
        AdsManager.Instance.ShowRewarded();
    }

    public void OnNoThanksTap()
    {
        if (!isCounting) return;

        Decide(false);
    }

    private void Decide(bool isContinued)
    {
        isCounting = false;
        IsContinued = isContinued;
        IsDecided = true;

        iTween.StopByName(continueButton, "Heartbeat");
        continueButton.transform.localScale = Vector3.one;
        gameObject.SetActive(false);
    }

    private void AddEventsHandler()
    {
        if (isEventsAdded) return;
        isEventsAdded = true;

        MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosedEvent;
    }

    private void RemoveEvents()
    {
        if (!isEventsAdded) return;
        isEventsAdded = false;

        MoPubManager.OnRewardedVideoFailedToPlayEvent -= OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent -= OnRewardedVideoClosedEvent;
    }

    /// <summary>
    /// The offer stays open: the player may try again, decline or let the time run out.
    /// </summary>
    void OnRewardedVideoFailedToPlayEvent(string adUnitId, string error)
    {
        RemoveEvents();
    }

    void OnRewardedVideoReceivedRewardEvent(string adUnitId, string label, float amount)
    {
        // The continue waits for the close, so the round resumes once the ad is gone.
        isRewarded = true;
    }

    void OnRewardedVideoClosedEvent(string adUnitId)
    {
        RemoveEvents();

        if (isRewarded)
        {
            isRewarded = false;
            Decide(true);
        }
    }

    private void OnDisable()
    {
        RemoveEvents();
    }
}
