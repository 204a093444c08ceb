/*
 * Runs the market popup, which limits a ruby bonus button to 10 claims per reset window. The
 * window start and the claim count live in PlayerPrefs and are read once each, lazily, through the
 * timestamp and timesAwarded properties; the setters write straight back. Init first clears the
 * count if the window from GameSettings has passed, then shows or hides the button, then
 * subscribes to reward collection. Each collected reward starts the window on the first claim,
 * raises the count and hides the button once the count reaches 10.
 */
using System;
using GarnoNo.Popup;
using UnityEngine;
using UnityEngine.UI;

public class PopupMarket : PopupBase
{
    private static readonly string TimestampKey = "Timestamp";
    private static readonly string TimesAwardedKey = "TimesAwarded";

    [SerializeField] private MarketHandler marketHandler;
    [SerializeField] private RubyBonusButton rubyBonusButton;

    private bool isTimestampLoaded;
    private DateTime _timestamp;
    /// <summary>
    /// Stored as a file-time tick count in a string. With no saved key the default is the current
    /// time, so on a first run the elapsed time is about zero and no reset happens.
    /// </summary>
    private DateTime timestamp
    {
        get
        {
            if (!isTimestampLoaded)
            {
                var defaultTime = DateTime.UtcNow.ToFileTimeUtc().ToString();
                var loadedTimeStamp = PlayerPrefs.GetString(TimestampKey, defaultTime);
                var longTimeStamp = Convert.ToInt64(loadedTimeStamp);
                isTimestampLoaded = true;
                _timestamp = DateTime.FromFileTimeUtc(longTimeStamp);
            }

            return _timestamp;
        }
        set
        {
            PlayerPrefs.SetString(TimestampKey, value.ToFileTimeUtc().ToString());
            _timestamp = value;
        }
    }


    private bool isTimesAwardedLoaded;
    private int _timesAwarded;
    private int timesAwarded
    {
        get
        {
            if (!isTimesAwardedLoaded)
            {
                isTimesAwardedLoaded = true;
                _timesAwarded = PlayerPrefs.GetInt(TimesAwardedKey, 0);
            }

            return _timesAwarded;
        }
        set
        {
            _timesAwarded = value;
            PlayerPrefs.SetInt(TimesAwardedKey, value);
        }
    }
    private void Start()
    {
    }

    void Update()
    {
    }

    public void Init()
    {
        SoundManager.PlaySound(AudioTypes.Popup);
        marketHandler.InitializeUI();
        // The reset check must run before the button check, so that a window that has just expired
        // shows the button again.
        HandleTimesAwarded();
        HandleRubyBonusButton();
        rubyBonusButton.OnRewardCollected += OnRubyCollected;
        rubyBonusButton.OnRewardCollected += marketHandler.UpdateUI;
    }

    private void HandleRubyBonusButton()
    {
        // The button stays visible while fewer than 10 rewards have been claimed in the current
        // window.
        if (timesAwarded < 10)
        {
            rubyBonusButton.gameObject.SetActive(true);
        }
        else
        {
            rubyBonusButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// This method checks if time has passed enough to reset the claiming ruby bonus
    /// </summary>
    private void HandleTimesAwarded()
    {
        // Worked case: with a reset of 3600 seconds and a window that started two hours ago, the
        // elapsed time is 7200 and 7200 >= 3600, so the window restarts and the count returns to
        // 0.
        var elapsedTime = (long)DateTime.UtcNow.Subtract(timestamp).TotalSeconds;
        if (elapsedTime >= GameManager.Instance.GameSettings.MarketRewardButtonResetSeconds)
        {
            timestamp = DateTime.UtcNow;
            timesAwarded = 0;
        }
    }

    private void OnRubyCollected()
    {
        // Only the first claim after a reset restarts the window. Later claims keep the original
        // start, so the 10 claims share one window.
        if (timesAwarded == 0)
        {
            timestamp = DateTime.UtcNow;
        }

        timesAwarded++;
        HandleRubyBonusButton();
    }

    public void CloseButtonPressed()
    {
        Close(0f);
    }
}
