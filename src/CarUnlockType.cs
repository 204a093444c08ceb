/// <summary>
/// How a car in the market is unlocked.
/// </summary>
public enum CarUnlockType
{
    Default,
    WithRubies,
    VideoWatch,
    DailyReward,
    LikeSocial,
}
