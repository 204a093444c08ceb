/*
 * Runs one round of play as a scene-wide singleton. Start resets the round flags and score,
 * StartGame marks the round live, and CompleteEndGame closes it: it saves play time, reports the
 * score, ends any fever and opens the end panel with or without a continue offer. Score changes
 * feed a difficulty counter that maps to a 0–1 GlobalDifficulty. PerfectSuccess and PerfectFail
 * drive a streak that enters and leaves fever mode, which is a tweened feverDial whose every step
 * recolours tire trails, stretches the car trail and refreshes roads and background. Currency,
 * review prompts and the stored game count are thin wrappers over user data and PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GarnoNo;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class GameManager : MonoSingleton<GameManager>
{
    public GameSettings GameSettings;

    [SerializeField]
    private Car car;
    [SerializeField]
    private LevelChangerUIHandler cameraZoom;
    [SerializeField]
    private Shake shake;
    [SerializeField]
    private EndGameScript endGamePanel;
    [SerializeField]
    private Tutorial tutorial;
    [SerializeField]
    private PerfectText perfectText;
    [SerializeField]
    private ContinuePanel continuePanel;
    [SerializeField]
    private TextMeshProUGUI resumeCountdownText;
    [SerializeField]
    private StartMenu startMenu;
    public Currency CurrencyPanel;

    /// <summary>
    /// Set by the first PerfectFail and never cleared in this class, so ConsecInitialPerfects is
    /// only reported for perfects before the first miss.
    /// </summary>
    bool anyPerfectFailed;
    /// <summary>
    /// Moves by the same delta as Score and is the only input to globalDifficulty.
    /// </summary>
    int difficultyScoreCounter;

    int score;

    /// <summary>
    /// This value is between [0,1] and represents the state of fever mode.
    /// When the player first enters fever mode, this value is raised to 1 over 0.5 s.
    /// When the player exits fever mode, this value is smoothly lowered to 0.
    /// </summary>
    [SerializeField][ReadOnly]
    private float feverDial;

    /// <summary>
    /// The value increases with the player's score. It starts off at 0 and reaches
    /// 1 when the player reaches a "difficultyScoreCounter" of 65.
    /// This value determines the difficulty of the game in a larger scale 
    /// (for example: spin level, random opponent offset...)
    /// </summary>
    private float globalDifficulty;

    /// <summary>
    /// Gameplay time in seconds
    /// </summary>
    private float gameplayTimer;

    /// <summary>
    /// If player has played for the target gameplay time, it becomes false
    /// </summary>
    private bool isCountingGameplayTime;

    /// <summary>
    /// Set by RestartGame so that a second call before the new scene loads returns at once.
    /// </summary>
    private bool isLoadingNewPage;

    /// <summary>
    /// Stored in PlayerPrefs so it survives sessions; EndGame increments it and
    /// CheckShowNativeReview sets it back to 0 after a prompt.
    /// </summary>
    public int GameCount
    {
        get { return PlayerPrefs.GetInt("GameCountKey", 0); }
        set { PlayerPrefs.SetInt("GameCountKey", value); }
    }

    public Tutorial Tutorial
    {
        get { return tutorial; }
    }

    public bool IsStarted { get; set; }
    public bool IsFinished { get; set; }
    public bool IsGameOver { get; set; }
    public bool IsContinueUsed { get; set; }
    public bool IsAnimating { get; set; }

    public bool IsFeverMode { get; set; }

    public int Score
    {
        get { return score; }
        // The change from the previous score is added to the counter. globalDifficulty is then 0
        // up to a counter of 6 and 1 from 65 upward; for example a counter of 36 gives (36 − 6) /
        // 59 ≈ 0.51.
        set
        {
            var change = value - score;
            score = value;
            difficultyScoreCounter += change;
            globalDifficulty = Mathf.InverseLerp(
            6f,
            65f,
            difficultyScoreCounter);
        }
    }

    public int PerfectStreak { get; private set; }
    public float FeverDial
    {
        get { return feverDial; }
    }

    public float GlobalDifficulty
    {
        get { return globalDifficulty; }
    }

    void Awake()
    {
    }

    void Start()
    {
        // Play time is only counted while the stored total is below PlayerTargetSeconds (900 by
        // default), so the target event in SaveGameplayTime can fire at most once.
        isCountingGameplayTime = CarUserDataManager.Instance.GameplayTime < GameSettings.PlayerTargetSeconds;

        IsAnimating = false;
        IsStarted = false;
        IsFinished = false;
        IsGameOver = false;
        IsContinueUsed = false;

        CarUserDataManager.Instance.PlayCounter += 1;
        // reset score

        Score = 0;

        // Score = 0 above went through the setter; the counter is then cleared directly so later
        // score changes count up from 0.
        difficultyScoreCounter = 0;
        // Applies the current feverDial to trails and roads at round start.
        UpdateFeverValues();

        // The review prompt is only checked when the consent dialog check returns true.
        if (MonoSingleton<AdsManager>.Instance.CheckShowConsentDialog())
        {
            CheckShowNativeReview();
        }

        gameplayTimer = 0f;
    }

    void Update()
    {
        // Time only builds up between StartGame and the round end. ResumeCountdown clears
        // IsFinished, so a continued round resumes timing after the countdown.
        if (isCountingGameplayTime && IsStarted && !IsFinished)
        {
            gameplayTimer += TimeManager.DeltaTime;
        }
    }

    public void UpdateSelectedCar()
    {
        car.ChangeSelectedCar(CarUserDataManager.Instance.carDetails[CarUserDataManager.Instance.SelectedCarIndex]);
    }

    /// <summary>
    /// Restart the game after played once
    /// </summary>
    public static void RestartGame()
    {
        // Guard so repeated calls load the scene only once; the flag is not cleared here.
        if (MonoSingleton<GameManager>.Instance.isLoadingNewPage) return;

        MonoSingleton<GameManager>.Instance.isLoadingNewPage = true;

        // For new users, InitialGameCount also goes up on each restart.
        if (CarUserDataManager.Instance.IsNewUser)
        {
            CarUserDataManager.Instance.InitialGameCount += 1;
        }

        // Roads are cleared before the scene load is requested.
        MonoSingleton<RoadFactory>.Instance.CleanAllRoads();
        CarLoadingManager.Instance.LoadScene("GameScene");
    }

    public void StartGame()
    {
        MonoSingleton<AdsManager>.Instance.StartNewGameplayTimer();

        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "game");

        MonoSingleton<RoadFactory>.Instance.UpdateActivePin();
        IsStarted = true;
    }

    /// <summary>
    /// Tweens the main camera's orthographic size over 0.3 s. iTween calls OnCameraSizeUpdate on
    /// each step and OnCameraSizeComplete at the end, which marks the round started and no longer
    /// animating.
    /// </summary>
    void AnimateCameraToSize(float size)
    {
        Hashtable ht = new Hashtable();
        ht.Add("name", "RopeSizeAnimation");
        ht.Add("from", Camera.main.orthographicSize);
        ht.Add("to", size);
        ht.Add("time", 0.3f);
        ht.Add("easetype", iTween.EaseType.easeOutSine);
        ht.Add("onUpdate", "OnCameraSizeUpdate");
        ht.Add("oncomplete", "OnCameraSizeComplete");
        iTween.ValueTo(gameObject, ht);
    }

    void OnCameraSizeUpdate(float size)
    {
        Camera.main.orthographicSize = size;
    }

    void OnCameraSizeComplete()
    {
        IsStarted = true;
        IsAnimating = false;
    }

    public void IncreaseCurrency()
    {
        IncreaseCurrency(1);        
    }
    
    /// <summary>
    /// The new balance is the current balance plus amount, written through the currency panel.
    /// </summary>
    public void IncreaseCurrency(int amount)
    {
        CurrencyPanel.SetValuePermanent(RGUserDataManager.Instance.Currency + amount);
    }

    public int GetCurrency()
    {
        return RGUserDataManager.Instance.Currency;
    }

    public bool CanAfford(int price)
    {
        return GetCurrency() >= price;
    }

    /// <summary>
    /// Deducts only when the balance covers the amount; with 100 held, spending 150 returns false
    /// and leaves 100.
    /// </summary>
    public bool SpendCurrency(int amount)
    {
        if (CanAfford(amount))
        {
            CurrencyPanel.SetValuePermanent(RGUserDataManager.Instance.Currency - amount);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Revives the car, eases the camera to size 8.5 over 2 s and runs a three-second countdown.
    /// IsFinished stays true until the countdown ends, which pauses play-time counting.
    /// </summary>
    public void ResumeGame()
    {        
        car.ReviveCar();
        StartCoroutine(ResumeCountdown());
        cameraZoom.AnimateToZoom(8.5f);
    }
    
    IEnumerator ResumeCountdown()
    {
        resumeCountdownText.enabled = true;
        resumeCountdownText.text = "3";
        yield return new WaitForSeconds(1f);
        resumeCountdownText.text = "2";
        yield return new WaitForSeconds(1f);
        resumeCountdownText.text = "1";
        yield return new WaitForSeconds(1f);
        resumeCountdownText.enabled = false;        
        // Cleared only after the countdown, so play resumes as the text hides.
        IsFinished = false;
    }

    public void CompleteEndGame(bool isNewHighscore)
    {
        // Runs first so the round's time is stored before the flags and panel change.
        SaveGameplayTime();

        MonoSingleton<AdsManager>.Instance.HandleEndGameplay();

        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "game", score);
        GarnoNo.Haptic.iOSHapticFeedback.Instance.Trigger(GarnoNo.Haptic.iOSHapticFeedback.iOSFeedbackType.Failure);

        MonoSingleton<GameCenterManager>.Instance.PostScoreOnLeaderBoard(score);

        // Stops Update from adding play time.
        IsFinished = true;

        cameraZoom.AnimateToZoom(10);
        shake.shakeDuration = 0.2f;

        // Treats game over as a missed perfect, which resets the streak and ends fever.
        PerfectFail();

        // A continue is offered at most once per scene: it must not be used yet, the score must be
        // at least MinimumScoreForContinue (10 by default) and a rewarded ad must be available.
        // Both branches open the end panel; only the last argument differs.
        if (!IsContinueUsed &&
            Score >= GameSettings.MinimumScoreForContinue &&
            MonoSingleton<AdsManager>.Instance.CanShowRewarded())
        {
            // Set before the panel shows, so a second game over in this scene takes the other
            // branch.
            IsContinueUsed = true;
            endGamePanel.gameObject.SetActive(true);
            StartCoroutine(endGamePanel.ShowEndRoutine(score, (int)MonoSingleton<RGUserDataManager>.Instance.HighScore, isNewHighscore, true));
        }
        else
        {
            endGamePanel.gameObject.SetActive(true);
            StartCoroutine(endGamePanel.ShowEndRoutine(score, (int)MonoSingleton<RGUserDataManager>.Instance.HighScore, isNewHighscore, false));
        }
    }

    /// <summary>
    /// Save played game time to user data
    /// </summary>
    void SaveGameplayTime()
    {
        // The float timer is truncated, so 12.7 s adds 12 and the 0.7 s is lost when the timer
        // resets below.
        CarUserDataManager.Instance.GameplayTime += (int)gameplayTimer;

        // Fires once, at the round end where the stored total reaches the target.
        if (isCountingGameplayTime && CarUserDataManager.Instance.GameplayTime >= GameSettings.PlayerTargetSeconds)
        {
            FirePlayerTargetEvent();
            isCountingGameplayTime = false;
        }

        gameplayTimer = 0;
    }

    void FirePlayerTargetEvent()
    {
        MonoSingleton<TenjinSDKManager>.Instance.BaseTenjin.SendEvent("player_target");
    }

    /// <summary>
    /// Bumps the stored game count used by the review prompt and flags game over; IsFinished is
    /// left as it is.
    /// </summary>
    public void EndGame()
    {
        MonoSingleton<MissionsManager>.Instance.CheckMissionCompleted();

        GameCount++;
        IsGameOver = true;
    }

    public void PerfectSuccess()
    {
        MonoSingleton<MissionsManager>.Instance.EventReport(MissionsType.TotalPerfects, 1);

        if (!anyPerfectFailed)
        {
            MonoSingleton<MissionsManager>.Instance.EventReport(MissionsType.ConsecInitialPerfects, 1);
        }

        perfectText.ShowRoutine();
        // Haptics depend on the streak before this perfect: 0 gives light and 1 gives medium. A
        // streak of 2 enters fever with success feedback, and 3 or more gives heavy, so the third
        // perfect in a row starts fever.
        if (PerfectStreak < 3)
        {
            if (PerfectStreak == 2) // entering fever mode
            {
                FeverStart();
                GarnoNo.Haptic.iOSHapticFeedback.Instance.Trigger(GarnoNo.Haptic.iOSHapticFeedback.iOSFeedbackType.Success);
            }
            else if (PerfectStreak == 1)
            {
                GarnoNo.Haptic.iOSHapticFeedback.Instance.Trigger(GarnoNo.Haptic.iOSHapticFeedback.iOSFeedbackType.ImpactMedium);
            }
            else
            {
                GarnoNo.Haptic.iOSHapticFeedback.Instance.Trigger(GarnoNo.Haptic.iOSHapticFeedback.iOSFeedbackType.ImpactLight);
            }
        }
        else
        {
            GarnoNo.Haptic.iOSHapticFeedback.Instance.Trigger(GarnoNo.Haptic.iOSHapticFeedback.iOSFeedbackType.ImpactHeavy);
        }

        // Incremented after the branch; the new streak is reported as the consecutive count.
        PerfectStreak += 1;

        MonoSingleton<MissionsManager>.Instance.EventReport(MissionsType.MaxConsecPerfectCount, PerfectStreak);

    }

    public void PerfectFail()
    {
        anyPerfectFailed = true;

        PerfectStreak = 0;
        // Only ends fever when it is active, so repeated fails don't start new fade tweens.
        if (IsFeverMode)
            FeverEnd();
    }

    #region FEVER

    /// <summary>
    /// Fever mode becomes active.
    /// </summary>
    void FeverStart()
    {
        MonoSingleton<MissionsManager>.Instance.EventReport(MissionsType.TimesEnteredFever, 1);
        IsFeverMode = true;

        // Tweens feverDial from its current value, so entering again mid-fade starts from where
        // the fade left off. Each step goes through OnFeverDialChange.
        iTween.ValueTo(
            gameObject,
            iTween.Hash("name", "FeverStart",
                "from", feverDial,
                "to", 1f,
                "time", 0.5f,
                "easetype", iTween.EaseType.easeOutCirc,
                "onupdate", "OnFeverDialChange",
                "oncomplete", "OnFeverDialComplete"));

        var feverColor = MonoSingleton<RoadFactory>.Instance.GetCurrentLevelColor();
        car.UpdateCarTrailColor(feverColor);
        car.SetPerfectCar();
    }

    /// <summary>
    /// Fever mode becomes inactive.
    /// </summary>
    void FeverEnd()
    {
        // Stops the rising tween so it cannot keep pushing the dial up while this one lowers it.
        iTween.StopByName(gameObject, "FeverStart");

        IsFeverMode = false;

        // Has no completion callback; the dial simply settles at 0.
        iTween.ValueTo(
            gameObject,
            iTween.Hash(
                "name", "FeverEnd",
                "from", feverDial,
                "to", 0f,
                "time", 0.5f,
                "easetype", iTween.EaseType.easeOutCirc,
                "onupdate", "OnFeverDialChange")
            );

        car.SetNormalCar();
    }

    /// <summary>
    /// This method is called constantly during tweening routines.
    /// It lerps the parameters that affect fever mode in accordance.
    /// </summary>
    /// <param name="val">Value that's being tweened.</param>
    void OnFeverDialChange(float val)
    {
        feverDial = val;

        // Example: with CarTrailMin 0 and CarTrailMax 2, a dial of 0.5 gives a trail length of 1
        // and a tire colour halfway from TireTrailMin to the level colour.
        var trailColor = Color.Lerp(GameSettings.TireTrailMin, MonoSingleton<RoadFactory>.Instance.GetCurrentLevelColor(), val);
        car.CurrentTrailColor = trailColor;
        car.UpdateTireTrailColors(trailColor);

        var trailLength = Mathf.Lerp(GameSettings.CarTrailMin, GameSettings.CarTrailMax, val);
        car.UpdateCarTrailLength(trailLength);

        MonoSingleton<RoadFactory>.Instance.HandlePerfectRoads();
        MonoSingleton<RoadFactory>.Instance.SetBackgroundColor();
    }

    /// <summary>
    /// The colors and parameters that affect fever mode must change according to
    /// the current global difficulty.
    /// </summary>
    public void UpdateFeverValues()
    {
        // Uses the same interpolation as OnFeverDialChange but with the current dial, so a new
        // level colour is picked up without a tween. Unlike the tween step, it also sets the car
        // trail to the full level colour and leaves the background alone.
        var trailColor = Color.Lerp(GameSettings.TireTrailMin, MonoSingleton<RoadFactory>.Instance.GetCurrentLevelColor(), feverDial);
        car.CurrentTrailColor = trailColor;
        car.UpdateTireTrailColors(trailColor);

        var trailLength = Mathf.Lerp(GameSettings.CarTrailMin, GameSettings.CarTrailMax, feverDial);
        car.UpdateCarTrailLength(trailLength);

        MonoSingleton<RoadFactory>.Instance.HandlePerfectRoads();
        car.UpdateCarTrailColor(MonoSingleton<RoadFactory>.Instance.GetCurrentLevelColor());
    }
    #endregion

    #region Native Review Dialog
    public bool CheckShowNativeReview()
    {
        // With PlayCountToShowReview at its default of 2, the prompt fires once GameCount reaches
        // 3, never on the initial load. The count then starts again from 0.
        if(GameCount > GameSettings.PlayCountToShowReview && !CarLoadingManager.Instance.IsInitialLoad)
        {
            RequestReview(true);
            GameCount = 0;
            return true;
        }

        return false;        
    }

    public void RequestReview(bool isAuto = false)
    {
        // Only a manual request opens the store page.
        if (!isAuto)
        {
            Application.OpenURL("market://details?id=com.garnono.slingdrift");
        }
    }
    #endregion
}
