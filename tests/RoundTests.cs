/*
 * Tests whole rounds by steering the car with a frame-by-frame autopilot. Drive holds the press
 * while the car is on the active turn's road and far from its perfect point, and lets go
 * otherwise. Until, DriveTo and Crash loop Drive with a 20000-frame cap. Two fields persist across
 * frames: done stops a released turn from being held again, and played counts the frames of live
 * play for the playtime checks. The tests check scoring, pins, rope, fever, rubies, road recycling
 * and layering, sounds, the tutorial's time freeze, revives, analytics and saved prefs.
 */
using System.Collections.Generic;
using System.Linq;
using GarnoNo;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static RoadTypes;

public class RoundTests : GameTest
{
    /// <summary>
    /// Set to the road whose turn was just released; Go clears it for a new round.
    /// </summary>
    RoadObject done;
    /// <summary>
    /// Counts frames in which the round is started and not finished; the playtime test divides it
    /// by 60 to get seconds.
    /// </summary>
    int played;
    static GameManager Game => GameManager.Instance;
    static RoadFactory Factory => RoadFactory.Instance;
    static Car Car => Object.FindObjectOfType<Car>();
    static TMP_Text Text(string path) => Find<TMP_Text>(path);
    static bool Shown(string path) => Driver.Objects().Any(o => o.activeInHierarchy && Driver.PathOf(o).EndsWith(path));
    static float ToPerfect(RoadObject road) => (Car.transform.position - road.GetPerfectPoint().position).magnitude;
    static RoadObject[] Roads() => Find<Transform>("Roads").GetComponentsInChildren<RoadObject>();
    /// <summary>
    /// Matches the clip name by prefix and returns null if no sound object has a matching clip.
    /// </summary>
    static SoundObject Sound(string clip) => Object.FindObjectsOfType<SoundObject>().FirstOrDefault(s => s.Clip != null && s.Clip.name.StartsWith(clip));

    // Autopilot frame: hold while on the active turn's road; let go near its perfect point or on leaving it.
    bool Drive(bool steer = true)
    {
        var road = Factory.GetActiveRoad();
        // Holding requires steering, a turn road that the car has actually entered, a turn not
        // already released, and a distance to the perfect point over half of
        // PerfectEndPointDistance. For example, with a distance of 2 the car holds until it is
        // within 1 unit.
        bool hold = steer && road != null && road == Factory.LastEnteredRoad && road != done && ToPerfect(road) > Game.GameSettings.PerfectEndPointDistance / 2;
        // Marking the road done at release keeps later frames on the same road from pressing
        // again.
        if (!hold && Car.HasActiveRopeConnection) done = road;
        if (hold) Driver.Press(); else Driver.Release();
        Driver.Frame();
        if (Game.IsStarted && !Game.IsFinished) played++;
        return !Game.IsFinished;
    }

    /// <summary>
    /// Fails with "timed out" after 20000 steps, so a stuck round cannot hang the test.
    /// </summary>
    void Until(System.Func<bool> end, bool steer = true) { for (int i = 0; !end(); i++) { Assert.True(i < 20000, "timed out"); Drive(steer); } }
    /// <summary>
    /// each runs before the end check on every frame; reaching the score is required, so a crash on
    /// the way fails the test.
    /// </summary>
    void DriveTo(int score, System.Action each = null) { Until(() => { each?.Invoke(); return Game.Score >= score || Game.IsFinished; }); Assert.False(Game.IsFinished, "crashed"); }
    /// <summary>
    /// With steering off the car never grabs a pin and crashes; the extra second lets the end panel
    /// appear.
    /// </summary>
    void Crash() { Until(() => Game.IsFinished, false); Driver.Seconds(1); }
    void Go() { done = null; Driver.Tap(); Driver.Seconds(1); }
    void Begin() { PlayerPrefs.SetInt("TutorialShown", 1); LoadGame(); Go(); }
    /// <summary>
    /// The tap reloads the scene, so Game is a new instance after the frame.
    /// </summary>
    void Restart() { Driver.Tap(); Driver.Frame(); }

    [Fact]
    public void TapOnStartMenuStartsRoundAndLightsFirstPin()
    {
        PlayerPrefs.SetInt("TutorialShown", 1);
        LoadGame();
        Driver.Seconds(1);
        var market = Find<RectTransform>("MarketButton");
        Assert.False(Game.IsStarted);
        Driver.Tap();
        Driver.Seconds(0.3f);
        // Partway through the tap, the start menu is still fading.
        Assert.InRange(Find<CanvasGroup>("StartMenu").alpha, 0.1f, 0.9f);
        Driver.Seconds(1.2f);
        Assert.True(Game.IsStarted);
        Assert.Null(Object.FindObjectOfType<StartMenu>());
        Assert.Equal(-140f, market.anchoredPosition.x, 1);
        Assert.True(Logged("GameAnalytics: Start game"));
        // The first four roads are straights, so the fifth (index 4) is the first turn.
        Assert.Same(Roads()[4], Factory.GetActiveRoad());
        Assert.True(Factory.GetActivePin().transform.Find("ActiveMark").gameObject.activeSelf);
    }

    [Fact]
    public void HoldingSwingsCarRoundPinAndReleaseLightsNextPin()
    {
        Begin();
        var turn = Factory.GetActiveRoad();
        var pin = Factory.GetActivePin();
        Until(() => Factory.LastEnteredRoad == turn);
        for (int i = 0; i < 20; i++) Drive();
        Assert.True(Car.HasActiveRopeConnection);
        // While the rope is attached it is 3–6 units long and the two wheel trails exist; on
        // release the rope drops to 0 and the trails go away.
        Assert.InRange(Find<SpriteRenderer>("Car/Rope").size.y, 3f, 6f);
        Assert.Equal(2, Car.GetComponentsInChildren<WheelTrail>().Length);
        Assert.Equal(2.5f, Find<ParticleSystem>("Car/SmokeParticle").emission.rateOverDistance.constant);
        Until(() => done == turn);
        Driver.Frame();
        Assert.False(Car.HasActiveRopeConnection);
        Assert.Equal(0f, Find<SpriteRenderer>("Car/Rope").size.y);
        Assert.Empty(Car.GetComponentsInChildren<WheelTrail>());
        Assert.True(Car.IsDrifting);
        // After release the car drifts out facing along the turn's end (dot product above 0.95).
        Assert.True(Vector3.Dot(Car.transform.up, turn.GetEndPoint().up) > 0.95f);
        Until(() => Factory.LastEnteredRoad != turn);
        Assert.NotSame(pin, Factory.GetActivePin());
        Assert.False(pin.transform.Find("ActiveMark").gameObject.activeSelf);
        Assert.True(Factory.GetActivePin().transform.Find("ActiveMark").gameObject.activeSelf);
        Assert.Equal(1, Game.Score);
    }

    [Fact]
    public void PassedTurnsSetScoreAndCrashSavesNewBest()
    {
        PlayerPrefs.SetString("HighScore", "2");
        Begin();
        var line = Find<Animator>("HighScoreLine");
        // HighScore is saved as the string "2", so passing turn 3 raises the NewBest flag.
        Assert.False(line.GetBool("NewBest"));
        DriveTo(3);
        Assert.True(line.GetBool("NewBest"));
        var index = Object.FindObjectsOfType<PointIndexText>().Single(p => p.Index == 3);
        Assert.Equal(1f, index.GetComponent<TextMeshPro>().color.a);
        Crash();
        Assert.Equal("3", PlayerPrefs.GetString("HighScore"));
        Assert.Equal("3", Text("EndGamePanel/Score").text);
        Assert.Equal("BEST 3", Text("EndGamePanel/Best").text);
        Assert.True(Shown("EndGamePanel/NewBest"));
    }

    [Fact]
    public void RoadRecyclesAndChangesLevel()
    {
        Begin();
        var camera = Camera.main;
        var speed = Find<ParticleSystem>("SpeedParticle");
        float zoom = 0f, rate = 0f;
        DriveTo(14, () =>
        {
            // Recycling keeps 15–16 roads alive while more than 40 are spawned in total.
            Assert.InRange(Roads().Length, 15, 16);
            // An entry reports once, so the road the car is on never counts as left behind.
            Assert.NotEqual(GameScene.DeactiveRoadLayer, Factory.LastEnteredRoad.gameObject.layer);
            Assert.DoesNotContain(Roads().SkipWhile(r => r != Factory.LastEnteredRoad).Skip(1).SelectMany(r => r.GetComponentsInChildren<Collider2D>()), c => c.CompareTag("RoadWall"));
            zoom = Mathf.Max(zoom, camera.orthographicSize);
            rate = Mathf.Max(rate, speed.emission.rateOverTime.constant);
        });
        Assert.True(Factory.SpawnedRoadCount > 40);
        // The camera peaks at a zoom of 10.5 during the level change and settles at 8.5 with the
        // new background colour.
        Assert.Equal(10.5f, zoom, 1);
        Assert.Equal(30f, rate, 1);
        Assert.Equal(new Color(0.9f, 0.49f, 0.13f), camera.backgroundColor);
        Assert.Equal(8.5f, camera.orthographicSize, 1);
        Assert.Equal(1, Factory.currentRoadLevel);
    }

    [Fact]
    public void RoadsLeftBehindStopActingWithTheCar()
    {
        // On this seed the roads after the back turn before turn 14 cross roads already driven.
        Random.InitState(4);
        Begin();
        var best = 0;
        DriveTo(27, () =>
        {
            // A reused road must never lower the score.
            Assert.True(Game.Score >= best, "the score fell from " + best + " to " + Game.Score);
            best = Game.Score;
        });
        // Every ruby of both level transitions is taken (8 straights of 3, then of 4, 2 each in
        // fever), the second's from the pool on reused roads.
        Assert.Equal(2 * (8 * 3 + 8 * 4), RGUserDataManager.Instance.Currency);
    }

    [Fact]
    public void ThreePerfectsEnterFeverAndMissEndsIt()
    {
        Begin();
        Until(() => Game.PerfectStreak == 3);
        Assert.True(Text("PerfectText").enabled);
        // Forty frames let the fever dial reach 1 and the perfect visuals switch on.
        for (int i = 0; i < 40; i++) Drive();
        Assert.True(Game.IsFeverMode);
        Assert.Equal(1f, Game.FeverDial);
        Assert.Equal("DefaultCarPerfect", Car.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(2f, Find<TrailRenderer>("Car/CarTrail").time);
        var road = Factory.LastEnteredRoad;
        Assert.True(road.transform.Find("Perfect").GetComponent<SpriteRenderer>().enabled);
        Assert.False(road.GetComponent<SpriteRenderer>().enabled);
        Until(() => Factory.LastEnteredRoad == Factory.GetActiveRoad(), false);
        var turn = Factory.GetActiveRoad();
        // Holds until within 3 units, past the autopilot's tighter release point; the release then
        // misses the perfect yet passes the turn, which ends fever without a crash.
        for (int i = 0; i < 600 && ToPerfect(turn) > 3f; i++) { Driver.Press(); Driver.Frame(); }
        Driver.Release();
        Driver.Frame();
        Assert.False(Game.IsFinished);
        Assert.False(Game.IsFeverMode);
        Assert.Equal(0, Game.PerfectStreak);
        Assert.Equal("DefaultCar", Car.GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void RubiesOnTheRoadAddToSavedBalance()
    {
        PlayerPrefs.SetInt("Currency", 5);
        Begin();
        int collected = 0;
        DriveTo(13, () =>
        {
            int gain = RGUserDataManager.Instance.Currency - 5 - collected;
            // In any frame the balance rises by 1, or by 2 in fever; e.g. a gain of 2 outside
            // fever fails here.
            if (gain != 0) Assert.Equal(Game.IsFeverMode ? 2 : 1, gain);
            collected += gain;
        });
        Assert.True(collected >= 20);
        Assert.Equal((5 + collected).ToString(), Text("Currency/Rubies").text);
    }

    [Fact]
    public void CrashEndsRoundAndShowsScoreAndBest()
    {
        Begin();
        DriveTo(2);
        Until(() => Game.IsFinished, false);
        Assert.True(Sound("Explosion").GetComponent<AudioSource>().isPlaying);
        Assert.True(Find<ParticleSystem>("Car/BurningParticle").isPlaying);
        Assert.Equal(Color.black, Car.GetComponent<SpriteRenderer>().color);
        Driver.Seconds(1);
        Assert.True(Logged("Haptic: Failure"));
        Assert.Equal("2", PlayerPrefs.GetString("HighScore"));
        Assert.True(PlayerPrefs.GetInt("GameplayTime") > 0);
        Assert.Equal("2", Text("EndGamePanel/Score").text);
        Assert.Equal("BEST 2", Text("EndGamePanel/Best").text);
        // A score of 2 is below the 10 that allowed a revive elsewhere, so only the restart prompt
        // appears.
        Assert.False(Shown("ContinuePanel"));
        Assert.True(Shown("TapToRestart/Text"));
        Assert.Equal(1, Game.GameCount);
    }

    [Fact]
    public void WatchingAdRevivesCarOnceARound()
    {
        Begin();
        DriveTo(10);
        Crash();
        Driver.Seconds(1.5f);
        // After 1.5 s the continue countdown starts at 3; the revive shows an ad and puts the car
        // on the next straight.
        Assert.Equal("3", Text("ContinuePanel/Countdown").text);
        Click("ContinueButton");
        Assert.True(Logged("rewarded video"));
        Driver.Frame();
        Assert.Equal("3", Text("ResumeCountdown").text);
        Assert.Equal(Straight, Factory.GetNextStraightRoad().GetRoadType());
        Assert.Equal((Vector2)Factory.GetNextStraightRoad().transform.position, (Vector2)Car.transform.position);
        Driver.Seconds(1.5f);
        Assert.Equal("2", Text("ResumeCountdown").text);
        Assert.Equal(10, Game.Score);
        // The round counts as finished during the resume countdown and resumes about 3 s later.
        Assert.True(Game.IsFinished);
        Driver.Seconds(1.6f);
        Assert.False(Game.IsFinished);
        DriveTo(11);
        Crash();
        // A second crash in the same round offers no revive.
        Assert.False(Shown("ContinuePanel"));
        Assert.True(Shown("TapToRestart/Text"));
    }

    [Fact]
    public void TapAfterEndReloadsSceneForNewRound()
    {
        Begin();
        DriveTo(1);
        Crash();
        var old = Game;
        Restart();
        Assert.NotSame(old, Game);
        Assert.True(Shown("StartMenu/TapToStart"));
        // GameCount survives the reload, and the new scene starts again with 15 roads.
        Assert.Equal(1, Game.GameCount);
        Assert.Equal(0, Game.Score);
        Assert.Equal(15, Roads().Length);
        Go();
        DriveTo(2);
    }

    [Fact]
    public void TutorialFreezesTimeUntilHeldAndReleased()
    {
        LoadGame();
        Driver.Tap();
        // Time is frozen by the tutorial, so the car must not move until the player presses.
        for (int i = 0; i < 600 && Time.timeScale > 0f; i++) Driver.Frame();
        Assert.True(Shown("Tutorial/TapAndHold"));
        Driver.Frame();
        var at = Car.transform.position;
        Driver.Seconds(1);
        Assert.Equal(at, Car.transform.position);
        Driver.Press();
        Driver.Seconds(0.2f);
        Assert.False(Shown("Tutorial/TapAndHold"));
        Assert.NotEqual(at, Car.transform.position);
        Driver.Release();
        Driver.Frames(2);
        Assert.True(Shown("Tutorial/Hold"));
        // Each tutorial step freezes time again until its expected input, and the final release
        // restores scale 1.
        Assert.Equal(0f, Time.timeScale);
        Driver.Press();
        for (int i = 0; i < 600 && !Shown("Tutorial/Release"); i++) Driver.Frame();
        Assert.Equal(0f, Time.timeScale);
        Driver.Release();
        Driver.Seconds(0.7f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialShown"));
        Assert.Equal(1, Game.Score);
        Crash();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Shown("Tutorial/TapAndHold"));
    }

    [Fact]
    public void SoundsPlayOnOwnPooledSourcesAndScreechFades()
    {
        Begin();
        var turn = Factory.GetActiveRoad();
        Until(() => Factory.LastEnteredRoad == turn);
        for (int i = 0; i < 15; i++) Drive();
        var fling = Sound("RopeFling");
        var screech = Sound("Screech");
        Assert.NotSame(fling, screech);
        Assert.True(screech.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(1f, screech.volume);
        Until(() => done == turn);
        Driver.Seconds(0.5f);
        // The screech fades from 1 to 0 within half a second; both sounds then go back to the
        // pooler as inactive objects.
        Assert.Equal(0f, screech.volume);
        Assert.False(screech.gameObject.activeSelf);
        Assert.False(fling.gameObject.activeSelf);
        Assert.Same(Object.FindObjectOfType<ObjectPooler>().transform, screech.transform.parent);
    }

    [Fact]
    public void PlayerTargetEventGoesOutOnceWhenSavedPlaytimeReachesTarget()
    {
        PlayerPrefs.SetInt("GameplayTime", 880);
        Begin();
        DriveTo(10);
        Crash();
        int saved = PlayerPrefs.GetInt("GameplayTime");
        // Starting at 880 s, the 20+ s of play needed to reach 10 points crosses 900 s, which
        // sends the event once.
        Assert.True(saved >= 900);
        Assert.Single(Log, l => l == "Tenjin event: player_target");
        Click("ContinueButton");
        Driver.Seconds(3.5f);
        Crash();
        // Neither the revived crash nor a new round sends the event again, and the saved time
        // stays at saved.
        Assert.Single(Log, l => l == "Tenjin event: player_target");
        Assert.Equal(saved, PlayerPrefs.GetInt("GameplayTime"));
        Restart();
        Go();
        Crash();
        Assert.Single(Log, l => l == "Tenjin event: player_target");
        Assert.Equal(saved, PlayerPrefs.GetInt("GameplayTime"));
    }

    [Fact]
    public void FactoryPicksRoadsByItsRules()
    {
        PlayerPrefs.SetInt("TutorialShown", 1);
        LoadGame();
        var seq = new List<(RoadTypes type, int level, int layer, int index)>();
        int n = 0;
        void Take()
        {
            // k counts the roads spawned since the last call, taken from the end of the list
            // oldest first. For example, n = 15 and a count of 17 give k = 2, then 1.
            for (int k = Factory.SpawnedRoadCount - n; k > 0; k--)
            {
                var road = Roads().Reverse().ElementAt(k - 1);
                var text = road.GetComponentsInChildren<PointIndexText>().FirstOrDefault();
                seq.Add((road.GetRoadType(), Factory.currentRoadLevel, road.gameObject.layer, text ? text.Index : 0));
            }
            n = Factory.SpawnedRoadCount;
        }
        Take();
        Go();
        // Seed 1's 47th turn is a right back turn at rotation 270, which the car must swing through.
        DriveTo(48, Take);
        Assert.True(seq.Count > 90);
        Assert.All(seq.Take(4), s => Assert.Equal(Straight, s.type));
        Assert.Contains(seq[4].type, new[] { LeftHalfTurn, RightHalfTurn });
        RoadTypes last = Straight;
        int side = 0, quarters = 0, straights = 0, points = 0, backs = 0;
        // The last road is skipped because the rules look at its successor.
        for (int i = 0; i < seq.Count - 1; i++)
        {
            var (type, level, layer, index) = seq[i];
            // Roads switch to OverRoadLayer after an odd number of back turns, and back to
            // RoadLayer after an even number.
            Assert.Equal(backs % 2 == 1 ? GameScene.OverRoadLayer : GameScene.RoadLayer, layer);
            if (type == Straight)
            {
                // More than three straights in a row free the next turn from the same-side limit.
                if (++straights > 3) side = 0;
                continue;
            }
            Assert.Equal(Straight, seq[i + 1].type);
            // Turns carry consecutive point numbers 1, 2, 3… in spawn order.
            Assert.Equal(++points, index);
            if (type == LeftBackTurn || type == RightBackTurn)
            {
                // Back turns only appear from level 1 on, never straight after a full turn, and
                // they clear the side count.
                Assert.True(level > 0);
                Assert.DoesNotContain(last, new[] { LeftFullTurn, RightFullTurn });
                side = 0;
                backs++;
            }
            else
            {
                int s = type == LeftHalfTurn || type == LeftFullTurn ? -1 : 1, q = type == LeftFullTurn || type == RightFullTurn ? 2 : 1;
                // A half turn counts 1 quarter and a full turn 2. Same-side turns add up, and a
                // side change restarts the count; e.g. a left half then a left full makes 3 and
                // fails.
                quarters = s == side ? quarters + q : q;
                side = s;
                Assert.True(quarters <= 2, "too many turns one way at road " + i);
            }
            last = type;
            straights = 0;
        }
        Assert.True(backs > 0);
    }

    [Fact]
    public void DifficultyAndSpeedFollowScore()
    {
        Begin();
        DriveTo(14);
        var turn = Factory.LastEnteredRoad;
        Until(() => Factory.LastEnteredRoad != turn && Factory.LastEnteredRoad == Factory.GetActiveRoad());
        // Difficulty 8/59 ≈ 0.1356 at this point gives a speed of 5 × (1 + 0.4 × 0.1356) ≈ 5.27.
        Assert.Equal(5f * (1f + 0.4f * 8f / 59f), Car.GetComponent<Rigidbody2D>().velocity.magnitude, 0.1f);
        Assert.Equal(8f / 59f, Game.GlobalDifficulty, 4);
    }

    [Fact]
    public void PerfectStreakHapticsAndFever()
    {
        PlayerPrefs.SetInt("TutorialShown", 1);
        LoadGame();
        for (int i = 0; i < 4; i++)
        {
            Game.PerfectSuccess();
            // Fever starts at the third straight perfect.
            Assert.Equal(i >= 2, Game.IsFeverMode);
        }
        Game.PerfectFail();
        Assert.False(Game.IsFeverMode);
        Assert.Equal(0, Game.PerfectStreak);
        Game.PerfectSuccess();
        // Six streak calls yield five haptic entries, in this order.
        Assert.Equal(new[] { "ImpactLight", "ImpactMedium", "Success", "ImpactHeavy", "ImpactLight" },
            Log.Where(l => l.StartsWith("Haptic: ")).Select(l => l.Substring(8)));
        Driver.Seconds(0.6f);
        // After 0.6 s the fever dial is back at 0 and the default sprite is restored.
        Assert.Equal(0f, Game.FeverDial);
        Assert.Equal("DefaultCar", Car.GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void ContinueNeedsMinimumScoreAndReadyAd()
    {
        Begin();
        Crash();
        Assert.Equal(0, Game.Score);
        Assert.False(Shown("ContinuePanel"));
        Restart();
        Go();
        DriveTo(10);
        // Showing a rewarded video beforehand leaves no ad ready, so even at 10 points no revive
        // is offered.
        MoPub.ShowRewardedVideo(null);
        Crash();
        Assert.Equal(10, Game.Score);
        Assert.False(Shown("ContinuePanel"));
        Assert.True(Shown("TapToRestart/Text"));
    }

    [Fact]
    public void PlaytimeBanksWholeSecondsOfPlayOnly()
    {
        PlayerPrefs.SetInt("TutorialShown", 1);
        LoadGame();
        Driver.Seconds(5);
        Driver.Tap();
        DriveTo(10);
        Until(() => Game.IsFinished, false);
        int first = played;
        // 5 s idle on the menu do not count; each stint banks played / 60 whole seconds, and the
        // remainder is dropped, e.g. 1250 frames bank 20.
        Assert.Equal(first / 60, PlayerPrefs.GetInt("GameplayTime"));
        Driver.Seconds(1);
        Click("ContinueButton");
        Until(() => !Game.IsFinished);
        played = 0;
        Until(() => Game.IsFinished, false);
        Assert.Equal(first / 60 + played / 60, PlayerPrefs.GetInt("GameplayTime"));
    }

    [Fact]
    public void ReviewCheckAfterEnoughGamesResetsCount()
    {
        PlayerPrefs.SetInt("TutorialShown", 1);
        PlayerPrefs.SetInt("GameCountKey", 5);
        LoadGame();
        Assert.Equal(5, Game.GameCount);
        var counts = new List<int>();
        for (int i = 0; i < 4; i++)
        {
            Go();
            Crash();
            Restart();
            counts.Add(Game.GameCount);
        }
        // Starting from 5, the first finished round resets the count to 0; it then goes to 1 and 2
        // before resetting again.
        Assert.Equal(new[] { 0, 1, 2, 0 }, counts);
    }
}
