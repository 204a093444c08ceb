/*
 * Defines the mission kinds and the data asset behind each mission, with progress stored in
 * PlayerPrefs. Each flag is read from PlayerPrefs under SaveKey plus a suffix on first access and
 * written through on every set. CurrentValue is saved only for persistent missions. EnterValue
 * feeds progress in and CompletionCheck decides success. CompleteMission, SkipMission and
 * ClaimReward move the mission through its states.
 */
using System;
using TMPro;
using UnityEngine;

public enum MissionsType {
    SingleRound,
    Meta,
    TotalPerfects,
    ConsecInitialPerfects,
    MaxConsecPerfectCount,
    TimesEnteredFever,
    Score,
    Crashes,
    RubiesCollected,
}

public class BaseMission : ScriptableObject {
    public string Name;
    public string Description;
    public MissionsType Type;

    public bool IsPersistent;
    /// <summary>
    /// Additive missions sum entered values, while others replace the value with each entry.
    /// </summary>
    public bool IsAdditive;

    public int Target;

    public string SaveKey;

    public int Reward;

    /// <summary>
    /// The price is shared by all missions and read from MissionsManager.
    /// </summary>
    public int SkipPrice => MissionsManager.Instance.CurrentSkipPrice;

    bool isCurrentValueLoaded;
    int currentValue;

    public int CurrentValue {
        get {
            // Loaded once under SaveKey with a default of 0; non-persistent missions keep the
            // value in memory only.
            if (IsPersistent && !isCurrentValueLoaded) {
                isCurrentValueLoaded = true;
                currentValue = PlayerPrefs.GetInt(SaveKey, 0);
            }

            return currentValue;
        }

        protected set {
            currentValue = value;
            if (IsPersistent) {
                PlayerPrefs.SetInt(SaveKey, value);
            }
        }
    }

    bool isCompletedLoaded;
    bool isCompleted;

    public bool IsCompleted {
        get {
            if (!isCompletedLoaded) {
                isCompletedLoaded = true;

                // Stored as 1 or 0 under SaveKey followed by Completed.
                isCompleted = PlayerPrefs.GetInt($"{SaveKey}Completed", 0) == 1;
            }

            return isCompleted;
        }

        private set {
            isCompleted = value;
            PlayerPrefs.SetInt($"{SaveKey}Completed", value ? 1 : 0);
        }
    }

    bool isSkippedLoaded;
    bool isSkipped;

    public bool IsSkipped {
        get {
            if (!isSkippedLoaded) {
                isSkippedLoaded = true;

                isSkipped = PlayerPrefs.GetInt($"{SaveKey}Skipped", 0) == 1;
            }

            return isSkipped;
        }

        private set {
            isSkipped = value;
            PlayerPrefs.SetInt($"{SaveKey}Skipped", value ? 1 : 0);
        }
    }

    bool isClaimedLoaded;
    bool isClaimed;

    public bool IsClaimed {
        get {
            if (!isClaimedLoaded) {
                isClaimedLoaded = true;

                isClaimed = PlayerPrefs.GetInt($"{SaveKey}Claimed", 0) == 1;
            }

            return isClaimed;
        }

        private set {
            isClaimed = value;
            PlayerPrefs.SetInt($"{SaveKey}Claimed", value ? 1 : 0);
        }
    }

    public void Initialize() {
        if (!IsPersistent) {
            // Non-persistent missions restart from zero, and completed ones are set to Target so
            // their progress reads full.
            CurrentValue = 0;
        }

        if (IsCompleted) {
            CurrentValue = Target;
        }
    }

    public virtual void EnterValue(int value) {
        if (IsAdditive) {
            // An additive mission given 3 and then 4 holds 7, while a non-additive one holds 4.
            CurrentValue += value;
        }
        else {
            CurrentValue = value;
        }
    }

    public void SkipMission() {
        // The mission is marked skipped only when SkipPrice is actually spent.
        if (GameManager.Instance.SpendCurrency(SkipPrice)) {
            IsSkipped = true;
        }
    }

    public void CompleteMission() {
        // Writes only on the first completion.
        if (!IsCompleted) {
            IsCompleted = true;
        }
    }

    public void ClaimReward() {
        IsClaimed = true;
    }

    public virtual bool CompletionCheck() {
        // Reaching or passing Target counts, and subclasses may override this.
        return CurrentValue >= Target;
    }

    public override string ToString() {
        return Name;
    }
}
