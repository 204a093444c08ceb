using System;
using System.Linq;
using GarnoNo;
using GarnoNo.iTweenSamples;
using GarnoNo.Popup;
using GarnoNo.RubyFlow;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneKit;

public class LibraryTests : GameTest
{
    /// <summary>
    /// Stores the moment the given number of seconds ago as a UTC file time in decimal text under
    /// "Timestamp", the same key and format read back after Driver.Quit below. A negative argument
    /// puts the stamp in the future, and Ago(5000) puts it 5000 seconds back.
    /// </summary>
    static void Ago(double seconds) =>
        PlayerPrefs.SetString("Timestamp", DateTime.UtcNow.AddSeconds(-seconds).ToFileTimeUtc().ToString());

    [Fact]
    public void OfflineEarningsPopupCountsUpAndCollectThrowsRubies()
    {
        LoadGame();
        // The template hangs under an inactive parent so it never shows or runs itself; only its
        // clone appears, found later as "OfflinePopup(Clone)" under Popups.
        var hold = Obj("Templates");
        hold.SetActive(false);
        var t = UI("OfflinePopup", hold.transform);
        var content = UI("Content", t.transform);
        var button = UI("Collect", content.transform).AddComponent<Button>();
        var template = t.Add<PopupOfflineEarnings>(new
        {
            content, amountText = UI("Amount", content.transform).AddComponent<TextMeshProUGUI>(), collectButton = button, WillSpawnRubies = true,
        });
        // The later click lands on the clone's button, so collecting depends on the copied
        // listener reaching the clone's own PopupOfflineEarnings.
        Driver.Wire(button.onClick, template, "OnCollectButtonTap");
        // With 5000 seconds away, a 3600-second cap and 2 rubies per second, the expected total is
        // min(5000, 3600) × 2 = 7200. The 60-second minimum is far below the absence, so the popup
        // must open.
        Ago(5000);
        ulong collected = 0;
        Obj("Offline").Add<OfflineEarningsHandler>(new { offlineEarningsPopUpTemplate = template, AnimTime = 1f })
            .SetMaximumSecondsAllowed(3600).SetRubiesPerSecond(2).SetMinimumSecondsToShowPanel(60)
            .AddOnCollectButtonPress(v => collected = v).ShowOfflineEarnings();
        // Halfway through the one-second AnimTime the text must still be counting up (1 to 7199),
        // and the collect button must refuse the click.
        Driver.Seconds(0.5f);
        var popup = Find<PopupOfflineEarnings>("Popups/OfflinePopup(Clone)");
        var amount = popup.GetComponentsInChildren<TextMeshProUGUI>()[0];
        var collect = popup.GetComponentsInChildren<Button>()[0];
        Assert.InRange(int.Parse(amount.text), 1, 7199);
        Assert.False(Driver.Click(collect));
        // At 1.1 seconds the count-up is over, so the final 7200 shows and the click goes through
        // to the collect callback.
        Driver.Seconds(0.6f);
        Assert.Equal("7200", amount.text);
        Assert.True(Driver.Click(collect));
        Assert.Equal(7200UL, collected);
        Driver.Frame();
        // Collecting with WillSpawnRubies must throw between 40 and 49 active UIRubyPiece objects,
        // all parented directly under Popups.
        var pieces = Driver.Objects().Where(o => o.activeInHierarchy && o.GetComponent<UIRubyPiece>() != null).ToList();
        Assert.InRange(pieces.Count, 40, 49);
        Assert.All(pieces, p => Assert.Equal("Popups", p.transform.parent.name));
        Driver.Seconds(1.1f);
        // Compared with == so that a destroyed object counts as null, as Unity's Object equality
        // does; Assert.Null would only see the live C# reference.
        Assert.True(popup == null);
    }

    [Fact]
    public void OfflineEarningsRules()
    {
        // Both start at 1 so that a callback reporting 0 can be told apart from one that never
        // fired.
        ulong shortTerm = 1, finished = 1;
        // Each call makes a new handler on a new object, at 1 ruby per second with a 3600-second
        // cap, and writes its results into the two locals.
        OfflineEarningsHandler H(double ago, ulong min)
        {
            Ago(ago);
            return Obj("H").Add<OfflineEarningsHandler>().SetRubiesPerSecond(1).SetMaximumSecondsAllowed(3600)
                .SetMinimumSecondsToShowPanel(min).AddOnShortTermEarnings(v => shortTerm = v).AddOnCalculationFinish(v => finished = v);
        }
        // Capped, and the override keeps a long absence on the short-term path.
        H(5000, 60).AddShortTermOverride(() => true).ShowOfflineEarnings();
        Assert.Equal(3600UL, shortTerm);
        // 100 seconds is under the 200-second minimum, so the result arrives on the short-term
        // path uncapped: 100.
        H(100, 200).ShowOfflineEarnings();
        Assert.Equal(100UL, shortTerm);
        // The modify step runs on the computed amount, so 100 × 3 gives 300.
        H(100, 200).AddCalculationModify(v => v * 3).ShowOfflineEarnings();
        Assert.Equal(300UL, shortTerm);
        // A stamp 1000 seconds in the future must yield 0 on both callbacks rather than a negative
        // or wrapped value.
        H(-1000, 60).ShowOfflineEarnings();
        Assert.Equal(0UL, shortTerm);
        Assert.Equal(0UL, finished);
        // With every key deleted, only Quit can have written the timestamp; it must parse and lie
        // within 5 seconds of now.
        PlayerPrefs.DeleteAll();
        Driver.Quit();
        var saved = DateTime.FromFileTimeUtc(long.Parse(PlayerPrefs.GetString("Timestamp")));
        Assert.InRange((DateTime.UtcNow - saved).TotalSeconds, 0, 5);
    }

    [Fact]
    public void JoystickShowsOnPressReadsDragFollowsAndEasesBack()
    {
        var j = UI("Joystick", null);
        var back = j.AddComponent<Image>();
        var js = j.Add<OnScreenJoystick>(new { JoystickHead = UI("Head", j.transform).AddComponent<Image>() });
        // Before any press the background image stays hidden.
        Driver.Frame();
        Assert.False(back.enabled);
        Driver.Pointer(new Vector3(300, 400));
        // The press shows both images and moves the joystick to the press point, (300, 400).
        Driver.Press();
        Driver.Frame();
        Assert.True(back.enabled && js.JoystickHead.enabled);
        Assert.Equal(new Vector3(300, 400), j.transform.position);
        // Pointer 25 units straight up reads as Vertical 0.5 with no horizontal part.
        Driver.Pointer(new Vector3(300, 425));
        Driver.Frame();
        Assert.Equal(0.5f, js.Vertical, 3);
        Assert.Equal(0f, js.Horizontal, 3);
        // Pointer 100 units right saturates Horizontal at 1, and after one frame the base has
        // followed to x = 325.
        Driver.Pointer(new Vector3(400, 400));
        Driver.Frame();
        Assert.Equal(1f, js.Horizontal, 3);
        Assert.Equal(325f, j.transform.position.x, 3);
        // Release hides both images; Horizontal then decays, still between 0.5 and 0.99 after one
        // frame and exactly 0 after 5 seconds.
        Driver.Release();
        Driver.Frame();
        Assert.False(back.enabled || js.JoystickHead.enabled);
        Assert.InRange(js.Horizontal, 0.5f, 0.99f);
        Driver.Seconds(5);
        Assert.Equal(0f, js.Horizontal);
    }

    [Fact]
    public void PopupsOpenWithTweenOverBackgroundThatGoesWithTheLast()
    {
        var hold = Obj("T");
        hold.SetActive(false);
        // The pool's prefab sits under an inactive holder, so only pooled copies become active.
        var pool = Obj("Pool").Add<ObjectPooler>(new { prefabs = new[] { UI("Piece", hold.transform).Add<UIRubyPiece>() } });
        var cam = Obj("Cam").AddComponent<Camera>();
        var root = UI("Popups", null);
        var blur = UI("Blur", root.transform);
        blur.SetActive(false);
        var raw = blur.AddComponent<RawImage>();
        blur.Add<BlurOnce>(new { cameraList = new[] { cam }, image = raw, material = new Material() });
        var dark = UI("Dark", root.transform).AddComponent<Image>();
        dark.gameObject.SetActive(false);
        var pm = root.Add<PopupManager>(new { parent = root.transform, blurImage = raw, darkBackground = dark, bgType = PopupBackgroundType.WithBlur });
        var a = UI("A", null).Add<PopupBase>();
        var b = UI("B", null).Add<PopupBase>();
        var piece = pool.GetPooledObject<UIRubyPiece>();
        // A pooled piece is placed inside popup B to check that closing B hands the piece back to
        // the pool instead of destroying it.
        piece.transform.SetParent(b.transform);
        // Both popups must be reparented under the root at once. A starts at scale 0.001 for its
        // opening tween, and the blur object turns on while its image stays hidden until the
        // capture is made.
        pm.Show(a);
        pm.Show(b);
        Assert.Same(root.transform, a.transform.parent);
        Assert.Equal(0.001f, a.transform.localScale.x, 4);
        Assert.True(blur.activeSelf);
        Assert.False(raw.enabled);
        // After 0.5 seconds B is at full scale, the blur image shows a captured texture and the
        // listed camera is switched off.
        Driver.Seconds(0.5f);
        Assert.Equal(1f, b.transform.localScale.x, 3);
        Assert.True(raw.enabled && raw.texture != null);
        Assert.False(cam.enabled);
        // Closing A destroys it but keeps the blur, because B is still open. Closing B, the last
        // popup, hides the blur, re-enables the camera and returns the piece to the pool inactive.
        a.Close();
        Driver.Frame();
        Assert.True(a == null && blur.activeSelf);
        b.Close();
        Driver.Frame();
        Assert.False(blur.activeSelf);
        Assert.True(cam.enabled);
        Assert.Same(pool.transform, piece.transform.parent);
        Assert.False(piece.gameObject.activeSelf);
        // A second blur replaces the first capture and destroys it.
        var first = raw.texture;
        var d = UI("D", null).Add<PopupBase>();
        pm.Show(d);
        Driver.Seconds(0.5f);
        Assert.True(first == null && raw.texture != null);
        d.Close();
        Driver.Frame();
        pm.bgType = PopupBackgroundType.WithDarkBG;
        var c = UI("C", null).Add<PopupBase>();
        // With a 0.2-second delay the popup is not yet parented after one frame; after 0.5 seconds
        // the dark background is on at alpha 0.8.
        pm.Show(c, 0.2f);
        Driver.Frame();
        Assert.Null(c.transform.parent);
        Driver.Seconds(0.5f);
        Assert.True(dark.gameObject.activeSelf);
        Assert.Equal(0.8f, dark.color.a, 3);
        // A delayed close must have destroyed the popup and hidden the dark background within 0.3
        // seconds.
        c.Close(0.2f);
        Driver.Seconds(0.3f);
        Assert.True(c == null);
        Assert.False(dark.gameObject.activeSelf);
    }

    [Fact]
    public void RubyFliesBothWaysReportsValueAndReturnsToPool()
    {
        LoadGame();
        var pool = MonoSingleton<ObjectPooler>.Instance;
        ulong got = 0;
        var at = Vector2.zero;
        var r = pool.GetPooledObject<Ruby>();
        r.MoveTarget = new Vector2(300, 0);
        r.RubyValue = 5;
        // Bends the path upward: after 0.1 seconds the ruby is visible and more than 10 units
        // above its start.
        r.DistortedMovementSettings.DistortionDirection = Vector2.up;
        r.OnRubyReach = v => { got = v; at = r.transform.localPosition.xy(); };
        r.DistortedMovement();
        Driver.Seconds(0.1f);
        Assert.True(r.image.enabled && r.transform.localPosition.y > 10);
        // After 3 seconds the flight is over. The callback got value 5 within 3 units of the
        // target, and the ruby is back in the pool inactive at scale 1. The next request returns
        // this same instance.
        Driver.Seconds(3);
        Assert.Equal(5UL, got);
        Assert.True((at - r.MoveTarget).magnitude <= 3);
        Assert.False(r.gameObject.activeSelf);
        Assert.Same(pool.transform, r.transform.parent);
        Assert.Equal(1f, r.transform.localScale.x);
        Assert.Same(r, pool.GetPooledObject<Ruby>());
        r.MoveTarget = new Vector2(0, -200);
        r.RubyValue = 7;
        r.OnRubyReach = v => { got = v; at = r.transform.localPosition.xy(); };
        // The two-step flight starts from scale 0 and must end exactly on the target with value 7.
        r.TwoStepMovement();
        Assert.Equal(0f, r.transform.localScale.x);
        Driver.Seconds(2);
        Assert.Equal(7UL, got);
        Assert.Equal(r.MoveTarget, at);
        Assert.False(r.gameObject.activeSelf);
    }

    [Fact]
    public void ReusedRubyBendsOnItsDistortedFlightAsANewOneDoes()
    {
        LoadGame();
        var pool = MonoSingleton<ObjectPooler>.Instance;
        Ruby r = null;
        // Flies a pooled ruby from the origin and records the widest vertical swing over at most
        // 300 frames, stopping once the ruby deactivates.
        float Bend(Vector2 target)
        {
            r = pool.GetPooledObject<Ruby>();
            r.transform.localPosition = Vector3.zero;
            r.MoveTarget = target;
            r.DistortedMovementSettings.DistortionDirection = Vector2.up;
            r.DistortedMovement();
            var widest = 0f;
            for (var i = 0; i < 300 && r.gameObject.activeSelf; i++)
            {
                Driver.Frame();
                widest = Mathf.Max(widest, Mathf.Abs(r.transform.localPosition.y));
            }
            Assert.False(r.gameObject.activeSelf);
            return widest;
        }
        var first = Bend(new Vector2(300, 0));
        var used = r;
        Assert.True(first > 50);
        // The reused instance flying the other way must bend just as far, to one decimal place, so
        // nothing left from the first flight may flatten the second.
        Assert.Equal(first, Bend(new Vector2(-300, 0)), 1);
        Assert.Same(used, r);
    }

    [Fact]
    public void iTweenSamplesSwingAndInfoOpensAddress()
    {
        var move = Obj("Move").Add<MoveSample>().transform;
        var rotate = Obj("Rotate").Add<RotateSample>().transform;
        Obj("Info").Add<SampleInfo>();
        // At 1.4 seconds the move sample is near x = 2 and the rotated object's up faces +z; one
        // second later they are back near x = 0 and +y.
        Driver.Seconds(1.4f);
        Assert.InRange(move.position.x, 1.9f, 2f);
        Assert.True(rotate.up.z > 0.99f);
        Driver.Seconds(1f);
        Assert.InRange(move.position.x, 0f, 0.1f);
        Assert.True(rotate.up.y > 0.99f);
        const string url = "http://itween.pixelplacement.com";
        // The info sample must draw its text and the address as GUI items, and clicking the
        // address must log an OpenURL call for it.
        Assert.Contains(Driver.GuiShown(), s => s.StartsWith("iTween can spin"));
        Assert.Contains(url, Driver.GuiShown());
        Driver.ClickGui(url);
        Driver.Frame();
        Assert.True(Logged("OpenURL: " + url));
    }

    [Fact]
    public void SceneStartLineLogoRestartCommentAndZoom()
    {
        // Set before loading so the scene starts with this flag already at 1.
        PlayerPrefs.SetInt("TutorialShown", 1);
        LoadGame();
        var logo = Find<Logo>("Logo");
        var y0 = logo.transform.position.y;
        Driver.Seconds(3);
        // The logo must have drifted exactly 0.2 down after 3 seconds, and HideText must fade its
        // sprite to alpha 0 within 0.3 seconds.
        Assert.Equal(y0 - 0.2f, logo.transform.position.y, 3);
        logo.HideText();
        Driver.Seconds(0.3f);
        Assert.Equal(0f, logo.sprite.color.a);
        var rig = Find<Camera2DFollow>("CameraRig").transform;
        var car = Find<Car>("Car").transform;
        var line = Find<StartLine>("StartLine").gameObject;
        var text = line.GetComponentsInChildren<TextMeshPro>()[0];
        // One second after the tap the rig is above y = 1 but more than 2 units below the car, and
        // the start-line text is partly faded.
        Driver.Tap();
        Driver.Seconds(1f);
        var offset = rig.position.y - car.position.y;
        Assert.True(rig.position.y > 1f && offset < -2f);
        Assert.InRange(text.color.a, 0.01f, 0.99f);
        // By 2.5 seconds the start line is gone, while the rig keeps the same offset to the car,
        // to one decimal.
        Driver.Seconds(1.5f);
        Assert.False(line.activeSelf);
        Assert.Equal(offset, rig.position.y - car.position.y, 1);
        var restart = Find<TapToRestart>("TapToRestart").transform;
        // After 2.5 more seconds the restart prompt shows its text at local x = 8, and the
        // camera's orthographic size has reached 10.
        Driver.Seconds(2.5f);
        Assert.Equal("TAP TO RESTART", Find<TextMeshProUGUI>("TapToRestart/Text").text);
        Assert.Equal(8f, restart.localPosition.x, 3);
        Assert.Equal(10f, Camera.main.orthographicSize, 3);
        // Pressing T must slide the prompt off to the left past x = -90 within 0.2 seconds.
        Driver.Key(KeyCode.T);
        Driver.Seconds(0.2f);
        Assert.True(restart.localPosition.x < -90f);
    }
}
