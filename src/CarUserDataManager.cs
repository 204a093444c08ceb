/*
 * Extends the user data manager with the car game's stored values: play count, tutorial flag,
 * selected car index and gameplay time. Each is cached in a field and written straight to
 * PlayerPrefs on set. Instance casts the shared RGUserDataManager singleton, so it is null if that
 * singleton is a different subclass.
 */
using System.Collections.Generic;
using UnityEngine;
using GarnoNo;
using System.Linq;

public class CarUserDataManager : RGUserDataManager {
    protected static readonly string PlayCounterKey = "PlayCounter";
    protected static readonly string TutorialShownKey = "TutorialShown";
    
    public ReorderableListCar carDetails;

    private bool isPlayCounterRead;
    private int playCounter;
    
    private bool isTutorialShownLoaded;
    private bool isTutorialShown;
    
    private int selectedCarIndex;
    
    private static readonly string GameplayTimeKey = "GameplayTime";
    private bool isGameplayTimeLoaded;
    private int gameplayTime;

    public int InitialGameCount;
    
    public static CarUserDataManager Instance {
        get {
            return MonoSingleton<RGUserDataManager>.Instance as CarUserDataManager;
        }
    }
    
    public int PlayCounter {
        get {
            if (!isPlayCounterRead) {
                playCounter = PlayerPrefs.GetInt(PlayCounterKey, 0);
            }
            return playCounter;
        }
        set {
            playCounter = value;
            PlayerPrefs.SetInt(PlayCounterKey, value);
        }
    }
    
    public bool IsTutorialShown {
        get {
            if (!isTutorialShownLoaded) {
                isTutorialShown = PlayerPrefs.GetInt(TutorialShownKey, 0) == 1;
            }
            return isTutorialShown;
        }
        set {
            isTutorialShown = value;
            PlayerPrefs.SetInt(TutorialShownKey, value ? 1 : 0);
        }
    }
    
    private void Start() {
        base.Start();
        
        // With nothing saved it selects index 4, so carDetails needs at least five cars; the
        // setter writes the value back.
        SelectedCarIndex = PlayerPrefs.GetInt("LastSelectedCarIndex", 4);
    }
    
    public int SelectedCarIndex {
        get {
            return selectedCarIndex;
        }
        set {
            selectedCarIndex = value;
            PlayerPrefs.SetInt("LastSelectedCarIndex", selectedCarIndex);
        }
    }
    
    public CarSetup GetCurrentCarSetup() {
        // ElementAt throws if SelectedCarIndex is outside the list.
        return carDetails.List.ElementAt(SelectedCarIndex);
    }
    
    public int GameplayTime {
        get {
            if (!isGameplayTimeLoaded) {
                isGameplayTimeLoaded = true;
                // With no default given, a missing key reads as 0.
                gameplayTime = PlayerPrefs.GetInt(GameplayTimeKey);
            }
            return gameplayTime;
        }
        set {
            gameplayTime = value;
            PlayerPrefs.SetInt(GameplayTimeKey, value);
        }
    }
}
