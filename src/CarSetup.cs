/*
 * Describes one selectable car: its sprites, unlock rule and stored progress. The unlock state and
 * an accumulated counter are read from PlayerPrefs on first access, under keys built from Key, and
 * every set writes them straight back.
 */
using UnityEngine;
using System;
using GarnoNo;

[Serializable]
public class CarSetup : ScriptableObject {
    public Sprite Image;
    public Sprite PerfectImage;
    public CarUnlockType UnlockType;
    public string Key;
    public int ValueToUnlock;
    
    private bool isUnlockedLoaded;
    private bool isUnlocked;
    public bool IsUnlocked {
        get {
            // Default cars are always unlocked, and daily-reward cars unlock once ClaimedCars
            // reaches ValueToUnlock; only other types use the stored flag.
            if (UnlockType == CarUnlockType.Default) {
                return true;
            } else if (UnlockType == CarUnlockType.DailyReward) {
                return MonoSingleton<DailyRewardsManager>.Instance.ClaimedCars >= ValueToUnlock;
            } else {
                if (!isUnlockedLoaded) {
                    isUnlockedLoaded = true;
                    // Read once per instance; e.g. Key "x" reads "xLoaded", where 1 means
                    // unlocked.
                    isUnlocked = PlayerPrefs.GetInt(string.Format("{0}Loaded", Key), 0) == 1;
                }
                return isUnlocked;
            }
        }
        set {
            // Ignored for Default cars, whose getter always returns true.
            if (UnlockType != CarUnlockType.Default) {
                isUnlocked = value;
                PlayerPrefs.SetInt(string.Format("{0}Loaded", Key), value ? 1 : 0);
            }
        }
    }
    
    private bool isAccumulatedValueLoaded;
    private int accumulatedValue;
    public int AccumulatedValue {
        get {
            if (!isAccumulatedValueLoaded) {
                isAccumulatedValueLoaded = true;
                accumulatedValue = PlayerPrefs.GetInt(string.Format("{0}AccumulatedValue", Key), 0);
            }
            return accumulatedValue;
        }
        set {
            accumulatedValue = value;
            PlayerPrefs.SetInt(string.Format("{0}AccumulatedValue", Key), value);
        }
    }
}

/// <summary>
/// Concrete car version of the generic list, so it can be a serialized field such as carDetails.
/// </summary>
[Serializable]
public class ReorderableListCar : ReorderableList<CarSetup>
{
}
