/*
 * Works out idle earnings from the time since a saved UTC timestamp, then either passes them to a
 * callback or shows a collect popup. Timestamp and AccruedEarnings are stored as strings in
 * PlayerPrefs and loaded on first read. Callers set up the handler with the chained Add and Set
 * methods before calling ShowOfflineEarnings. That call clamps the elapsed time to the configured
 * maximum, multiplies it by rubiesPerSecond and lets CalculationModify rewrite the result.
 * Quitting saves the current time, so the next session measures from it.
 */
using GarnoNo.Popup;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

namespace GarnoNo
{
  public class OfflineEarningsHandler : MonoBehaviour
  {
    private bool isTimestampLoaded;
    private DateTime timestamp;

    private bool isAccruedEarningsLoaded;
    private ulong accruedEarnings;
    private static readonly string TimestampKey = "Timestamp";
    private static readonly string AccruedEarningsKey = "AccruedEarnings";

    [SerializeField] private PopupOfflineEarnings offlineEarningsPopUpTemplate;
    [SerializeField] private Image RubyPosition;

    [SerializeField] private float AnimTime = 2;

    public DateTime Timestamp
    {
      get
      {
        if (!isTimestampLoaded)
        {
          // With no stored value the default is the current time, so a first launch sees about
          // zero elapsed seconds. The value is the 64-bit file time the setter writes, kept as
          // text because PlayerPrefs has no long type.
          var rawTimeString = PlayerPrefs.GetString(TimestampKey, DateTime.UtcNow.ToFileTimeUtc().ToString());
          var fileTimeUTC = Convert.ToInt64(rawTimeString);
          isTimestampLoaded = true;
          timestamp = DateTime.FromFileTimeUtc(fileTimeUTC);
        }

        return timestamp;
      }
      set
      {
        PlayerPrefs.SetString(TimestampKey, value.ToFileTimeUtc().ToString());
        timestamp = value;
      }
    }

    public ulong AccruedEarnings
    {
      get
      {
        if (!isAccruedEarningsLoaded)
        {
          isAccruedEarningsLoaded = true;
          // Kept as text because PlayerPrefs has no 64-bit integer type; a missing key reads as
          // zero.
          var rawAccruedEarnings = PlayerPrefs.GetString(AccruedEarningsKey, "0");
          accruedEarnings = Convert.ToUInt64(rawAccruedEarnings);
        }

        return accruedEarnings;
      }
      set
      {
        accruedEarnings = value < 0 ? 0 : value;
        PlayerPrefs.SetString(AccruedEarningsKey, accruedEarnings.ToString());
      }
    }

    private ulong elapsedSeconds
    {
      get
      {
        var currentTimestamp = Timestamp;
        var timeNow = DateTime.UtcNow;
        var timespanBetween = timeNow.Subtract(currentTimestamp);
        var totalSeconds = timespanBetween.TotalSeconds;
        // A saved time later than now gives a negative span, which is floored to zero here.
        totalSeconds = totalSeconds > 0 ? totalSeconds : 0;
        var correctedTotalSeconds = (ulong)totalSeconds;
        // maximumSecondsAllowed starts at 0, so unless SetMaximumSecondsAllowed is called every
        // result is 0. Example: with a maximum of 3600, 5000 seconds away gives 3600.
        correctedTotalSeconds = correctedTotalSeconds > maximumSecondsAllowed
          ? maximumSecondsAllowed
          : correctedTotalSeconds;
        return correctedTotalSeconds;
      }
    }
    private CanvasGroup _cg;
    private CanvasGroup cg
    {
      get { return _cg ?? (_cg = GetComponent<CanvasGroup>()); }
    }

    private ulong rubiesToCollect;
    private ulong maximumSecondsAllowed;
    private ulong rubiesPerSecond;

    private ulong minimumSecondsToShowPanel;

    private UnityAction<ulong> OnCollectButtonPress;
    private UnityAction<ulong> OnCalculationFinish;
    private UnityAction<ulong> OnShortTermEarnings;

    /// <summary>
    /// Inside this class the bare name UnityAction means this bool-returning delegate, while
    /// UnityAction&lt;ulong&gt; still refers to the UnityEngine.Events generic.
    /// </summary>
    public delegate bool UnityAction();
    public delegate ulong UnityAction_ulong(ulong value);

    /// <summary>
    /// Returning true forces the short-term path even when enough time has passed. With several
    /// handlers attached, only the last one's return value counts.
    /// </summary>
    private UnityAction ShortTermOverride;
    /// <summary>
    /// Receives the raw earnings and returns the amount to use. Every chained handler runs, but
    /// only the last return value is kept.
    /// </summary>
    private UnityAction_ulong CalculationModify;

    #region Intialization

    /// <summary>
    /// Each configuration method returns this, so the calls can be chained on one handler.
    /// </summary>
    public OfflineEarningsHandler AddOnCollectButtonPress(UnityAction<ulong> callback)
    {
      OnCollectButtonPress += callback;
      return this;
    }
    
    public OfflineEarningsHandler AddOnShortTermEarnings(UnityAction<ulong> callback)
    {
      OnShortTermEarnings += callback;
      return this;
    }

    public OfflineEarningsHandler AddOnCalculationFinish(UnityAction<ulong> callback)
    {
      OnCalculationFinish += callback;
      return this;
    }

    public OfflineEarningsHandler AddShortTermOverride(UnityAction callback)
    {
      ShortTermOverride += callback;
      return this;
    }

    public OfflineEarningsHandler AddCalculationModify(UnityAction_ulong callback)
    {
      CalculationModify += callback;
      return this;
    }

    public OfflineEarningsHandler SetMaximumSecondsAllowed(ulong seconds)
    {
      maximumSecondsAllowed = seconds;
      return this;
    }

    public OfflineEarningsHandler SetRubiesPerSecond(ulong rps)
    {
      rubiesPerSecond = rps;
      return this;
    }

    public OfflineEarningsHandler SetMinimumSecondsToShowPanel(ulong seconds)
    {
      minimumSecondsToShowPanel = seconds;
      return this;
    }

    #endregion

    #region Public Methods

    public Transform GetRubyTransform()
    {
      return RubyPosition.transform;
    }

    public void ShowOfflineEarnings()
    {
      // Read once so that the calculation and the panel check use the same value.
      var seconds = elapsedSeconds;

      var earnings = CalculateEarnings(seconds);

      // Fires on both paths, before the choice between short-term reporting and the popup.
      if (OnCalculationFinish != null)
        OnCalculationFinish(earnings);
      else
        Debug.Log("OnCalculationFinish not assigned!");
      
      // Example: with a minimum of 60, being away 30 seconds calls OnShortTermEarnings and shows
      // no popup.
      if (seconds < minimumSecondsToShowPanel ||
          (ShortTermOverride != null && ShortTermOverride()))
      {
        if (OnShortTermEarnings != null)
          OnShortTermEarnings(earnings);
        else
          Debug.LogWarning("OnShortTermEarnings not assigned!");
      }
      else
      {
        // Stored in a field because CollectPressed runs later, from the popup's button, and
        // reports this amount.
        rubiesToCollect = earnings;
        var popup = Instantiate(offlineEarningsPopUpTemplate);
        popup.OnButtonTap += CollectPressed;
        popup.AnimTime = AnimTime;
        MonoSingleton<Popup.PopupManager>.Instance.Show(popup);
        popup.Init(rubiesToCollect);
      }
    }

    private ulong CalculateEarnings(ulong seconds)
    {
      // Example: 5 rubies per second for 3600 seconds gives 18000 before CalculationModify.
      var earnings = rubiesPerSecond * seconds;
      if (CalculationModify != null)
        earnings = CalculationModify(earnings);

      return earnings;
    }

    public void CollectPressed()
    {
      if (OnCollectButtonPress != null)
        OnCollectButtonPress(rubiesToCollect);
      else
        Debug.LogWarning("OnCollectButtonPress not assigned!");
    }

    void OnApplicationQuit()
    {
      SetTimestamp();
    }

    public void SetTimestamp()
    {
      Timestamp = DateTime.UtcNow;
    }

    #endregion
  }
}
