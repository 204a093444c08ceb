using GarnoNo;
using UnityEngine;

/// <summary>
/// Keeps the number of claimed daily reward cars, which unlocks the daily reward looks.
/// </summary>
public class DailyRewardsManager : MonoSingleton<DailyRewardsManager>
{
    private static readonly string ClaimedCarsKey = "ClaimedCars";

    public int ClaimedCars
    {
        get { return PlayerPrefs.GetInt(ClaimedCarsKey, 0); }
    }
}
