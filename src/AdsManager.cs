using GarnoNo;
using UnityEngine;

/// <summary>
/// Shows the banner, interstitials and rewarded videos through the MoPub SDK. Banner and
/// interstitials stop once ads are removed; rewarded videos stay.
/// </summary>
public class AdsManager : MonoSingleton<AdsManager>
{
    [SerializeField] private string bannerAdUnitId;
    [SerializeField] private string interstitialAdUnitId;
    [SerializeField] private string rewardedAdUnitId;

    /// <summary>
    /// Seconds of play needed since the last interstitial before the next one shows.
    /// </summary>
    [SerializeField] private float secondsBetweenInterstitials = 30f;

    private float gameplayTimerStart;
    private float gameplaySecondsSinceInterstitial;

    public override void Init()
    {
        // Ad state carries over between rounds.
        KeepAcrossScenes();

        MoPub.InitializeSdk(rewardedAdUnitId);
        MoPub.LoadBannerPluginsForAdUnits(new[] { bannerAdUnitId });
        MoPub.LoadInterstitialPluginsForAdUnits(new[] { interstitialAdUnitId });
        MoPub.LoadRewardedVideoPluginsForAdUnits(new[] { rewardedAdUnitId });

        if (MoPub.ShouldShowConsentDialog)
        {
            MoPub.LoadConsentDialog();
        }

        MoPub.RequestRewardedVideo(rewardedAdUnitId);

        if (PurchaseManager.Instance.HasAds)
        {
            MoPub.RequestInterstitialAd(interstitialAdUnitId);
            MoPub.CreateBanner(bannerAdUnitId, MoPub.AdPosition.BottomCenter);
        }
    }

    /// <summary>
    /// Returns false when the consent dialog had to be shown.
    /// </summary>
    public bool CheckShowConsentDialog()
    {
        if (MoPub.ShouldShowConsentDialog)
        {
            MoPub.ShowConsentDialog();
            return false;
        }

        return true;
    }

    public void StartNewGameplayTimer()
    {
        gameplayTimerStart = Time.unscaledTime;
    }

    /// <summary>
    /// Banks the play time since the timer started and shows an interstitial once enough has
    /// passed. The timer restarts here, so play after a continue counts toward the next one.
    /// </summary>
    public void HandleEndGameplay()
    {
        gameplaySecondsSinceInterstitial += Time.unscaledTime - gameplayTimerStart;
        gameplayTimerStart = Time.unscaledTime;

        if (!PurchaseManager.Instance.HasAds || gameplaySecondsSinceInterstitial < secondsBetweenInterstitials)
        {
            return;
        }

        MoPub.ShowInterstitialAd(interstitialAdUnitId);
        gameplaySecondsSinceInterstitial = 0f;
        MoPub.RequestInterstitialAd(interstitialAdUnitId);
    }

    public bool CanShowRewarded()
    {
        return MoPub.HasRewardedVideo(rewardedAdUnitId);
    }

    /// <summary>
    /// The outcome reaches callers through MoPubManager's rewarded video events.
    /// </summary>
    public void ShowRewarded()
    {
        MoPub.ShowRewardedVideo(rewardedAdUnitId);
        MoPub.RequestRewardedVideo(rewardedAdUnitId);
    }

    public void DestroyBanner()
    {
        MoPub.DestroyBanner(bannerAdUnitId);
    }
}
