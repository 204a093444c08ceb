/*
 * Adds a flag to the loading manager that records whether the current load is the first one: Init
 * sets IsInitialLoad and turns off mouse simulation from touches, and any later LoadScene clears
 * the flag.
 */
using UnityEngine;
using GarnoNo;

public class CarLoadingManager : LoadingManager {
    [HideInInspector] public bool IsInitialLoad;
    
    public static CarLoadingManager Instance {
        get {
            return MonoSingleton<LoadingManager>.Instance as CarLoadingManager;
        }
    }

    public override void Init() {
        
        Input.simulateMouseWithTouches = false;
        
        IsInitialLoad = true;
    
        base.Init();
    }
    
    public override void LoadScene(string name) {
        IsInitialLoad = false;
        
        base.LoadScene(name);
    }
}
