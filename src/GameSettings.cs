using UnityEngine;

/// <summary>
/// Shared tuning asset. Values saved in an existing asset override these field defaults, so editing
/// a default here does not change that asset.
/// </summary>
[System.Serializable]
public class GameSettings : ScriptableObject
{
    [Header("Fever Mode Settings")]
    public float BloomMin;
    public Color TireTrailMin;
    public Color TireTrailMax;
    public float CarTrailMin;

    [Header("Mission Settings")]
    public Color InactiveColor;
    public Color ActiveColor;
    public Color CompletedColor;
    public Color SkippedColor;

    public Color ActiveMissionTextColor;

    public Color ActiveMissionProgressColor;
    public Color NonActiveMissionProgressColor;

    public Sprite ActiveMissionProgressBackground;
    public Sprite NonActiveMissionProgressBackground;

    public int BaseSkipPrice;
    public int IncrementalSkipPrice;

    [Header("Miscellaneous")]
    public float PerfectDistanceThreshold = 1f;
    public float PerfectEndPointDistance = 1f;

    public float NormalCamSize = 5f;

    /// <summary>
    /// Minimum score to be able to use continue function
    /// </summary>
    public int MinimumScoreForContinue = 10;

    /// <summary>
    /// After level transition starts, camera will decrease (or increase depending if the level is easy or hard) 
    /// back to minimum (or maximum) camera size increment.
    /// Variable "LevelUpTransitionCorrectionSpeed" specifies the speed of that action. 
    /// </summary>
    public float LevelUpTransitionCorrectionSpeed = 10f;
    /// <summary>
    /// 86400 seconds is 24 hours.
    /// </summary>
    public long MarketRewardButtonResetSeconds = 86400;
    public int RandomUnlockPrice = 1500;
    /// <summary>
    /// Stored playtime in whole seconds; 900 is 15 minutes.
    /// </summary>
    public int PlayerTargetSeconds = 900;

    public float[] PerfectCamSizes;

    public Color CannotAffordColor;
    public Color CanAffordLightColor;
    public Color CanAffordDarkColor;

    public AnimationCurve CarMarketAnimation;
    public float CarMarketAnimationTime = 8f;
    public float MaxCarAnimationHeight;

    public float BloomMax = 1f;
    public float CarTrailMax = 2f;

    [Header("Continue Panel Settings")]
    public float ContinueTime = 5f;
    public float NoThanksRevealTime = 2f;
    public float HeartbeatIntensity = 1f;
    public float HeartbeatTime = 2f;

    [Header("Ruby Bonus Button Settings")]
    public int BonusRubyButtonIncrease = 20;
    public int BonusRubyButtonShowPlayAmount = 4;

    [Header("Native Review")]
    public int PlayCountToShowReview = 2;
}
