/*
 * Tests the meta-game around the rounds: the car market, the ruby bonus, missions, settings, ad
 * removal and the menu links. Each test seeds PlayerPrefs, calls LoadGame so the scene reads that
 * state, and then clicks named UI objects while Driver advances time. It then checks the saved
 * prefs, UI text, colour and alpha, the audio clips playing and the log lines. The static helpers
 * read the market through its active MarketCarItem tiles, sorted by Index. The order is prefs,
 * then LoadGame, then OpenMarket with its wait, then any query of the tiles.
 */
using System;
using System.Linq;
using GarnoNo;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class MetaTests : GameTest
{
    /// <summary>
    /// States checks these children in this order, so a tile's state is the first one that is
    /// itself active; a tile with none active makes First throw and fails the test.
    /// </summary>
    static readonly string[] Controls = { "BuyButton", "VideoButton", "InstagramButton", "DailyButton", "SelectButton", "SelectedIcon" };

    /// <summary>
    /// Sorting by Index makes each position the car's index, not its place in the hierarchy: tile 0
    /// is the ruby car, 4 the default car and 6 the gold car, as the LastSelectedCarIndex asserts
    /// below show.
    /// </summary>
    static MarketCarItem[] Tiles() => Driver.Objects().Where(o => o.activeInHierarchy)
        .Select(o => o.GetComponent<MarketCarItem>()).Where(t => t != null).OrderBy(t => t.Index).ToArray();

    /// <summary>
    /// With seven tiles this gives seven comma-separated names, e.g. "BuyButton,VideoButton,..." at
    /// the first assert, so one comparison covers the whole market.
    /// </summary>
    static string States() => string.Join(",", Tiles().Select(t => Controls.First(c => t.transform.Find(c).gameObject.activeSelf)));

    static Transform Part(int tile, string name) => Tiles()[tile].transform.Find(name);

    /// <summary>
    /// The buy button's alpha signals affordability: it is 1 for the 50-ruby tile when the player
    /// holds 60 and 0.4 for the 500-ruby gold tile.
    /// </summary>
    static float Alpha(int tile) => Part(tile, "BuyButton").GetComponent<Image>().color.a;

    static bool Playing(string clip) => Driver.Objects().Select(o => o.GetComponent<AudioSource>())
        .Any(s => s != null && s.isPlaying && s.clip.name == clip);

    static string Text(string path) => Find<TextMeshProUGUI>(path).text;

    /// <summary>
    /// PlayerPrefs.GetInt returns 0 for a missing key, so asserting 0 also passes when the key was
    /// never written.
    /// </summary>
    static int Pref(string key) => PlayerPrefs.GetInt(key);

    /// <summary>
    /// The path matches as a suffix among objects active in the hierarchy, so an inactive parent
    /// also counts as not shown.
    /// </summary>
    static bool Shown(string path) => Driver.Objects().Any(o => o.activeInHierarchy && Driver.PathOf(o).EndsWith(path));

    static string CarSprite() => Find<SpriteRenderer>("Car").sprite.name;

    static void OpenMarket()
    {
        Click("MarketButton");
        // The market needs this half second to open before its tiles are queried.
        Driver.Seconds(0.5f);
    }

    /// <summary>
    /// Taps to start, holds 1.5 s, releases and waits 5 s; the missions test relies on this
    /// recording MissionFirstTurnCompleted.
    /// </summary>
    static void Round()
    {
        Driver.Tap();
        Driver.Seconds(1f);
        Driver.Press();
        Driver.Seconds(1.5f);
        Driver.Release();
        Driver.Seconds(5f);
    }

    /// <summary>
    /// Stores the UTC time secondsAgo in the past as file-time ticks. 3600 stays inside the same
    /// day, while 86401 is one second over a day and makes the bonus reset on the next open.
    /// </summary>
    static void Stamp(double secondsAgo) =>
        PlayerPrefs.SetString("Timestamp", DateTime.UtcNow.AddSeconds(-secondsAgo).ToFileTimeUtc().ToString());

    [Fact]
    public void CarMarketBuysSelectsAndScrolls()
    {
        PlayerPrefs.SetInt("Currency", 60);
        PlayerPrefs.SetInt("ClaimedCars", 1);
        LoadGame();
        OpenMarket();
        // At 60 rubies the ruby car (tile 0) is buyable, the default car (tile 4) is selected, and
        // the gold car (tile 6) shows its buy button dimmed.
        Assert.Equal("BuyButton,VideoButton,InstagramButton,DailyButton,SelectedIcon,InstagramButton,BuyButton", States());
        Assert.Equal("x 50", Part(0, "BuyButton/Price").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(Color.black, Part(0, "CarImage").GetComponent<Image>().color);
        // ClaimedCars 1 tints the daily car white; with no claims it stays black, as
        // UnlockRoutesAndAffordability checks.
        Assert.Equal(Color.white, Part(3, "CarImage").GetComponent<Image>().color); // daily car, one claim to go
        Assert.Equal(1f, Alpha(0));
        Assert.Equal(0.4f, Alpha(6), 3);

        // Opening centres the default car; a tick once 120 units past the last tick.
        Log.Clear();
        // The log is cleared after opening so that the centring tick is not counted. The moves add
        // up to 60, 130 and 260, and only two of them should tick.
        foreach (var dx in new[] { 60f, 70f, 130f }) Driver.Scroll(Find<ScrollRect>("CarScroll"), dx);
        Assert.Equal(2, Log.Count(l => l == "Haptic: SelectionChange"));

        // The first active BuyButton is the ruby car's: 60 − 50 leaves 10, and the new car is
        // selected at once.
        Click("BuyButton");
        Assert.Equal(10, Pref("Currency"));
        Assert.Equal(1, Pref("CarRubyLoaded"));
        Assert.Equal(0, Pref("LastSelectedCarIndex"));
        Assert.Equal("RubyCar", CarSprite());
        Assert.Equal("SelectedIcon,VideoButton,InstagramButton,DailyButton,SelectButton,InstagramButton,BuyButton", States());

        Click("SelectButton");
        Assert.Equal(4, Pref("LastSelectedCarIndex"));
        Assert.Equal("DefaultCar", CarSprite());

        // The gold car costs 500 with 10 left: error sound, the bonus button shakes, nothing spent.
        Click("BuyButton");
        // A few frames let the shake begin before its rotation is read.
        Driver.Frames(3);
        Assert.True(Playing("Error"));
        Assert.NotEqual(0f, Find<RubyBonusButton>("RubyBonusButton").transform.localEulerAngles.z);
        Assert.Equal(10, Pref("Currency"));
        Assert.Equal(0, Pref("CarGoldLoaded"));
    }

    [Fact]
    public void CarMarketVideoSocialAndRandomRoutes()
    {
        PlayerPrefs.SetInt("Currency", 1500);
        LoadGame();
        OpenMarket();
        // The video car needs two views: the first only raises the counter to 1, and the second
        // unlocks the car and selects index 1.
        Click("VideoButton");
        Assert.Equal(1, Pref("CarVideoAccumulatedValue"));
        Assert.Equal("x 1", Text("VideoButton/Views"));
        Assert.Equal(0, Pref("CarVideoLoaded"));
        Click("VideoButton");
        Assert.Equal(1, Pref("CarVideoLoaded"));
        Assert.Equal(1, Pref("LastSelectedCarIndex"));

        Click("InstagramButton");
        Assert.True(Logged("OpenURL: instagram://user?username=examplebrandone"));
        // The Instagram car is granted 0.3 s after the link opens, not on the click itself.
        Driver.Seconds(0.3f);
        Assert.Equal(1, Pref("CarInstagramRubyLoaded"));
        Assert.Equal("InstagramRubyCar", CarSprite());

        // The random unlock takes the whole 1500 and picks one car still for sale, ruby (0) or
        // gold (6), so exactly one of the two flags ends up set.
        Click("UnlockRandomButton");
        Assert.Equal(0, Pref("Currency"));
        Assert.Equal(1, Pref("CarRubyLoaded") + Pref("CarGoldLoaded"));
        var selected = Pref("LastSelectedCarIndex");
        Assert.Contains(selected, new[] { 0, 6 });
        Assert.Equal(selected == 0 ? "RubyCar" : "GoldCar", CarSprite());
    }

    [Fact]
    public void RubyBonusSavesTwentyAtOnceAndShowsThemWhenRubiesLand()
    {
        LoadGame();
        OpenMarket();
        // The 20 rubies are saved immediately, but the label only changes once the rubies land two
        // seconds later.
        Click("RubyBonusButton");
        Assert.True(Logged("rewarded video"));
        Assert.Equal(20, Pref("Currency"));
        Assert.Equal("0", Text("Currency/Rubies"));
        Driver.Seconds(2f);
        Assert.Equal(20, Pref("Currency"));
        Assert.Equal("20", Text("Currency/Rubies"));
        Assert.Equal(1, Pref("TimesAwarded"));
    }

    [Fact]
    public void MissionsFedByRoundClaimedAndSkipped()
    {
        PlayerPrefs.SetInt("TutorialShown", 1);
        PlayerPrefs.SetInt("Currency", 60);
        LoadGame();
        Round();
        Assert.Equal(1, Pref("MissionFirstTurnCompleted"));
        // After the round ends, a tap and a second's wait show the badge for the mission that can
        // now be claimed.
        Driver.Tap();
        Driver.Seconds(1f);
        Assert.True(Shown("MissionsButton/Notification"));

        Click("MissionsButton");
        Driver.Seconds(0.5f);
        Assert.Equal("First Turn", Text("Mission0/Name"));
        Assert.Equal("1/1", Text("Mission0/Progress/Text"));
        Assert.Equal("0/2", Text("Mission1/Progress/Text"));
        // Green marks a completed mission, white an open one, and yellow (below) a skipped one.
        Assert.Equal(Color.green, Find<Image>("Mission0").color);
        Assert.Equal(Color.white, Find<Image>("Mission1").color);
        Assert.False(Shown("Mission1/ClaimButton"));
        Assert.Equal("x 50", Text("Mission1/SkipButton/Price"));

        // Claiming pays 25 (60 → 85); skipping the next mission costs 50 (85 → 35), which leaves
        // too little for the 75 skip.
        Click("Mission0/ClaimButton");
        Assert.Equal(85, Pref("Currency"));
        Assert.Equal(1, Pref("MissionFirstTurnClaimed"));
        Assert.False(Shown("Mission0/ClaimButton"));

        Click("Mission1/SkipButton");
        Assert.Equal(35, Pref("Currency"));
        Assert.Equal(1, Pref("MissionDoublePerfectSkipped"));
        Assert.Equal(Color.yellow, Find<Image>("Mission1").color);
        Assert.Equal("x 75", Text("Mission2/SkipButton/Price"));
        Click("Mission2/SkipButton"); // too few rubies
        Assert.True(Playing("Error"));
        Assert.Equal(35, Pref("Currency"));
        Assert.Equal(0, Pref("MissionRubyCollectorSkipped"));

        Click("MissionsCloseButton");
        Driver.Seconds(1f);
        // Closing after the only claimable mission was taken clears the badge.
        Assert.False(Shown("MissionsButton/Notification"));
    }

    [Fact]
    public void SettingsToggleSoundHapticsAndRestore()
    {
        LoadGame();
        // The sound toggle exists only inside the open settings panel.
        Assert.False(Shown("SoundButton"));
        Click("SettingsButton");
        Driver.Seconds(0.5f);
        Click("SoundButton");
        // Sound off sets the global listener volume to 0 and saves 0; turning it back on restores
        // 1 and saves 1.
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal(0, Pref("SoundSettingKey"));
        Click("SoundButton");
        Assert.Equal(1f, AudioListener.volume);
        Assert.Equal(1, Pref("SoundSettingKey"));

        Click("HapticButton");
        Assert.Equal(1, Pref("HapticDisabled"));
        Click("RestoreButton");
        Assert.True(Logged("RestorePurchases continuing: True"));

        Click("SettingsButton");
        Driver.Seconds(0.5f);
        Assert.False(Shown("SoundButton"));
        Log.Clear();
        // Opening the market would normally tick while centring, and the scroll would tick again;
        // with haptics disabled, neither may log.
        OpenMarket(); // centring the list would tick
        Driver.Scroll(Find<ScrollRect>("CarScroll"), 130f);
        Assert.DoesNotContain(Log, l => l.StartsWith("Haptic:"));
    }

    [Fact]
    public void RemoveAdsOnlyWhenPaid()
    {
        LoadGame();
        // Without approval the purchase is not paid, so ads and the button stay as they were.
        Click("NoAdsButton");
        Assert.True(Logged("purchase of removeads not paid"));
        Assert.True(PurchaseManager.Instance.HasAds);
        Assert.True(Find<Button>("NoAdsButton").interactable);

        // The test store approves only the next purchase, so the second click goes through.
        StandInStore.ApproveNextPurchase();
        Click("NoAdsButton");
        // Once paid, RemoveAdsKey reads 0, the banner is removed and the button is disabled.
        Assert.Equal(0, Pref("RemoveAdsKey"));
        Assert.Contains(Log, l => l.StartsWith("MoPub: banner") && l.EndsWith("removed"));
        Assert.False(Find<Button>("NoAdsButton").interactable);
        // The analytics transaction carries the product id, currency, quantity, price and receipt
        // fields.
        Assert.True(Logged("Tenjin transaction: removeads USD 1 0.99 receipt={\"orderId\":\"GPA.0000-0000-0000-00001\""));
        Assert.True(Logged("signature=standin-signature-1"));
    }

    [Fact]
    public void MenuExtras()
    {
        PlayerPrefs.SetInt("Currency", 1000);
        LoadGame();
        Driver.Seconds(1f);
        // Holding 1000 rubies puts a badge on the market button after a second.
        Assert.True(Shown("MarketButton/Notification"));
        Click("SocialButton");
        Assert.True(Logged("OpenURL: instagram://user?username=examplebrandtwo"));
        // The social link also grants its own Instagram car flag.
        Assert.Equal(1, Pref("CarInstagramLoaded"));
        Click("ReviewButton");
        Assert.True(Logged("OpenURL: market://details?id="));
        Click("LeaderboardButton");
        // Without sign-in the leaderboard is never opened; only the sign-in failure is logged.
        Assert.True(Logged("Social: not signed in"));
        Assert.False(Logged("Social: leaderboard"));

        // Spending below 1000 drops the badge.
        OpenMarket();
        Click("BuyButton");
        Assert.Equal(950, Pref("Currency"));
        Assert.False(Shown("MarketButton/Notification"));
    }

    [Fact]
    public void UnlockRoutesAndAffordability()
    {
        PlayerPrefs.SetInt("Currency", 550);
        LoadGame();
        OpenMarket();
        // At 550 rubies the random unlock, which cost 1500 above, is dimmed and refused.
        Assert.Equal(0.4f, Find<Image>("UnlockRandomButton").color.a, 3);
        Assert.Equal(Color.black, Part(3, "CarImage").GetComponent<Image>().color); // daily car, two claims to go

        Click("UnlockRandomButton"); // too few rubies
        Assert.True(Playing("Error"));
        Assert.Equal(550, Pref("Currency"));

        // Buying the ruby car leaves 500, which makes the gold car affordable (alpha 1); the next
        // active BuyButton is then gold's, and it spends exactly the rest.
        Click("BuyButton");
        Assert.Equal(1f, Alpha(6));
        Click("BuyButton"); // exactly the balance
        Assert.Equal(0, Pref("Currency"));
        Assert.Equal(1, Pref("CarGoldLoaded"));
    }

    [Fact]
    public void RandomUnlockSpendsNothingWithoutEligibleCar()
    {
        PlayerPrefs.SetInt("Currency", 1500);
        PlayerPrefs.SetInt("CarRubyLoaded", 1);
        PlayerPrefs.SetInt("CarGoldLoaded", 1);
        LoadGame();
        OpenMarket();
        // The button shows as affordable, yet with both buyable cars owned the click spends
        // nothing and keeps the default car selected.
        Assert.Equal(1f, Find<Image>("UnlockRandomButton").color.a);
        Click("UnlockRandomButton");
        Assert.Equal(1500, Pref("Currency"));
        Assert.Equal(4, Pref("LastSelectedCarIndex"));
    }

    [Fact]
    public void RubyBonusLimitAndDailyReset()
    {
        // Nine awards within the last hour: the tenth hits the limit and hides the button,
        // including after reopening.
        PlayerPrefs.SetInt("TimesAwarded", 9);
        Stamp(3600);
        LoadGame();
        OpenMarket();
        Click("RubyBonusButton");
        Assert.Equal(10, Pref("TimesAwarded"));
        Assert.False(Shown("RubyBonusButton"));
        Click("MarketCloseButton");
        Driver.Seconds(0.5f);
        OpenMarket();
        Assert.False(Shown("RubyBonusButton"));

        Click("MarketCloseButton");
        Driver.Seconds(0.5f);
        // A stamp over a day old resets TimesAwarded to 0 on the next open and shows the button
        // again.
        Stamp(86401);
        OpenMarket();
        Assert.True(Shown("RubyBonusButton"));
        Assert.Equal(0, Pref("TimesAwarded"));
    }

    static void Report(MissionsType type, int value) => MissionsManager.Instance.EventReport(type, value);

    static void Reload()
    {
        Driver.LoadScene(GameScene.Name);
        // Two frames let the new scene run its start-up before anything is queried.
        Driver.Frames(2);
    }

    [Fact]
    public void MissionCompletionByKind()
    {
        LoadGame();
        // The list fetched here is still read after each Reload, so these checks rely on the same
        // mission objects outliving the scene load.
        var list = MissionsManager.Instance.Missions;
        Action check = () => MissionsManager.Instance.CheckMissionCompleted();

        // Single-round additive: reset in each new round; other kinds are ignored.
        Report(MissionsType.Crashes, 1);
        Report(MissionsType.Score, 1);
        Reload();
        Assert.Equal(0, list[0].CurrentValue);
        Assert.Equal(0, list[3].CurrentValue);
        Report(MissionsType.Score, 1);
        check();
        Assert.True(list[0].IsCompleted);

        // Max: keeps the best, never adds.
        Report(MissionsType.MaxConsecPerfectCount, 1);
        Report(MissionsType.MaxConsecPerfectCount, 1);
        check();
        Assert.False(list[1].IsCompleted);
        Report(MissionsType.MaxConsecPerfectCount, 2);
        Report(MissionsType.MaxConsecPerfectCount, 1);
        check();
        Assert.True(list[1].IsCompleted);

        // Kept additive: survives a new round.
        Report(MissionsType.RubiesCollected, 4);
        Reload();
        // Collected rubies persist in MissionRubyCollector: 4 before the reload plus 6 after makes
        // 10 and completes the mission.
        Assert.Equal(4, Pref("MissionRubyCollector"));
        Report(MissionsType.RubiesCollected, 6);
        check();
        Assert.True(list[2].IsCompleted);

        // Exact: passing the target never completes.
        for (int i = 0; i < 4; i++) Report(MissionsType.Crashes, 1);
        check();
        Assert.False(list[3].IsCompleted);
        // An overshot exact mission stays the active one instead of moving on.
        Assert.Same(list[3], MissionsManager.Instance.ActiveMission);
    }

    [Fact]
    public void PurchaseGrantSurvivesReloadAndRestore()
    {
        LoadGame();
        StandInStore.ApproveNextPurchase();
        Click("NoAdsButton");
        Reload();
        // The purchase is read back after the reload.
        Assert.False(PurchaseManager.Instance.HasAds);
        Assert.False(Find<Button>("NoAdsButton").interactable);

        Log.Clear();
        Click("SettingsButton");
        Driver.Seconds(0.5f);
        Click("RestoreButton");
        // Restore reports the existing purchase exactly once and leaves RemoveAdsKey at 0.
        Assert.Equal(1, Log.Count(l => l.StartsWith("Tenjin transaction: removeads USD 1 0.99 ")));
        Assert.Equal(0, Pref("RemoveAdsKey"));
    }

    [Fact]
    public void SettingsReadBackAtLaunchAndAfterReload()
    {
        PlayerPrefs.SetInt("SoundSettingKey", 0);
        LoadGame();
        Assert.Equal(0f, AudioListener.volume);
        Click("SettingsButton");
        Driver.Seconds(0.5f);
        // The sound button's animator reflects the saved off state on launch.
        Assert.False(Find<Animator>("SoundButton").GetBool("IsActive"));
        Click("HapticButton");
        Reload();
        Assert.Equal(0f, AudioListener.volume);
        Click("SettingsButton");
        Driver.Seconds(0.5f);
        // The haptic toggle made before the reload is still off afterwards.
        Assert.False(Find<Animator>("HapticButton").GetBool("IsActive"));
        Click("SoundButton");
        Assert.Equal(1f, AudioListener.volume);
        Assert.Equal(1, Pref("SoundSettingKey"));
    }
}
