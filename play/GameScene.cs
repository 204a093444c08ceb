/*
 * Builds the game scene in code. Register names the physics layers, sets which of them collide and
 * hands Build to the driver under the scene name. Build calls MakeAssets on the first load only
 * and keeps its results in static fields. It then assembles the managers, camera rig, car, road
 * factory, start line and UI, and finally the GameManager, which receives the car, camera pieces
 * and UI parts. Road and popup templates sit under the inactive Prefabs holder, each road laid out
 * from a local entry at the origin heading +y. Buttons reach their handler methods by name through
 * Driver.Wire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarnoNo;
using GarnoNo.Haptic;
using GarnoNo.Popup;
using GarnoNo.RubyFlow;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using static SceneKit;
using Object = UnityEngine.Object;

/// <summary>
/// GameScene as the engine would load it from the scene file, built in code in its plainest
/// working form. The assets (settings, cars, missions, sounds, sprites, and the prefabs that the
/// game instantiates under an inactive holder) are made once and shared across loads.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Used both to register the builder and as the name the scene is loaded by.
    /// </summary>
    public const string Name = "GameScene";
    /// <summary>
    /// Layer indices fed to the collision setup in Register; 0 is the default layer and is
    /// registered alongside these five.
    /// </summary>
    public const int RoadLayer = 8, OverRoadLayer = 9, CarLayer = 10, OverCarLayer = 11, DeactiveRoadLayer = 12;

    // Road numbers from the code: half width, straight length, turn radius, back turn radius and
    // the back turn's entry length.
    const float W = 1.3f, L = 4.25f, R = 4.575f, BR = 3.305f, BL = L * 1.278f;

    /// <summary>
    /// Inactive holder for every template below; it is kept across scene loads, and its being
    /// non-null is what tells Build the assets already exist.
    /// </summary>
    static GameObject prefabs;
    static GameSettings settings;
    static List<CarSetup> cars;
    static List<BaseMission> missions;
    /// <summary>
    /// One clip per AudioTypes name in enum order, plus two screech clips kept apart for their own
    /// mixer group.
    /// </summary>
    static List<AudioClip> clips, screechClips;
    /// <summary>
    /// Built from the same name list as clips, so the group at index i belongs to the clip at index
    /// i.
    /// </summary>
    static List<AudioMixerGroup> groups;
    static AudioMixerGroup screechGroup;
    /// <summary>
    /// A single empty sprite reused wherever a sprite field must be filled.
    /// </summary>
    static Sprite blank;
    /// <summary>
    /// The nine templates handed to ObjectPooler: the four road kinds followed by five effect and
    /// item prefabs.
    /// </summary>
    static List<PoolableObject> pooled;
    static PopupMarket marketTemplate;
    static MissionsPopup missionsTemplate;

    /// <summary>
    /// Registers the layers, their collision matrix and the scene builder.
    /// </summary>
    public static void Register()
    {
        // Layers are named before any collision pair is set, so every index used below is
        // registered first.
        Driver.RegisterLayer(0, "Default");
        Driver.RegisterLayer(RoadLayer, "Road");
        Driver.RegisterLayer(OverRoadLayer, "OverRoad");
        Driver.RegisterLayer(CarLayer, "Car");
        Driver.RegisterLayer(OverCarLayer, "OverCar");
        Driver.RegisterLayer(DeactiveRoadLayer, "DeactiveRoad");
        // Each car layer meets only its own road layer; nothing meets a road the car has left.
        foreach (var layer in new[] { 0, RoadLayer, OverRoadLayer, CarLayer, OverCarLayer, DeactiveRoadLayer })
        {
            // IgnoreLayerCollision turns the pair off, so DeactiveRoad ends up meeting no listed
            // layer, itself included.
            Physics2D.IgnoreLayerCollision(layer, DeactiveRoadLayer);
        }
        // After these two calls, Car still meets Road and OverCar still meets OverRoad; Car
        // against OverCar and Road against OverRoad are left untouched.
        Physics2D.IgnoreLayerCollision(CarLayer, OverRoadLayer);
        Physics2D.IgnoreLayerCollision(OverCarLayer, RoadLayer);
        // Only the builder delegate is stored here; Build itself runs whenever the scene is
        // loaded.
        Driver.RegisterScene(Name, Build);
    }

    /// <summary>
    /// Builds every object of one load. The order matters: the car exists before the camera follow
    /// and the road factory take it, and the UI exists before the GameManager takes its parts.
    /// </summary>
    static void Build()
    {
        // On the first load this creates settings, cars, missions, audio and templates; every
        // later load reuses the same instances.
        if (prefabs == null) MakeAssets();

        // Kept across loads (the loading manager keeps this root); a reloaded copy removes itself.
        var managers = Obj("Managers");
        managers.Add<CarLoadingManager>();
        managers.Add<CarUserDataManager>(new { carDetails = cars });
        managers.Add<PurchaseManager>();
        managers.Add<AdsManager>();
        managers.Add<TenjinSDKManager>();
        // The pooler gets the nine templates from MakeAssets in their list order.
        managers.Add<ObjectPooler>(new { prefabs = pooled });

        // The rig follows the car; the camera on its child shakes.
        var rig = Obj("CameraRig");
        // The rig starts ten units toward the viewer, so the camera under it looks onto sprites on
        // the z = 0 plane.
        rig.transform.position = new Vector3(0f, 0f, -10f);
        var cameraObject = Obj("Main Camera", rig.transform);
        cameraObject.tag = "MainCamera";
        var camera = cameraObject.AddComponent<Camera>();
        // An orthographic size of 8.5 shows 17 world units from the bottom of the screen to the
        // top.
        camera.orthographicSize = 8.5f;
        var shake = cameraObject.Add<Shake>();
        var background = cameraObject.Add<BackgroundHandler>(new { targetCamera = camera });
        var zoom = rig.Add<LevelChangerUIHandler>(new { currentCamera = camera });
        var speedObject = Obj("SpeedParticle", rig.transform);
        var speedSystem = Particles(speedObject);
        var emission = speedSystem.emission;
        // The speed particles start with an emission rate of zero over time.
        emission.rateOverTime = 0f;
        var speed = speedObject.Add<SpeedParticle>();

        var car = MakeCar();
        // Needs the car from MakeCar, so the car is built before this line.
        var follow = rig.Add<Camera2DFollow>(new { target = car.transform });

        var roads = Obj("Roads");
        var highScoreLine = Obj("HighScoreLine");
        highScoreLine.AddComponent<SpriteRenderer>();
        Obj("Text", highScoreLine.transform).AddComponent<TextMeshPro>().text = "BEST";
        // A trigger spanning the full road width, 2 × 1.3 = 2.6 units, and 0.2 units deep.
        Trigger(highScoreLine, 2f * W, 0.2f);
        var line = highScoreLine.Add<HighScoreLine>(new { highscoreAnimator = highScoreLine.AddComponent<Animator>() });
        // Deactivated only after its components and trigger are in place, so the object starts
        // hidden with everything already attached.
        highScoreLine.SetActive(false);
        // Three road levels, each with its own background colour, switched in at 0, 10 and 25
        // points.
        var levels = new[]
        {
            new RoadLevelDetails { BackgroundColor = new Color(0.16f, 0.5f, 0.73f), TextColor = Color.white, PointToChange = 0 },
            new RoadLevelDetails { BackgroundColor = new Color(0.9f, 0.49f, 0.13f), TextColor = Color.white, PointToChange = 10 },
            new RoadLevelDetails { BackgroundColor = new Color(0.56f, 0.27f, 0.68f), TextColor = Color.white, PointToChange = 25 },
        };
        // Receives zoom, speed particles, background, levels, the high-score line and the car
        // built above, and keeps a pool of 15 roads under Roads.
        Obj("RoadFactory").Add<RoadFactory>(new
        {
            levelUIHandler = zoom, speedParticle = speed, camBackground = background, roadLevels = levels,
            roadsParent = roads.transform, poolCount = 15, highScoreLine = line, currentCar = car,
        });

        // Placed at y = 3, one unit above the car's start at y = 2.
        var startLine = Obj("StartLine", null, 0f, 3f);
        Trigger(startLine, 2f * W, 0.2f);
        var startText = UI("Text", startLine.transform, 0f, 0f, 3f, 1f).AddComponent<TextMeshPro>();
        startText.text = "START";
        startLine.Add<StartLine>(new
        {
            line = Obj("Line", startLine.transform).AddComponent<SpriteRenderer>(),
            cameraFollow = follow,
            text = startText,
            flag = Obj("Flag", startLine.transform, W, 0f).AddComponent<SpriteRenderer>(),
        });

        Obj("SoundManager").Add<SoundManager>(new
        {
            clips, groups, tireScreechingClips = screechClips, tireScreechingGroup = screechGroup, ScreechVolume = 0.6f,
        });
        Obj("MissionsManager").Add<MissionsManager>(new { missions });
        Obj("DailyRewardsManager").Add<DailyRewardsManager>();
        Obj("GameCenterManager").Add<GameCenterManager>();
        Obj("HapticFeedback").Add<iOSHapticFeedback>();

        var ui = BuildUI();
        // Created last, once every part it is handed already exists.
        Obj("GameManager").Add<GameManager>(new
        {
            GameSettings = settings, car, cameraZoom = zoom, shake, endGamePanel = ui.EndGame, tutorial = ui.Tutorial,
            perfectText = ui.Perfect, continuePanel = ui.Continue, resumeCountdownText = ui.Countdown,
            startMenu = ui.StartMenu, CurrencyPanel = ui.Currency,
        });
    }

    /// <summary>
    /// Builds the player car at (0, 2) on the Car layer. It has a gravity-free Rigidbody2D and a
    /// 0.6 × 1 trigger, so it reports overlaps rather than bouncing. A rope with its shadow, the
    /// wheel anchors, a trail and six particle systems all hang under it.
    /// </summary>
    static Car MakeCar()
    {
        var car = Obj("Car", null, 0f, 2f);
        car.tag = "Car";
        car.layer = CarLayer;
        var sprite = car.AddComponent<SpriteRenderer>();
        sprite.sortingLayerName = "Car";
        var body = car.AddComponent<Rigidbody2D>();
        // With gravity scale zero, the body is not pulled down the screen.
        body.gravityScale = 0f;
        Trigger(car, 0.6f, 1f);

        var rope = Obj("Rope", car.transform);
        // The rope sprite starts 0.1 wide and zero long.
        rope.AddComponent<SpriteRenderer>().size = new Vector2(0.1f, 0f);
        var ropeShadow = Obj("RopeShadow", rope.transform).AddComponent<SpriteRenderer>();
        var trail = Obj("CarTrail", car.transform).AddComponent<TrailRenderer>();
        // The right wheel member is spelled rightWeelPosition, matching the member it fills.
        return car.Add<Car>(new
        {
            leftWheelPosition = Obj("LeftWheel", car.transform, -0.25f, -0.35f).transform,
            rightWeelPosition = Obj("RightWheel", car.transform, 0.25f, -0.35f).transform,
            rope = rope.Add<Rope>(new { ropeShadow }),
            shadow = Obj("Shadow", car.transform).AddComponent<SpriteRenderer>(),
            smokeParticle = Particles(Obj("SmokeParticle", car.transform)),
            perfectSmokeParticle = Particles(Obj("PerfectSmokeParticle", car.transform)),
            perfectParticle = Particles(Obj("PerfectParticle", car.transform)),
            dustParticle = Particles(Obj("DustParticle", car.transform)),
            burningSmokeParticle = Particles(Obj("BurningSmokeParticle", car.transform)),
            burningParticle = Particles(Obj("BurningParticle", car.transform)),
            carTrail = trail,
        });
    }

    /// <summary>
    /// Carries the UI pieces made in BuildUI to the GameManager in Build; the fields are filled as
    /// BuildUI goes, and BuildUI returns the filled object.
    /// </summary>
    class UIParts
    {
        public EndGameScript EndGame;
        public Tutorial Tutorial;
        public PerfectText Perfect;
        public ContinuePanel Continue;
        public TextMeshProUGUI Countdown;
        public StartMenu StartMenu;
        public Currency Currency;
    }

    /// <summary>
    /// Builds the whole UI under a 750 × 1334 canvas: currency, score and perfect texts, tutorial
    /// prompts, throw comments, the end panel with continue and restart, the start menu with its
    /// settings, and the popup layer. It ends with every panel hidden that should not show at the
    /// start.
    /// </summary>
    static UIParts BuildUI()
    {
        var ui = new UIParts();
        var canvas = UI("Canvas", null, 0f, 0f, 750f, 1334f).transform;

        var currency = UI("Currency", canvas, 250f, 600f);
        var rubyIcon = UI("RubyIcon", currency.transform, -40f, 0f, 40f, 40f);
        rubyIcon.AddComponent<Image>();
        // The currency counter starts at "0" and sits at (250, 600), in the upper right of the 750
        // × 1334 canvas.
        ui.Currency = currency.Add<Currency>(new { valueText = Text("Rubies", currency.transform, "0"), rubyIcon = rubyIcon.transform, rubyParent = canvas });

        var score = UI("ScoreText", canvas, 0f, 550f);
        score.Add<ScoreText>(new { meshPro = score.AddComponent<TextMeshProUGUI>() });

        var perfect = Text("PerfectText", canvas, "PERFECT!", 0f, 300f);
        // The PERFECT! label exists from the start but is disabled, so it does not render yet.
        perfect.enabled = false;
        ui.Perfect = perfect.gameObject.Add<PerfectText>(new { text = perfect });
        ui.Countdown = Text("ResumeCountdown", canvas, "", 0f, 100f);
        // Disabled like the perfect text; only the label is off, not its object.
        ui.Countdown.enabled = false;

        var tutorial = UI("Tutorial", canvas, 0f, -300f);
        // Each prompt is passed as its GameObject, already inactive, because Hidden returns the
        // object rather than the text.
        ui.Tutorial = tutorial.Add<Tutorial>(new
        {
            tapAndHoldPrompt = Hidden(Text("TapAndHold", tutorial.transform, "TAP AND HOLD")),
            holdPrompt = Hidden(Text("Hold", tutorial.transform, "HOLD")),
            releasePrompt = Hidden(Text("Release", tutorial.transform, "RELEASE")),
        });

        var comment = UI("ThrowComment", canvas, 0f, 200f);
        comment.Add<ThrowCommentHandler>(new { commentText = Text("Comment", comment.transform, "") });

        // The end panel, with the continue offer and the restart prompt.
        var end = UI("EndGamePanel", canvas);
        var continueObject = UI("ContinuePanel", end.transform, 0f, -200f);
        var continueButton = Button("ContinueButton", continueObject.transform, 0f, 0f, false, "CONTINUE");
        var noThanks = Button("NoThanksButton", continueObject.transform, 0f, -100f, false, "NO THANKS");
        ui.Continue = continueObject.Add<ContinuePanel>(new
        {
            countdownText = Text("Countdown", continueObject.transform, "", 0f, 100f),
            continueButton = continueButton.gameObject, noThanksButton = noThanks.gameObject,
        });
        // Wire ties the button's click to the method of that name on the target, so each string
        // must match a method name on ContinuePanel exactly.
        Driver.Wire(continueButton.onClick, ui.Continue, "OnContinueTap");
        Driver.Wire(noThanks.onClick, ui.Continue, "OnNoThanksTap");
        // The continue offer is hidden inside the end panel, which is itself hidden further down.
        continueObject.SetActive(false);
        var restart = UI("TapToRestart", end.transform, 0f, -450f);
        // Hidden returns the GameObject, so GetComponent fetches the text back for the restartText
        // field.
        var restartText = Hidden(Text("Text", restart.transform, "TAP TO RESTART")).GetComponent<TextMeshProUGUI>();
        var tapToRestart = restart.Add<TapToRestart>(new
        {
            restartText, appearEase = iTween.EaseType.easeOutBack, showEase = iTween.EaseType.linear, hideEase = iTween.EaseType.easeInBack,
        });
        ui.EndGame = end.Add<EndGameScript>(new
        {
            scoreText = Text("Score", end.transform, "", 0f, 200f),
            bestText = Text("Best", end.transform, "", 0f, 120f),
            newBestMark = Hidden(Text("NewBest", end.transform, "NEW BEST!", 0f, 60f)),
            continuePanel = ui.Continue, tapToRestart,
        });
        // The end panel is switched off only after its children and components are wired.
        end.SetActive(false);

        // The start menu: logo, the two columns of menu buttons (off screen until they slide in)
        // and the settings.
        var start = UI("StartMenu", canvas);
        var group = start.AddComponent<CanvasGroup>();
        var logo = UI("Logo", start.transform, 0f, 350f, 400f, 200f);
        logo.Add<Logo>(new { sprite = logo.AddComponent<Image>() });
        Text("TapToStart", start.transform, "TAP TO START", 0f, -350f);

        var menu = UI("MenuButtons", start.transform);
        // Three buttons down each side: x = −140 on the left and 140 on the right, at y = 100, 0
        // and −100 for indices 0, 1 and 2.
        var left = new[] { "MarketButton", "SocialButton", "NoAdsButton" }.Select((n, i) => MenuItem(menu.transform, n, -140f, 100f - 100f * i)).ToList();
        var right = new[] { "MissionsButton", "LeaderboardButton", "ReviewButton" }.Select((n, i) => MenuItem(menu.transform, n, 140f, 100f - 100f * i)).ToList();
        var menuButtons = menu.Add<MenuButtons>(new
        {
            leftButtons = left, rightButtons = right, missionsPopupTemplate = missionsTemplate,
            popupMarketTemplate = marketTemplate, currency = ui.Currency,
        });
        // Handler names in the same order as left followed by right: Market, Social and NoAds,
        // then Missions, Leaderboard and Review. Reordering either list rewires the wrong buttons.
        var handlers = new[] { "OnCarMarketButtonTap", "OnInstagramButtonTap", "OnNoAdsButtonTap", "OnMissonsButtonTap", "OnLeaderboardButtonTap", "OnReviewButtonTap" };
        var items = left.Concat(right).ToList();
        // Pairs item i with handlers[i]; both lists hold six entries.
        for (int i = 0; i < items.Count; i++)
        {
            Driver.Wire(items[i].GetComponent<Button>().onClick, menuButtons, handlers[i]);
        }
        ui.StartMenu = start.Add<StartMenu>(new { canvasGroup = group, menuButton = menuButtons });

        var settingsObject = UI("SettingsPanel", start.transform, -300f, 550f);
        // The settings background starts zero wide and 48 high.
        var settingsBackground = UI("Background", settingsObject.transform, 0f, 0f, 0f, 48f);
        settingsBackground.AddComponent<Image>();
        // Only the settings button stays visible; the other three sit 50 units apart to its right,
        // at x = 50, 100 and 150.
        var settingsButton = Button("SettingsButton", settingsObject.transform, 0f, 0f, true);
        var sound = Button("SoundButton", settingsObject.transform, 50f, 0f, true);
        var haptic = Button("HapticButton", settingsObject.transform, 100f, 0f, true);
        var restore = Button("RestoreButton", settingsObject.transform, 150f, 0f, true);
        var panel = settingsObject.Add<SettingsPanel>(new
        {
            background = settingsBackground.transform, soundButton = sound.transform, hapticButton = haptic.transform,
            restoreButton = restore.transform, settingsButton, restoreUIButton = restore, hapticUIButton = haptic,
        });
        Driver.Wire(settingsButton.onClick, panel, "OnSettingsButtonTap");
        Driver.Wire(sound.onClick, panel, "OnMusicButtonTap");
        Driver.Wire(haptic.onClick, panel, "OnHapticButtonTap");
        Driver.Wire(restore.onClick, panel, "OnRestoreButtonTap");
        // The sound, haptic and restore buttons start at zero size and inactive; nothing in this
        // method grows or shows them.
        foreach (var hidden in new[] { sound, haptic, restore })
        {
            ((RectTransform)hidden.transform).sizeDelta = Vector2.zero;
            hidden.gameObject.SetActive(false);
        }

        // Popups open here, over a dark background.
        var popups = UI("Popups", canvas);
        var blur = UI("Blur", popups.transform).AddComponent<RawImage>();
        var dark = UI("DarkBackground", popups.transform).AddComponent<Image>();
        dark.color = Color.black;
        // Blur and dark backdrop are both created hidden; PopupManager is handed both plus the
        // dark-background mode.
        blur.gameObject.SetActive(false);
        dark.gameObject.SetActive(false);
        popups.Add<PopupManager>(new { parent = popups.transform, blurImage = blur, darkBackground = dark, bgType = PopupBackgroundType.WithDarkBG });
        return ui;
    }

    /// <summary>
    /// Makes one start-menu button with a hidden "!" badge at its upper right. The badge is shrunk
    /// to a tenth of its size and starts inactive.
    /// </summary>
    static MenuButtonItem MenuItem(Transform menu, string name, float x, float y)
    {
        var button = Button(name, menu, x, y);
        var badge = Text("Notification", button.transform, "!", 30f, 30f).gameObject;
        badge.transform.localScale = Vector3.one * 0.1f;
        badge.SetActive(false);
        return button.gameObject.Add<MenuButtonItem>(new { notificationIcon = badge });
    }

    /// <summary>
    /// Every label made here is a 300 × 60 box at (x, y) under its parent, filled with the given
    /// string.
    /// </summary>
    static TextMeshProUGUI Text(string name, Transform parent, string text, float x = 0f, float y = 0f)
    {
        var label = UI(name, parent, x, y, 300f, 60f).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// Deactivates the component's object and returns the object, not the component, for fields
    /// that take a GameObject.
    /// </summary>
    static GameObject Hidden(Component component)
    {
        component.gameObject.SetActive(false);
        return component.gameObject;
    }

    /// <summary>
    /// Makes an 80 × 80 button. An Image is added before the Button, an Animator only when animated
    /// is true, and a centred text child only when a label is given.
    /// </summary>
    static Button Button(string name, Transform parent, float x = 0f, float y = 0f, bool animated = false, string label = null)
    {
        var go = UI(name, parent, x, y, 80f, 80f);
        go.AddComponent<Image>();
        if (animated) go.AddComponent<Animator>();
        if (label != null) Text("Label", go.transform, label);
        return go.AddComponent<Button>();
    }

    /// <summary>
    /// Adds the renderer and then the particle system to the same object, and returns the system.
    /// </summary>
    static ParticleSystem Particles(GameObject go)
    {
        go.AddComponent<ParticleSystemRenderer>();
        return go.AddComponent<ParticleSystem>();
    }

    /// <summary>
    /// Every collider in this scene comes from here: a trigger box of the given size, so contacts
    /// raise trigger events rather than physical pushes.
    /// </summary>
    static BoxCollider2D Trigger(GameObject go, float width, float height)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(width, height);
        return box;
    }

    // ---- Assets ----

    static void MakeAssets()
    {
        // The holder is made inactive before any template is put under it, so the templates never
        // run as live scene objects.
        prefabs = Obj("Prefabs");
        prefabs.SetActive(false);
        // Kept across loads, which is what lets the null check in Build skip this method on later
        // loads.
        Object.DontDestroyOnLoad(prefabs);
        blank = new Sprite { name = "Blank" };

        settings = ScriptableObject.CreateInstance<GameSettings>();
        settings.name = "GameSettings";
        settings.TireTrailMin = new Color(0.15f, 0.15f, 0.15f, 0.6f);
        settings.CarTrailMin = 0.2f;
        settings.InactiveColor = Color.gray;
        settings.ActiveColor = Color.white;
        settings.CompletedColor = Color.green;
        settings.SkippedColor = Color.yellow;
        settings.ActiveMissionTextColor = Color.black;
        settings.ActiveMissionProgressColor = Color.green;
        settings.NonActiveMissionProgressColor = Color.gray;
        settings.ActiveMissionProgressBackground = blank;
        settings.NonActiveMissionProgressBackground = blank;
        settings.BaseSkipPrice = 50;
        settings.IncrementalSkipPrice = 25;
        // The curve rises from 0 at time 0 to 1 at time 0.5 and falls back to 0 at time 1.
        settings.CarMarketAnimation = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
        settings.MaxCarAnimationHeight = 10f;

        // Index 4 is the default selection.
        cars = new List<CarSetup>
        {
            Car("RubyCar", CarUnlockType.WithRubies, "CarRuby", 50),
            Car("VideoCar", CarUnlockType.VideoWatch, "CarVideo", 2),
            Car("InstagramRubyCar", CarUnlockType.LikeSocial, "CarInstagramRuby", 0),
            Car("DailyCar", CarUnlockType.DailyReward, "CarDaily", 2),
            Car("DefaultCar", CarUnlockType.Default, "CarDefault", 0),
            Car("InstagramCar", CarUnlockType.LikeSocial, "CarInstagram", 0),
            Car("GoldCar", CarUnlockType.WithRubies, "CarGold", 500),
        };

        // Mission arguments run name, description, type, target, IsPersistent, IsAdditive, reward.
        // For example, Ruby Collector targets 10 rubies, is persistent and additive, and pays 50.
        missions = new List<BaseMission>
        {
            Mission<BaseMission>("First Turn", "Pass a turn", MissionsType.Score, 1, false, true, 25),
            Mission<MaxValueMission>("Double Perfect", "Make 2 perfects in a row", MissionsType.MaxConsecPerfectCount, 2, false, false, 50),
            Mission<BaseMission>("Ruby Collector", "Collect 10 rubies", MissionsType.RubiesCollected, 10, true, true, 50),
            Mission<ExactValueMission>("Three Crashes", "Crash exactly 3 times", MissionsType.Crashes, 3, true, true, 75),
            Mission<BaseMission>("Perfectionist", "Make 10 perfects", MissionsType.TotalPerfects, 10, true, true, 100),
            Mission<BaseMission>("Fever", "Enter fever mode", MissionsType.TimesEnteredFever, 1, false, true, 100),
        };

        var sounds = Enum.GetNames(typeof(AudioTypes));
        // Each clip is 22050 mono samples at 44100 Hz, half a second, and takes its name from the
        // enum entry.
        clips = sounds.Select(n => AudioClip.Create(n, 22050, 1, 44100, false)).ToList();
        groups = sounds.Select(n => new AudioMixerGroup { name = n }).ToList();
        screechGroup = new AudioMixerGroup { name = "TireScreech" };
        // Each screech clip is 66150 samples at 44100 Hz, one and a half seconds.
        screechClips = new List<AudioClip> { AudioClip.Create("Screech1", 66150, 1, 44100, false), AudioClip.Create("Screech2", 66150, 1, 44100, false) };

        pooled = new List<PoolableObject>
        {
            Straight(), Turn<RoadTurn>("RoadTurn", 90f), Turn<FullTurnRoad>("FullTurnRoad", 180f), BackTurn(),
            RubyItemPrefab(), WheelTrailPrefab(), SoundObjectPrefab(), UIRubyPiecePrefab(), RubyPrefab(),
        };
        // Must run after the cars list exists, because the market sizes its scroll content from
        // cars.Count.
        marketTemplate = MarketPrefab(TilePrefab());
        missionsTemplate = MissionsPrefab();
    }

    /// <summary>
    /// Makes one car asset. It gets a plain sprite named after the car and a perfect sprite with
    /// "Perfect" appended, plus its unlock type, key and unlock value.
    /// </summary>
    static CarSetup Car(string name, CarUnlockType type, string key, int value)
    {
        var car = ScriptableObject.CreateInstance<CarSetup>();
        car.name = name;
        car.Image = new Sprite { name = name };
        car.PerfectImage = new Sprite { name = name + "Perfect" };
        car.UnlockType = type;
        car.Key = key;
        car.ValueToUnlock = value;
        return car;
    }

    static BaseMission Mission<T>(string name, string description, MissionsType type, int target, bool kept, bool additive, int reward) where T : BaseMission
    {
        // The generic type picks the mission class, BaseMission or one of its subclasses; all of
        // them get the same fields below.
        var mission = ScriptableObject.CreateInstance<T>();
        mission.name = name;
        mission.Name = name;
        mission.Description = description;
        mission.Type = type;
        mission.Target = target;
        mission.IsPersistent = kept;
        mission.IsAdditive = additive;
        mission.Reward = reward;
        // Spaces are stripped for the save key, so "Ruby Collector" becomes
        // "MissionRubyCollector".
        mission.SaveKey = "Mission" + name.Replace(" ", "");
        return mission;
    }

    // ---- Roads: entry at local (0,0) heading +y; a right turn's pivot is on +x ----

    static GameObject RoadRoot(string name)
    {
        // Every road gets the Road tag and layer, a sprite, a Perfect child sprite and a 2.6 × 0.3
        // entry trigger at its origin.
        var road = Obj(name, prefabs.transform);
        road.tag = "Road";
        road.layer = RoadLayer;
        road.AddComponent<SpriteRenderer>();
        Obj("Perfect", road.transform).AddComponent<SpriteRenderer>();
        Trigger(road, 2f * W, 0.3f);
        return road;
    }

    /// <summary>
    /// Adds the road component and then fills four members by name through Set: the wall list, the
    /// normal and perfect renderers, and the entry trigger made in RoadRoot. The road must
    /// therefore already have its root sprite, the Perfect child and the BoxCollider2D.
    /// </summary>
    static T Finish<T>(GameObject road, List<GameObject> walls, object fields) where T : RoadObject
    {
        var component = road.Add<T>(fields);
        Set(component, "Walls", walls);
        Set(component, "normalRoads", new[] { road.GetComponent<SpriteRenderer>() });
        Set(component, "perfectRoads", new[] { road.transform.Find("Perfect").GetComponent<SpriteRenderer>() });
        Set(component, "enterCollider", road.GetComponent<BoxCollider2D>());
        return component;
    }

    /// <summary>
    /// Two walls, 0.2 wide and 4.25 long, centred at y = 2.125 at x = ±1.3. The end point is at (0,
    /// 4.25), straight ahead, and the arrows sit halfway along.
    /// </summary>
    static RoadStraight Straight()
    {
        var road = RoadRoot("RoadStraight");
        var walls = new List<GameObject>();
        BoxWall(road.transform, -W, L / 2f, 0.2f, L, walls);
        BoxWall(road.transform, W, L / 2f, 0.2f, L, walls);
        var arrows = Obj("Arrows", road.transform, 0f, L / 2f);
        return Finish<RoadStraight>(road, walls, new
        {
            EndPoint = Obj("EndPoint", road.transform, 0f, L).transform,
            arrows, arrowSprites = new[] { arrows.AddComponent<SpriteRenderer>() },
        });
    }

    /// <summary>
    /// A right turn round a pivot R to the side, through <paramref name="sweep"/> degrees.
    /// </summary>
    static T Turn<T>(string name, float sweep) where T : RoadTurn
    {
        // The pivot is at (R, 0), so the entry (0, 0) is angle 180° around it. A right turn sweeps
        // clockwise by lowering the angle to 180 − sweep.
        var road = RoadRoot(name);
        var t = road.transform;
        var walls = new List<GameObject>();
        // For a 90° turn this is ArcPoint(4.575, 0, 4.575, 90) = (4.575, 4.575), with the end
        // turned −90°; for 180° it is (9.15, 0), turned −180°.
        var end = ArcPoint(R, 0f, R, 180f - sweep);
        var text = IndexText(t, R, 0f);
        // A little before the end, so a car revived on the next straight does not pass it.
        var point = ArcPoint(R, 0f, R, 195f - sweep);
        // The point sits 15° short of the end. For a 90° turn it is at angle 105°, about (3.39,
        // 4.42), turned −75°.
        IndexPoint(t, point.x, point.y, 15f - sweep, text, false);
        // Only the outer wall is built, at radius R + W = 5.875; a 90° sweep gives 20 boxes and a
        // 180° sweep gives 38.
        ArcWall(t, R, 0f, R + W, 180f, 180f - sweep, walls);
        return Finish<T>(road, walls, new
        {
            Pin = PinAt(t, R, 0f),
            EndPoint = Obj("EndPoint", t, end.x, end.y, -sweep).transform,
            PivotPoint = Obj("PivotPoint", t, R, 0f).transform,
            RoadIndexText = text,
        });
    }

    /// <summary>
    /// A U-turn: up BL, half a turn round a pivot BR to the side, and BL back down beside the
    /// entry. Its index point switches the car between the road levels, since the road after it
    /// crosses earlier road.
    /// </summary>
    static RoadBackTurn BackTurn()
    {
        // BL is 4.25 × 1.278 = 5.4315. The pivot is at (3.305, 5.4315), so the exit leg runs down
        // x = 6.61 to the end point (6.61, 0), which is turned 180°.
        var road = RoadRoot("RoadBackTurn");
        var t = road.transform;
        var walls = new List<GameObject>();
        var text = IndexText(t, BR, BL);
        // The index point and the perfect point both sit at the top of the exit leg, (6.61,
        // 5.4315), facing down; this one is flagged as the sort changer.
        IndexPoint(t, 2f * BR, BL, 180f, text, true);
        // Four straight walls, one on each side of both legs: x = −1.3 and 1.3 for the entry, and
        // 5.31 and 7.91 for the exit. This leaves 4.01 units between the legs.
        foreach (var x in new[] { -W, W, 2f * BR - W, 2f * BR + W })
        {
            BoxWall(t, x, BL / 2f, 0.2f, BL, walls);
        }
        // The outer arc wall has radius BR + W = 4.605 over 180°, which gives 30 boxes.
        ArcWall(t, BR, BL, BR + W, 180f, 0f, walls);
        var enterRoad = Obj("EnterRoad", t, 0f, BL / 2f);
        enterRoad.AddComponent<SpriteRenderer>();
        var exitRoad = Obj("ExitRoad", t, 2f * BR, BL / 2f);
        exitRoad.AddComponent<SpriteRenderer>();
        return Finish<RoadBackTurn>(road, walls, new
        {
            Pin = PinAt(t, BR, BL),
            EndPoint = Obj("EndPoint", t, 2f * BR, 0f, 180f).transform,
            PivotPoint = Obj("PivotPoint", t, BR, BL).transform,
            PerfectPoint = Obj("PerfectPoint", t, 2f * BR, BL, 180f).transform,
            EnterRoad = enterRoad.transform, ExitRoad = exitRoad.transform, RoadIndexText = text,
        });
    }

    /// <summary>
    /// Returns the point at the given angle, counted anticlockwise from +x, on a circle about (cx,
    /// cy). For example, angle 180 around (R, 0) with radius R gives (0, 0).
    /// </summary>
    static Vector2 ArcPoint(float cx, float cy, float radius, float degrees)
    {
        var a = degrees * Mathf.Deg2Rad;
        return new Vector2(cx + radius * Mathf.Cos(a), cy + radius * Mathf.Sin(a));
    }

    static Pin PinAt(Transform road, float x, float y)
    {
        var pin = Obj("Pin", road, x, y);
        // The joint starts disabled.
        var joint = pin.AddComponent<DistanceJoint2D>();
        joint.enabled = false;
        pin.AddComponent<Animator>();
        // The active mark starts hidden under the pin.
        var mark = Obj("ActiveMark", pin.transform);
        mark.AddComponent<SpriteRenderer>();
        mark.SetActive(false);
        return pin.Add<Pin>(new { joint, activeMark = mark });
    }

    static PointIndexText IndexText(Transform road, float x, float y)
    {
        var go = Obj("IndexText", road, x, y);
        go.AddComponent<Renderer>();
        return go.Add<PointIndexText>(new { text = go.AddComponent<TextMeshPro>() });
    }

    static void IndexPoint(Transform road, float x, float y, float rotation, PointIndexText text, bool sortChanger)
    {
        // Tagged IndexPoint and given a 2.6 × 0.3 trigger across the road at the given position
        // and turn.
        var point = Obj("IndexPoint", road, x, y, rotation);
        point.tag = "IndexPoint";
        Trigger(point, 2f * W, 0.3f);
        point.Add<PointCollider>(new { pointIndex = text, isSortChanger = sortChanger });
    }

    static GameObject Wall(Transform road, float x, float y, float rotation, List<GameObject> walls)
    {
        // Walls start inactive and are collected into the list that Finish hands to the road.
        var wall = Obj("Wall", road, x, y, rotation);
        wall.tag = "RoadWall";
        wall.SetActive(false);
        walls.Add(wall);
        return wall;
    }

    static void BoxWall(Transform road, float x, float y, float width, float height, List<GameObject> walls)
    {
        Trigger(Wall(road, x, y, 0f, walls), width, height);
    }

    /// <summary>
    /// Small boxes along an arc, each turned along it.
    /// </summary>
    static void ArcWall(Transform road, float cx, float cy, float radius, float from, float to, List<GameObject> walls)
    {
        const float step = 0.5f;
        // Boxes are spaced no more than 0.5 apart along the arc. For example, 90° at radius 5.875
        // gives 9.23 / 0.5 = 18.5, rounded up to 19 steps, so the inclusive loop places 20 boxes.
        int count = Mathf.CeilToInt(Mathf.Abs(to - from) * Mathf.Deg2Rad * radius / step);
        for (int i = 0; i <= count; i++)
        {
            var angle = from + (to - from) * i / count;
            var p = ArcPoint(cx, cy, radius, angle);
            // Each box is 0.2 across and 0.6 long and turned by its angle, so its long side lies
            // along the tangent. At 0.6 long over gaps of at most 0.5, neighbouring boxes overlap.
            Trigger(Wall(road, p.x, p.y, angle, walls), 0.2f, step + 0.1f);
        }
    }

    // ---- Other pooled prefabs ----

    static RubyItem RubyItemPrefab()
    {
        var ruby = Obj("RubyItem", prefabs.transform);
        ruby.AddComponent<SpriteRenderer>();
        ruby.AddComponent<Animator>();
        // The ruby item's circle collider is a trigger.
        ruby.AddComponent<CircleCollider2D>().isTrigger = true;
        return ruby.Add<RubyItem>(new { collectedAmount = Obj("Amount", ruby.transform).AddComponent<TextMeshPro>() });
    }

    static WheelTrail WheelTrailPrefab()
    {
        var go = Obj("WheelTrail", prefabs.transform);
        var trail = go.AddComponent<TrailRenderer>();
        // Trail points last one second.
        trail.time = 1f;
        return go.Add<WheelTrail>(new { trail });
    }

    static SoundObject SoundObjectPrefab()
    {
        var go = Obj("SoundObject", prefabs.transform);
        go.AddComponent<AudioSource>();
        return go.Add<SoundObject>();
    }

    static UIRubyPiece UIRubyPiecePrefab()
    {
        var go = UI("UIRubyPiece", prefabs.transform, 0f, 0f, 30f, 30f);
        go.AddComponent<Image>();
        // A gravity scale of 100 makes the piece fall sharply.
        go.AddComponent<Rigidbody2D>().gravityScale = 100f;
        return go.Add<UIRubyPiece>();
    }

    static Ruby RubyPrefab()
    {
        var go = UI("Ruby", prefabs.transform, 0f, 0f, 30f, 30f);
        // The ruby's image is present but disabled; its particle system sits on the same object.
        go.AddComponent<Image>().enabled = false;
        Particles(go);
        return go.Add<Ruby>(new
        {
            DistortedMovementSettings = new DistortedMovementSettings(),
            TwoStepMovementSettings = new TwoStepMovementSettings
            {
                SpreadEaseType = iTween.EaseType.easeOutSine, MoveEaseType = iTween.EaseType.easeInSine, SpreadTime = 0.3f, MoveTime = 0.5f,
            },
        });
    }

    // ---- Popups ----

    static MarketCarItem TilePrefab()
    {
        // Builds the 120 × 160 market tile. The follow, video, daily, select, selected and buy
        // elements all sit at (0, −60) on top of one another. The five buttons, the tile itself
        // included, are wired to handlers by name.
        var tile = UI("MarketCarItem", prefabs.transform, 0f, 0f, 120f, 160f);
        tile.AddComponent<Image>();
        var tap = tile.AddComponent<Button>();
        var shadow = UI("CarShadow", tile.transform).AddComponent<Image>();
        var image = UI("CarImage", tile.transform).AddComponent<Image>();
        var instagram = Button("InstagramButton", tile.transform, 0f, -60f, false, "FOLLOW");
        var video = Button("VideoButton", tile.transform, 0f, -60f);
        var daily = Text("DailyButton", tile.transform, "DAILY REWARD", 0f, -60f).gameObject;
        var select = Button("SelectButton", tile.transform, 0f, -60f, false, "SELECT");
        var selected = Text("SelectedIcon", tile.transform, "SELECTED", 0f, -60f).gameObject;
        selected.AddComponent<Animator>();
        var buy = Button("BuyButton", tile.transform, 0f, -60f);
        var item = tile.Add<MarketCarItem>(new
        {
            belvotecInstagram = blank, rubyInstagram = blank, carImage = image, carShadow = shadow,
            instagramButtonBg = instagram.GetComponent<Image>(), priceText = Text("Price", buy.transform, ""),
            videoText = Text("Views", video.transform, ""), instagramButton = instagram.gameObject,
            videoButton = video.gameObject, dailyButton = daily, selectButton = select.gameObject, selectedIcon = selected,
            buyButton = buy.gameObject.Add<MarketBuyButton>(new { buttonBackground = buy.GetComponent<Image>() }),
        });
        Driver.Wire(tap.onClick, item, "OnTap");
        Driver.Wire(instagram.onClick, item, "InstagramButtonPressed");
        Driver.Wire(video.onClick, item, "VideoButtonPressed");
        Driver.Wire(select.onClick, item, "SelectButtonPressed");
        Driver.Wire(buy.onClick, item, "BuyButtonPressed");
        return item;
    }

    static PopupMarket MarketPrefab(MarketCarItem tile)
    {
        // The market popup is 600 × 900 with its close button at (250, 400), near the top right
        // corner.
        var popup = UI("PopupMarket", prefabs.transform, 0f, 0f, 600f, 900f);
        var close = Button("MarketCloseButton", popup.transform, 250f, 400f);
        // The view shows three tiles; the content holds them all side by side.
        var scroll = UI("CarScroll", popup.transform, 0f, 0f, 360f, 160f);
        // With seven cars the content is 840 wide against a 360-wide view, so it scrolls sideways.
        var content = UI("Content", scroll.transform, 0f, 0f, 120f * cars.Count, 160f);
        var bonus = Button("RubyBonusButton", popup.transform, -150f, -300f);
        var bonusButton = bonus.gameObject.Add<RubyBonusButton>(new { bonusAmountText = Text("Amount", bonus.transform, "") });
        var random = Button("UnlockRandomButton", popup.transform, 150f, -300f);
        var randomButton = random.gameObject.Add<UnlockRandomButton>(new { buttonBackground = random.GetComponent<Image>() });
        var scrollRect = scroll.AddComponent<ScrollRect>();
        scrollRect.content = (RectTransform)content.transform;
        var handler = scroll.Add<MarketHandler>(new
        {
            contentTransform = content.transform, marketButtonTemplate = tile, rubyBonusButton = bonusButton,
            unlockRandomButton = randomButton, randomUnlockPriceText = Text("Price", random.transform, ""),
            randomText = Text("Text", random.transform, "UNLOCK RANDOM"),
        });
        scroll.Add<ScrollHapticController>(new { scrollRect, sensitivity = 120f }); // a tick per tile
        var market = popup.Add<PopupMarket>(new { marketHandler = handler, rubyBonusButton = bonusButton });
        // Close, bonus and random-unlock clicks go to three different targets: the popup, the
        // bonus button and the handler.
        Driver.Wire(close.onClick, market, "CloseButtonPressed");
        Driver.Wire(bonus.onClick, bonusButton, "OnTap");
        Driver.Wire(random.onClick, handler, "UnlockRandomPressed");
        return market;
    }

    static MissionsPopup MissionsPrefab()
    {
        // Builds the missions popup with one inactive 560 × 120 row under List. The row holds
        // name, description, progress, a claim button and a skip button with a price; the popup
        // receives the row as its template.
        var popup = UI("MissionsPopup", prefabs.transform, 0f, 0f, 600f, 900f);
        var close = Button("MissionsCloseButton", popup.transform, 250f, 400f);
        var row = UI("Row", UI("List", popup.transform).transform, 0f, 0f, 560f, 120f);
        row.AddComponent<Image>();
        Text("Name", row.transform, "");
        Text("Description", row.transform, "");
        var progress = UI("Progress", row.transform);
        progress.AddComponent<Image>();
        Text("Text", progress.transform, "");
        Button("ClaimButton", row.transform, 0f, 0f, false, "CLAIM");
        Text("Price", Button("SkipButton", row.transform).transform, "");
        // The row is left inactive so the template itself never shows in the list.
        row.SetActive(false);
        var missionsPopup = popup.Add<MissionsPopup>(new { rowTemplate = row });
        Driver.Wire(close.onClick, missionsPopup, "CloseButtonPressed");
        return missionsPopup;
    }
}
