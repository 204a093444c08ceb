// Stand-in for the MoPub ads SDK (MoPub, MoPubManager): no consent needed, ads play at once, banners and interstitials only print.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MoPub
{
    public enum AdPosition { BottomCenter }

    private static readonly HashSet<string> readyVideos = new HashSet<string>();

    static MoPub()
    {
        StandIn.Driver.ResetHooks += readyVideos.Clear;
    }

    public static bool ShouldShowConsentDialog => false;

    public static void InitializeSdk(string anyAdUnitId) { }
    public static void LoadRewardedVideoPluginsForAdUnits(string[] adUnitIds) { }
    public static void LoadInterstitialPluginsForAdUnits(string[] adUnitIds) { }
    public static void LoadBannerPluginsForAdUnits(string[] adUnitIds) { }
    public static void LoadConsentDialog() { }
    public static void ShowConsentDialog() { }

    public static void RequestRewardedVideo(string adUnitId)
    {
        // Marks the unit ready at once; the real SDK loads the ad in the background and reports
        // the result later through MoPubManager events.
        readyVideos.Add(adUnitId);
    }

    public static bool HasRewardedVideo(string adUnitId)
    {
        return readyVideos.Contains(adUnitId);
    }

    /// <summary>
    /// Plays the ready video to its end at once: the reward, then the close.
    /// </summary>
    public static void ShowRewardedVideo(string adUnitId)
    {
        if (!readyVideos.Remove(adUnitId))
        {
            MoPubManager.RaiseFailedToPlay(adUnitId, "not ready");
            return;
        }
        StandIn.Driver.Output("MoPub: rewarded video " + adUnitId + " watched");
        // The reward label and amount are fixed here, while the real SDK passes the values set up
        // for the ad unit.
        MoPubManager.RaiseReward(adUnitId, "Reward", 1f);
        MoPubManager.RaiseClosed(adUnitId);
    }

    public static void RequestInterstitialAd(string adUnitId)
    {
        StandIn.Driver.Output("MoPub: interstitial " + adUnitId + " requested");
    }

    public static void ShowInterstitialAd(string adUnitId)
    {
        StandIn.Driver.Output("MoPub: interstitial " + adUnitId + " shown");
    }

    public static void CreateBanner(string adUnitId, AdPosition position)
    {
        StandIn.Driver.Output("MoPub: banner " + adUnitId + " shown at " + position);
    }

    public static void DestroyBanner(string adUnitId)
    {
        StandIn.Driver.Output("MoPub: banner " + adUnitId + " removed");
    }
}

public class MoPubManager : MonoBehaviour
{
    public static event Action<string, string> OnRewardedVideoFailedToPlayEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public static event Action<string> OnRewardedVideoClosedEvent;

    static MoPubManager()
    {
        StandIn.Driver.ResetHooks += () =>
        {
            OnRewardedVideoFailedToPlayEvent = null;
            OnRewardedVideoReceivedRewardEvent = null;
            OnRewardedVideoClosedEvent = null;
        };
    }

    internal static void RaiseFailedToPlay(string adUnitId, string error) { OnRewardedVideoFailedToPlayEvent?.Invoke(adUnitId, error); }
    internal static void RaiseReward(string adUnitId, string label, float amount) { OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, label, amount); }
    internal static void RaiseClosed(string adUnitId) { OnRewardedVideoClosedEvent?.Invoke(adUnitId); }
}
