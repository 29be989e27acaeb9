// Cameras, the camera-target timeline track, backgrounds and skins.
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using Xunit;
using System.Collections.Generic;

public class CameraTests : GameTest
{
    // Boots the game and starts a level as the picker does; returns once scene 1 is loaded, before LevelCtr.Start.
    static ProCamera2D StartLevel(int id)
    {
        // The boot scene loads first and gets 0.2 s of game time, so that its startup has run
        // before a level is picked.
        Host.LoadNow(0);
        Host.Seconds(0.2f);
        LevelCtr.StartLevel(id);
        Host.Frames(1);
        return Object.FindObjectOfType<ProCamera2D>();
    }

    /// <summary>
    /// Finds the first BallCtr under the level's items root. It gives null until the level's items
    /// have been laid out.
    /// </summary>
    static BallCtr Ball() => LevelCtr.instance.itemsRoot.GetComponentInChildren<BallCtr>();

    [Fact]
    public void AfterTheIntroTheMainCameraIsBackWithNoTargetsThenFollowsTheBall()
    {
        var cam = StartLevel(1);
        // A target added before the level's first frame runs must be gone after that frame. The
        // level is expected to start the camera with an empty target list.
        cam.AddCameraTarget(new GameObject("Stale").transform);
        Host.Frames(1);
        var ball = Ball();
        Assert.True(cam.gameObject.activeInHierarchy);
        Assert.Empty(cam.CameraTargets);

        // Three seconds later the ball is the one and only target.
        Host.Seconds(3f);
        Assert.Same(ball.transform, Assert.Single(cam.CameraTargets).TargetTransform);
        ball.transform.position = new Vector3(2.5f, 1f, 0);
        Host.Frames(1);
        // Within a single frame the camera takes the ball's x and y and keeps its own z of -10.
        Assert.Equal(new Vector3(2.5f, 1f, -10f), cam.transform.position);
        // The message lists every exception the host caught, so a failure shows what was thrown.
        Assert.True(Host.exceptions.Count == 0, string.Join("\n", Host.exceptions));
    }

    // With intro cameras the main camera is off until the sweep ends (on time, or skipped by a touch); a retry
    // raises the finish at once, which clears the ball until the HUD's seal hands control back.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheSweepHandsTheViewBackToTheMainCameraAndARetryRestartsTheFollow(bool skip)
    {
        var cam = StartLevel(10001);
        // Level 10001 has intro cameras, so half a second in, the main camera's object is still
        // inactive.
        Host.Seconds(0.5f);
        var ball = Ball();
        Assert.False(cam.gameObject.activeSelf);
        // A single touch that begins for one frame skips the sweep. The touches are then cleared
        // so the same touch is not seen again on later frames.
        if (skip) { Host.SetTouches(new Touch(0, new Vector2(500, 500), TouchPhase.Began)); Host.Frames(1); Host.SetTouches(); }
        else Host.Seconds(3f);
        Assert.True(cam.gameObject.activeSelf);
        // The main camera is back, but the ball is not followed yet.
        Assert.Empty(cam.CameraTargets);
        Host.Seconds(3f);
        Assert.Same(ball.transform, Assert.Single(cam.CameraTargets).TargetTransform);

        // The retry is checked at once, before any frame runs: the camera must stay active and its
        // targets must be cleared.
        UIResponse.Retry();
        Assert.True(cam.gameObject.activeSelf);
        Assert.Empty(cam.CameraTargets);
        Host.Seconds(3f);
        Assert.Same(ball.transform, Assert.Single(cam.CameraTargets).TargetTransform);
        Assert.True(Host.exceptions.Count == 0, string.Join("\n", Host.exceptions));
    }

    [Fact]
    public void ALeftLevelsCameraNoLongerListens()
    {
        var cam = StartLevel(1);
        var main = cam.GetComponent<MainCamera>();
        // Leaving the level by loading the boot scene destroys the level's camera.
        SceneManager.LoadScene(0);
        Host.Frames(1);
        // Uses Unity's overloaded ==, which is true for a destroyed component.
        Assert.True(main == null);
        var listeners = Game.Singleton<GameResponse>.Instance.onLevelCameraMoveFinish?.GetInvocationList() ?? new System.Delegate[0];
        // Compares references, because a destroyed component still exists as a C# object that a
        // delegate could keep alive.
        Assert.DoesNotContain(listeners, d => d.Target == (object)main);
    }

    /// <summary>
    /// Puts a clip on the track at the given start time and sets its template's action. The target
    /// is named only by an exposed name, which is resolved at play time through the table handed to
    /// TimelineHost.Play.
    /// </summary>
    static TimelineClip Clip(PC2DAddOrRemoveCameraTargetTrack track, double start, PC2DAddOrRemoveCameraTarget action, string exposedName)
    {
        var clip = track.CreateClip<PC2DAddOrRemoveCameraTargetClip>();
        clip.start = start;
        var asset = (PC2DAddOrRemoveCameraTargetClip)clip.asset;
        asset.template.action = action;
        asset.cameraTarget.exposedName = exposedName;
        return clip;
    }

    [Fact]
    public void TimelineTrackAddsAndRemovesTargetsAsPlaybackPassesEachClip()
    {
        // This camera is made by hand, with no level loaded, so only the track moves its targets.
        var cam = new GameObject("Main Camera", typeof(Camera), typeof(ProCamera2D)).GetComponent<ProCamera2D>();
        var target = new GameObject("Target").transform;
        target.position = new Vector3(4, 2, 0);
        var track = new PC2DAddOrRemoveCameraTargetTrack();
        var add = Clip(track, 0.5, PC2DAddOrRemoveCameraTarget.Add, "t");
        var remove = Clip(track, 1.5, PC2DAddOrRemoveCameraTarget.Remove, "t");
        var table = new ExposedReferenceTable();
        table.values["t"] = target;
        var director = new GameObject("Director");
        TimelineHost.Play(track, director, null, table);

        Assert.Equal("Add Camera Target", add.displayName);
        Assert.Equal("Remove Camera Target", remove.displayName);
        // At 0.4 s no clip start has been passed.
        Host.Seconds(0.4f);
        Assert.Empty(cam.CameraTargets);
        // At 0.6 s playback has passed the Add clip at 0.5 s.
        Host.Seconds(0.2f);
        Assert.Same(target, Assert.Single(cam.CameraTargets).TargetTransform);
        // The camera is expected to centre on the new target in the same frame, keeping its own z.
        Assert.Equal(new Vector3(4, 2, cam.transform.position.z), cam.transform.position);
        // At 1.6 s the Remove clip at 1.5 s has been passed.
        Host.Seconds(1f);
        Assert.Empty(cam.CameraTargets);
        Assert.Empty(Host.exceptions);
    }

    // The mixer fires a clip when the previous frame's time was at or before its start and this frame's is past it:
    // a clip at 0 waits for the first frame after Play, one long frame fires every clip it passes, and none fires twice.
    [Fact]
    public void ClipsFireOnceWhenPlaybackPassesTheirStartAndTheTemplateStaysUntouched()
    {
        var cam = new GameObject("Main Camera", typeof(Camera), typeof(ProCamera2D)).GetComponent<ProCamera2D>();
        var a = new GameObject("A").transform;
        var b = new GameObject("B").transform;
        var track = new PC2DAddOrRemoveCameraTargetTrack();
        var atZero = Clip(track, 0, PC2DAddOrRemoveCameraTarget.Add, "a");
        Clip(track, 1, PC2DAddOrRemoveCameraTarget.Add, "b");
        Clip(track, 1.2, PC2DAddOrRemoveCameraTarget.Remove, "a");
        var table = new ExposedReferenceTable();
        table.values["a"] = a;
        table.values["b"] = b;
        TimelineHost.Play(track, new GameObject("Director"), null, table);
        // Play alone fires nothing, not even the clip at 0.
        Assert.Empty(cam.CameraTargets);
        Host.Frames(1);
        Assert.Same(a, Assert.Single(cam.CameraTargets).TargetTransform);
        // One frame of 1.3 s passes both 1 and 1.2, so B is added and A removed in the same frame.
        Host.Step(1.3f);
        Assert.Same(b, Assert.Single(cam.CameraTargets).TargetTransform);
        // Thirty more frames pass no new clip starts, and nothing fires again.
        Host.Frames(30);
        Assert.Same(b, Assert.Single(cam.CameraTargets).TargetTransform);

        // The shared template must not receive the target or the clip reference resolved for
        // playback.
        var template = ((PC2DAddOrRemoveCameraTargetClip)atZero.asset).template;
        Assert.Null(template.cameraTarget);
        Assert.Null(template.ClipReference);
    }

    [Fact]
    public void SkinIndexIsHandedToItemsThatTakeTheirSpritesFromTheAtlas()
    {
        var atlas = AtlasMgr.Instance;
        var item = new GameObject("Item", typeof(SpriteRenderer));
        var child = new GameObject("Body", typeof(SpriteRenderer));
        child.transform.SetParent(item.transform, false);
        var skins = item.AddComponent<ItemsSkinsCtr>();
        // Sprite names pair with renderers by index: the first renderer gets Cube and the second
        // gets Ground.
        skins.spritesName = new[] { "Cube", "Ground" };
        skins.srs = new List<SpriteRenderer> { item.GetComponent<SpriteRenderer>(), child.GetComponent<SpriteRenderer>() };
        // One frame runs the component's Start, and the atlas loads on its first frame.
        Host.Frames(1);

        SkinMgr.Instance.SetSkinIndex(0);
        Assert.Equal(0, SkinMgr.Instance.curSkinIndex);
        // The names end in "(Clone)" because the atlas hands out copies of its sprites.
        Assert.Equal("Cube(Clone)", skins.srs[0].sprite.name);
        Assert.Equal("Ground(Clone)", skins.srs[1].sprite.name);
        Assert.Equal("GameSkin0", atlas.gameSkin0.name);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void AtlasLoadsAtItsFirstFrameAndOnlySkinZeroHasSprites()
    {
        var atlas = AtlasMgr.Instance;
        Assert.Same(atlas, AtlasMgr.Instance);
        // Before its first frame the atlas has not loaded, so the skin 0 atlas is still null.
        Assert.Null(atlas.gameSkin0);
        Host.Frames(1);
        Assert.Equal("Ball(Clone)", atlas.GetCurSkinGame("Ball").name);
        // A name that the atlas does not hold gives null rather than an exception.
        Assert.Null(atlas.GetCurSkinGame("NoSuchSprite"));
        // Skin 1 has no sprites, so even Ball gives null.
        atlas.curSkinIndex = 1;
        Assert.Null(atlas.GetCurSkinGame("Ball"));
    }

    // ItemsSkinsCtr listens from its Start until it is destroyed; one without renderers ignores the change.
    [Fact]
    public void ItemsListenFromStartUntilDestroyed()
    {
        // Creating the atlas manager now lets it load on the first frame below.
        _ = AtlasMgr.Instance;
        var skins = new GameObject("Item", typeof(SpriteRenderer)).AddComponent<ItemsSkinsCtr>();
        skins.spritesName = new[] { "Cube" };
        skins.srs = new List<SpriteRenderer> { skins.GetComponent<SpriteRenderer>() };
        // An item with no renderers and no sprite names must take a skin change without throwing.
        var bare = new GameObject("Bare").AddComponent<ItemsSkinsCtr>();
        // Before Start has run the item is not listening yet, so its sprite stays unset.
        SkinMgr.Instance.SetSkinIndex(0);
        Assert.Null(skins.srs[0].sprite);
        Host.Frames(1);
        SkinMgr.Instance.SetSkinIndex(0);
        Assert.Equal("Cube(Clone)", skins.srs[0].sprite.name);

        // After both objects are destroyed and a frame has passed, neither may remain in the skin
        // event's invocation list.
        Object.Destroy(skins.gameObject);
        Object.Destroy(bare.gameObject);
        Host.Frames(1);
        var listeners = Game.Singleton<GameResponse>.Instance.onChangeSkin?.GetInvocationList() ?? new System.Delegate[0];
        Assert.DoesNotContain(listeners, d => d.Target == (object)skins || d.Target == (object)bare);
        // A later skin change, with no destroyed listeners left, still goes through and is
        // recorded.
        SkinMgr.Instance.SetSkinIndex(2);
        Assert.Equal(2, SkinMgr.Instance.curSkinIndex);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void CloudDriftsLeftAtItsSpeedAndWrapsToTheRightEdge()
    {
        var cloud = new GameObject("Cloud").AddComponent<BackGround_CloudMove>();
        cloud.transform.localPosition = new Vector3(0, 1, 3);
        // One second moves the cloud 0.5 to the left, with y unchanged.
        Host.Seconds(1f);
        Assert.Equal(-0.5f, cloud.transform.localPosition.x, 3);
        Assert.Equal(1f, cloud.transform.localPosition.y);

        // A cloud near the left side must reappear at x = 11 after one frame. It gets a new
        // whole-number height between -5 and 4 and keeps its z.
        cloud.transform.localPosition = new Vector3(-10.995f, 1.5f, 3);
        Host.Frames(1);
        var p = cloud.transform.localPosition;
        Assert.Equal(11f, p.x);
        Assert.InRange(p.y, -5f, 4f);
        Assert.Equal(p.y, Mathf.Round(p.y));
        Assert.Equal(3f, p.z);
    }

    /// <summary>
    /// Reports which backgrounds are active, in the order easy, normal, hard, game.
    /// </summary>
    static bool[] Shown(SaveBGCamera bg) => System.Array.ConvertAll(new[] { bg.easyBG, bg.normalBG, bg.hardBG, bg.gameBG }, b => b.activeSelf);

    [Fact]
    public void BackgroundsFollowTheDifficultyAndTheGameAndTheCameraFitsTheScreen()
    {
        Host.LoadNow(0);
        Host.Frames(1);
        var bg = Game.UnitySingleton<SaveBGCamera>.Instance;
        var levels = AppSystem.GetSystem<LevelSystem>();
        var mode = levels.GetCurrentMode();
        // Right after boot only the current difficulty's background shows, and the game background
        // is hidden.
        Assert.Equal(new[] { mode == GameDifficulty.Easy, mode == GameDifficulty.Normal, mode == GameDifficulty.Hard, false }, Shown(bg));

        // The game background replaces all three difficulty backgrounds.
        bg.SetGameBG();
        Assert.Equal(new[] { false, false, false, true }, Shown(bg));
        levels.SetDifficulty(GameDifficulty.Normal);
        bg.ChangeModeBG();
        Assert.Equal(new[] { false, true, false, false }, Shown(bg));

        // Adding the size adjuster to the background's object must give, after one frame, the same
        // result as the 1920x1080 case of the theory below.
        var cam = bg.gameObject.AddComponent<Camera>();
        bg.gameObject.AddComponent<Game.UI.CameraSizeAdjust>();
        Host.Frames(1);
        Assert.Equal(5.4f, cam.orthographicSize);
        Assert.Equal(0f, Game.UI.UIManager.Instance.Root.GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight);
        Assert.True(Host.exceptions.Count == 0, string.Join("\n", Host.exceptions));
    }

    // Easy has its own case; Hard is the switch's default.
    [Theory]
    [InlineData(GameDifficulty.Easy, 0)]
    [InlineData(GameDifficulty.Hard, 2)]
    public void EachDifficultyShowsOnlyItsOwnBackground(GameDifficulty mode, int shown)
    {
        Host.LoadNow(0);
        var bg = Game.UnitySingleton<SaveBGCamera>.Instance;
        bg.SetGameBG();
        // The difficulty is set only after the game background is on, so ChangeModeBG must also
        // hide the game background.
        AppSystem.GetSystem<LevelSystem>().SetDifficulty(mode);
        bg.ChangeModeBG();
        Assert.Equal(new[] { shown == 0, shown == 1, shown == 2, false }, Shown(bg));
    }

    // Design 1920x1080 (aspect 0.5625): a screen as tall or taller fills the width (1080/100 = 10.8 units,
    // halved); a wider one fills the height (1920/100 = 19.2 units, halved, times the screen's aspect).
    [Theory]
    [InlineData(1920, 1080, 5.4f, 0f)]
    [InlineData(2400, 1080, 4.32f, 1f)]
    public void CameraSizeAdjustMatchesWidthOrHeightByAspect(int width, int height, float size, float match)
    {
        // The screen size is set before the boot scene loads, so the UI root and the new camera
        // both see it.
        Host.Configure(width: width, height: height);
        Host.LoadNow(0);
        var cam = new GameObject("BGCamera", typeof(Camera), typeof(Game.UI.CameraSizeAdjust)).GetComponent<Camera>();
        Host.Frames(1);
        // The orthographic size is compared to four decimals, because 9.6 times 0.45 is not exact
        // in float.
        Assert.Equal(size, cam.orthographicSize, 4);
        Assert.Equal(match, Game.UI.UIManager.Instance.Root.GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight);
    }
}
