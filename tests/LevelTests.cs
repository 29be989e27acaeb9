// Levels and play: a level from its start to its result, run from scene "Game" and the menu as the
// player does (the host delivers the physics engine's trigger messages), then the rules they rest on.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game.UI;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the game one host frame at a time. The helpers find windows, HUD parts and level items by
/// their scene paths. Play walks the menu from scene 0 into a level, and LoadLevel loads scene 1
/// directly with no windows. Drag and IntoRing stand in for touch input and for the physics
/// engine's ring trigger. Every test starts from GameTest's fresh host and statics, so saved
/// progress lasts only within a test, unless the test itself resets the host to act as a new run.
/// Asserting that Host.exceptions is empty checks that no stepped frame threw.
/// </summary>
public class LevelTests : GameTest
{
    static T Window<T>() where T : BaseWindow => UIManager.Instance.GetWindow<T>();
    static GameObject Hud(string path) => Window<PanelGamePlay>().transform.Find(path).gameObject;
    static GameObject Result(string path) => Window<PanelGameCompleted>().transform.Find(path).gameObject;
    static string HudText(string path) => Hud(path).GetComponent<Text>().text;
    static LevelCtr Level => LevelCtr.instance;
    /// <summary>
    /// GameObject.Find only sees active objects, so each read relies on the level's Items root
    /// staying active.
    /// </summary>
    static Transform Items => GameObject.Find("Items").transform;
    /// <summary>
    /// Passing true includes inactive children, so a swallowed cube, which is deactivated, keeps
    /// its place and Cubes[0] stays the first cube in file order.
    /// </summary>
    static Cube[] Cubes => Items.GetComponentsInChildren<Cube>(true);
    static BallCtr Ball => Items.GetComponentInChildren<BallCtr>();
    /// <summary>
    /// Dragging from aimFrom to aimTo moves (-200, -150) px, down and to the left; the launch test
    /// expects the ball to fly the opposite way, up and to the right.
    /// </summary>
    static readonly Vector2 aimFrom = new Vector2(600, 500), aimTo = new Vector2(400, 350);

    // Boots scene "Game" and picks the level in the picker (Start, the level's icon, its difficulty);
    // returns once the level scene's Start has run.
    static void Play(int index, GameDifficulty mode)
    {
        // Build index 0 is the scene named "Game"; the home test asserts that name after going
        // back.
        Host.LoadNow(0);
        Host.Seconds(1f);
        Host.Tap(GameObject.Find("StartButton"));
        Host.Seconds(1f);
        // Icons are matched by GetIndex, because the order FindObjectsOfType returns them in is
        // not used.
        Host.Tap(Object.FindObjectsOfType<StageIcon>().First(i => i.GetIndex() == index).gameObject);
        Host.Seconds(1f);
        Host.Tap(Object.FindObjectsOfType<StageItem>().First(i => i.GetDifficulty() == mode).gameObject);
        // The 120-frame cap keeps a level that never loads from looping forever; the test then
        // fails on its own asserts.
        for (int i = 0; i < 120 && Level == null; i++) Host.Step();
        Host.Step();
    }

    // The level scene alone, as LevelCtr.StartLevel loads it (no windows).
    static void LoadLevel(int id)
    {
        // Must be set before scene 1 loads, because the level scene reads it on load, as the
        // PropsTests loader also does.
        LevelCtr.preLoadLevelID = id;
        Host.LoadNow(1);
        Host.Step();
    }

    static void Drag(Vector2 from, Vector2 to)
    {
        // A full drag takes four frames: Began, Moved, Ended and then a frame with no touch; time
        // scale returns to 1 only in that last frame.
        Host.SetTouches(new Touch(0, from, TouchPhase.Began)); Host.Step();
        Host.SetTouches(new Touch(0, to, TouchPhase.Moved)); Host.Step();
        Host.SetTouches(new Touch(0, to, TouchPhase.Ended)); Host.Step();
        Host.SetTouches(); Host.Step();
    }

    // The physics engine's trigger message on the ring, the cube being just above (or below) its centre.
    static void IntoRing(Cube cube, float above = 0.5f)
    {
        var ring = Object.FindObjectOfType<CircleRing>();
        // A positive offset puts the cube on the ring's up side. The scoring test shows that -0.5,
        // below the centre, is not counted.
        cube.transform.position = ring.transform.position + ring.transform.up * above;
        Host.SendMessage(ring.gameObject, "OnTriggerEnter2D", cube.GetComponent<Collider2D>());
    }

    /// <summary>
    /// Pushes every cube, including any already swallowed, because Cubes includes inactive
    /// children.
    /// </summary>
    static void PushAll() { foreach (var c in Cubes) IntoRing(c); }

    [Fact]
    public void LoadingALevelSpawnsItsItemsInFileOrderAndHandsOverControlAfterTheSeal()
    {
        Play(1, GameDifficulty.Easy);

        var data = LevelHelper.GetLevelData("Level1");
        // The children of Items follow the file's itemsTypes order exactly, and each child takes
        // its stored localPos.
        Assert.Equal(data.itemsTypes, Enumerable.Range(0, Items.childCount).Select(i => Items.GetChild(i).GetComponent<ItemTypeOnGameObj>().itemTpye));
        for (int i = 0; i < Items.childCount; i++)
            Assert.Equal(Vec3.ToVector3(data.itemsDatas[i].baseInfo.localPos), Items.GetChild(i).localPosition);
        // On Easy, level 1 has 3 cubes and 3 steps.
        Assert.Equal((3, 3), (Level.GetRemainCubeCounts(), Level.GetRemainSteps()));
        Assert.Equal("3", HudText("Up/Step/Content"));
        Assert.NotNull(Camera.main); // no intro cameras: the camera-finished event came at once
        // Until the seal finishes, the ball stays kinematic and the player has no control.
        Assert.True(Ball.rb2d.isKinematic);
        Assert.False(PlayerCtr.instance.isInControl);

        // 1.5 seconds of frames is enough for the seal to end and control to pass to the player.
        Host.Seconds(1.5f);
        Assert.True(PlayerCtr.instance.isInControl);
        Assert.False(Ball.rb2d.isKinematic);
        Assert.All(Cubes, c => Assert.False(c.rb2d.isKinematic));
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void IntroSweepMovesThroughTheIntroCamerasAndATouchSkipsIt()
    {
        // Without this save, only level 1 is opened (see the merge test), so Normal level 1 (ID
        // 10001) could not be picked.
        PlayerPrefs.SetString("PlayerScoreRecord", "{\"10001\":{\"isOpened\":true}}");
        Play(1, GameDifficulty.Normal);
        var cams = GameObject.Find("FsCamsRoot").transform;
        var first = cams.GetChild(0);
        // Level 10001 has two intro cameras. While the sweep runs Camera.main is null, and it
        // returns once the sweep ends.
        Assert.Equal(2, cams.childCount);
        Assert.True(first.gameObject.activeSelf);
        Assert.Null(Camera.main);
        Assert.Equal(new Vector3(0, 14, -10), first.position);

        Host.Seconds(1f);
        Assert.NotEqual(new Vector3(0, 14, -10), first.position);
        Assert.False(PlayerCtr.instance.isInControl);

        // One Began frame followed by a touch-less frame turns every intro camera off.
        Host.SetTouches(new Touch(0, aimFrom, TouchPhase.Began)); Host.Step();
        Host.SetTouches(); Host.Step();
        Assert.All(Enumerable.Range(0, 2), i => Assert.False(cams.GetChild(i).gameObject.activeSelf));
        Assert.NotNull(Camera.main);
        Host.Seconds(1.5f);
        Assert.True(PlayerCtr.instance.isInControl);
        // Normal gives level 1 two steps, and skipping the intro spends none of them.
        Assert.Equal(2, Level.GetRemainSteps());
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void DraggingAimsInSlowMotionAndReleasingLaunchesTheBallAgainstTheDrag()
    {
        Play(1, GameDifficulty.Easy);
        Host.Seconds(1.5f);
        var at = Ball.transform.position;
        var sound = Game.SoundManager.Instance.GetComponent<AudioSource>();
        foreach (var clip in new[] { "拖拽", "发射", "球发射1", "球发射2" })
            Resources.Load<AudioClip>("Sounds/" + clip).length = 0.005f; // heard in the frame that plays it

        Host.SetTouches(new Touch(0, aimFrom, TouchPhase.Began)); Host.Step();
        // A touch that begins an aim slows time to a tenth.
        Assert.Equal(0.1f, Time.timeScale);
        Assert.True(sound.isPlaying);
        Host.SetTouches(new Touch(0, aimTo, TouchPhase.Moved)); Host.Step();
        Assert.False(sound.isPlaying);
        // The aim line draws 20 points starting at the ball. Its second point lies up and to the
        // right, against the drag.
        Assert.Equal(20, Ball.lr.positionCount);
        Assert.Equal(at, Ball.lr.GetPosition(0));
        Assert.True(Ball.lr.GetPosition(1).x > at.x && Ball.lr.GetPosition(1).y > at.y);

        Host.SetTouches(new Touch(0, aimTo, TouchPhase.Ended)); Host.Step();
        Assert.True(sound.isPlaying);
        Host.SetTouches(); Host.Step();
        Assert.Equal(1f, Time.timeScale);
        // A drag of (-200, -150) px: speed 250 x 0.01 along (0.8, 0.6).
        Assert.Equal(2f, Ball.rb2d.velocity.x, 3);
        Assert.Equal(1.5f, Ball.rb2d.velocity.y, 3);
        Assert.Equal(0, Ball.lr.positionCount);
        // Each launch spends one step, 3 to 2, and the HUD counter follows.
        Assert.Equal(2, Level.GetRemainSteps());
        Assert.Equal("2", HudText("Up/Step/Content"));
    }

    [Fact]
    public void ACubeEnteringTheRingFromAboveScoresAndIsSwallowed()
    {
        Play(1, GameDifficulty.Easy);
        Host.Seconds(1.5f);
        var cube = Cubes[0];
        // A cube entering from below is ignored: the count stays at 3.
        IntoRing(cube, -0.5f);
        Host.Step();
        Assert.Equal(3, Level.GetRemainCubeCounts());

        IntoRing(cube);
        // Two seconds covers the swallow before the cube is deactivated and counted.
        Host.Seconds(2f);
        Assert.Equal(2, Level.GetRemainCubeCounts());
        // One cube out of three is worth 10 points, 1 star and a pass. The score bar shows 1/3,
        // and the Next button appears while the result window stays hidden.
        Assert.Equal((10, 1, true), (Level.scoreInfo.score, Level.scoreInfo.starCounts, Level.scoreInfo.isPass));
        Assert.Equal("10", HudText("Up/Score"));
        Assert.Equal(1 / 3f, Hud("Up/ScoreProgress/Fill").GetComponent<Image>().fillAmount, 3);
        Assert.Equal(new[] { true, false, false }, new[] { "star1", "star2", "star3" }.Select(s => Hud("Up/Stars/" + s).activeSelf));
        Assert.True(Hud("Up/Next").activeSelf);
        Assert.False(cube.gameObject.activeSelf);
        Assert.False(Window<PanelGameCompleted>().IsShown);
    }

    [Fact]
    public void TheLastCubeFinishesTheLevelWithItsStarsAndRibbon()
    {
        Play(1, GameDifficulty.Easy);
        Host.Seconds(1.5f);
        PushAll();
        // Control is taken away at once, but the result window is still hidden after 0.5 s; it is
        // showing by 2.0 s.
        Host.Seconds(0.5f);
        Assert.False(Window<PanelGameCompleted>().IsShown);
        Assert.False(PlayerCtr.instance.isInControl);

        Host.Seconds(1.5f);
        Assert.True(Window<PanelGameCompleted>().IsShown);
        Assert.All(new[] { "star1", "star2", "star3" }, s => Assert.True(Result("Stars/" + s).activeSelf));
        Assert.True(Result("ribbon").activeSelf);
        // A passed level makes NextLevel interactable.
        Assert.True(Result("Bottom/NextLevel").GetComponent<Button>().interactable);
    }

    [Fact]
    public void RunningOutOfStepsFailsOnceTheBallIsAtRest()
    {
        Play(1, GameDifficulty.Easy);
        Host.Seconds(1.5f);
        // Three drags spend all three Easy steps.
        for (int i = 0; i < 3; i++) Drag(aimFrom, aimTo);
        Assert.Equal(0, Level.GetRemainSteps());
        // The failure waits for the ball to settle: nothing after 0.5 s, and the failed result by
        // 2.5 s.
        Host.Seconds(0.5f);
        Assert.False(Window<PanelGameCompleted>().IsShown);

        Host.Seconds(2f);
        Assert.True(Window<PanelGameCompleted>().IsShown);
        Assert.False(Level.scoreInfo.isPass);
        Assert.False(Result("ribbon").activeSelf);
        Assert.False(Result("Bottom/NextLevel").GetComponent<Button>().interactable);
        Assert.All(new[] { "star1", "star2", "star3" }, s => Assert.False(Result("Stars/" + s).activeSelf));
    }

    [Fact]
    public void ALastShotThatPushesTheLastCubeFinishesTheLevelOnce()
    {
        Play(1, GameDifficulty.Easy);
        Host.Seconds(1.5f);
        int finishes = 0;
        // Counts every onLevelFinish raised after control was handed over.
        Game.Singleton<GameResponse>.Instance.onLevelFinish += _ => finishes++;
        for (int i = 0; i < 3; i++) Drag(aimFrom, aimTo);
        // The last cube arrives after the steps have run out, yet the level counts one finish, a
        // pass, and no second, failed one.
        PushAll();
        Host.Seconds(4f);
        Assert.Equal(1, finishes);
        Assert.True(Level.scoreInfo.isPass);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void RetryResetsTheLevelInPlace(bool fromResult)
    {
        Play(1, GameDifficulty.Easy);
        Host.Seconds(1.5f);
        var data = LevelHelper.GetLevelData("Level1");
        Drag(aimFrom, aimTo);
        // Retrying from the result after all three cubes saves 30 points; retrying from the HUD
        // after one cube saves 10. Both runs pass.
        if (fromResult) { PushAll(); Host.Seconds(2.5f); Host.Tap(Result("Bottom/Retry")); }
        else { IntoRing(Cubes[0]); Host.Seconds(2f); Host.Tap(Hud("Up/Retry")); }
        Host.Step();

        // The save is keyed by level ID as a string, and Retry writes the score before it resets
        // the level.
        var one = JsonMapper.ToObject<Dictionary<string, LevelInfo>>(PlayerPrefs.GetString("PlayerScoreRecord"))["1"];
        Assert.Equal((fromResult ? 30 : 10, true), (one.score, one.isPassed));
        // The active scene stays build index 1, and the level's counters, score and pass flag go
        // back to their starting values.
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal((3, 3, 0, false), (Level.GetRemainCubeCounts(), Level.GetRemainSteps(), Level.scoreInfo.score, Level.scoreInfo.isPass));
        Assert.All(Cubes, c => Assert.True(c.gameObject.activeSelf));
        // The first cube is item 1 in file order and the ball is item 0, so each goes back to its
        // stored localPos.
        Assert.Equal(Vec3.ToVector3(data.itemsDatas[1].baseInfo.localPos), Cubes[0].transform.localPosition);
        Assert.Equal(Vec3.ToVector3(data.itemsDatas[0].baseInfo.localPos), Ball.transform.localPosition);
        Assert.Equal(Vector2.zero, Ball.rb2d.velocity);
        Assert.False(Hud("Up/Next").activeSelf);
        Assert.Equal("0", HudText("Up/Score"));
        Host.Seconds(1.5f);
        // Once the seal plays again, the result window stays hidden and control returns.
        Assert.False(Window<PanelGameCompleted>().IsShown);
        Assert.True(PlayerCtr.instance.isInControl);
    }

    [Fact]
    public void NextOnAPassedLevelShowsTheResultAndGoesOnToTheNextDifficulty()
    {
        Play(1, GameDifficulty.Easy);
        Host.Seconds(1.5f);
        IntoRing(Cubes[0]);
        Host.Seconds(2f);
        // Next is offered after a single cube, and it opens the result window with the ribbon.
        Host.Tap(Hud("Up/Next"));
        Host.Seconds(1f);
        Assert.True(Window<PanelGameCompleted>().IsShown);
        Assert.True(Result("ribbon").activeSelf);

        Host.Tap(Result("Bottom/NextLevel"));
        Host.Frames(2);
        // Next moves from Easy level 1 to Normal level 1 (ID 10001), as the difficulty-order test
        // also expects, with its two intro cameras and a cleared HUD.
        Assert.Equal(10001, Level.curLevelID);
        Assert.Equal(2, GameObject.Find("FsCamsRoot").transform.childCount);
        Assert.Equal((GameDifficulty.Normal, 1), (AppSystem.GetSystem<LevelSystem>().GetCurrentMode(), AppSystem.GetSystem<LevelSystem>().GetCurrentLevelIndex()));
        Assert.Equal("0", HudText("Up/Score"));
        Assert.False(Hud("Up/Next").activeSelf);
        Assert.Empty(Host.exceptions);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void HomeLoadsSceneGameAndShowsThePicker(bool fromResult)
    {
        Play(1, GameDifficulty.Easy);
        Host.Seconds(1.5f);
        // The two ways home: GoHome on the result window, or BackToHome on the HUD.
        if (fromResult) { PushAll(); Host.Seconds(2.5f); Host.Tap(Result("Bottom/GoHome")); }
        else Host.Tap(Hud("Up/BackToHome"));
        Host.Seconds(1f);

        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.True(Window<PanelStageScrollSelect>().IsShown);
        Assert.False(Window<PanelGamePlay>().IsShown);
        Assert.False(Window<PanelGameCompleted>().IsShown);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void LeavingALevelSavesProgressThatANewRunShowsInThePicker()
    {
        Play(1, GameDifficulty.Easy);
        Host.Seconds(1.5f);
        PushAll();
        Host.Seconds(2.5f);
        Host.Tap(Result("Bottom/GoHome"));
        Host.Seconds(1f);

        var saved = JsonMapper.ToObject<Dictionary<string, LevelInfo>>(PlayerPrefs.GetString("PlayerScoreRecord"));
        var one = saved["1"];
        // Three cubes give 30 points and 3 stars. The pass opens the next Easy level (2) and the
        // same index on Normal (10001), but not Hard (20001).
        Assert.Equal((30, 3, true, true, true), (one.score, one.starsCounts, one.isOpened, one.hasPlayed, one.isPassed));
        Assert.True(saved["2"].isOpened);
        Assert.True(saved["10001"].isOpened);
        Assert.False(saved["20001"].isOpened);

        // Resetting the host and the statics acts as a new run. Configure gets only the same
        // persistentDataPath, so the new run reads the save written above.
        Host.Reset();
        FreshStatics.Reset();
        Host.Configure(persistentDataPath: Path.Combine(temp, "persistent"));
        Host.LoadNow(0);
        Host.Seconds(1f);
        Host.Tap(GameObject.Find("StartButton"));
        Host.Seconds(1f);
        var icons = Object.FindObjectsOfType<StageIcon>().OrderBy(i => i.GetIndex()).ToArray();
        // Both Easy icons are unlocked; only level 1 shows its first star filled.
        Assert.Equal(new[] { false, false }, icons.Select(i => i.m_lock));
        Assert.Equal(1f, icons[0].star1.fillAmount);
        Assert.Equal(0f, icons[1].star1.fillAmount);
        Assert.Empty(Host.exceptions);
    }

    [Theory]
    [InlineData(GameDifficulty.Easy, 1, new[] { 1, 10001, 20001, 2, 10002, 20002 })]
    [InlineData(GameDifficulty.Normal, 2, new[] { 10002, 20002 })]
    [InlineData(GameDifficulty.Hard, 1, new[] { 20001, 2, 10002, 20002 })]
    public void NextFollowsEasyNormalHardThenTheNextIndexUntilThereIsNone(GameDifficulty mode, int index, int[] order)
    {
        var levels = AppSystem.GetSystem<LevelSystem>();
        levels.SetDifficulty(mode);
        levels.StartLevel(index);
        // Each entry pairs the ID handed to the level scene with the ID LevelSystem reports, so
        // the two must agree.
        var started = new List<(int, int)> { (LevelCtr.preLoadLevelID, levels.GetCurrentLevel()) };
        while (levels.NextLevel()) started.Add((LevelCtr.preLoadLevelID, levels.GetCurrentLevel()));
        Assert.Equal(order.Select(id => (id, id)), started);
    }

    [Fact]
    public void NextModeCyclesTheDifficultiesWithTheirLevels()
    {
        var levels = AppSystem.GetSystem<LevelSystem>();
        // A fresh LevelSystem starts on Easy, since FreshStatics clears the systems AppSystem
        // keeps.
        Assert.Equal(new[] { 1, 2 }, levels.GetAllLevelsID());
        Assert.Equal(GameDifficulty.Normal, levels.NextMode());
        Assert.Equal(new[] { 10001, 10002 }, levels.GetAllLevelsID());
        Assert.Equal(GameDifficulty.Hard, levels.NextMode());
        // Hard has two levels, and its index 2 maps to 20002.
        Assert.Equal((2, 20002), (levels.GetTotalLevels(), levels.GetLevelIDByIndex(2)));
        Assert.Equal(GameDifficulty.Easy, levels.NextMode());
        Assert.Equal(new[] { 1, 2 }, levels.GetAllLevelsID());
        // An index with no level returns -1.
        Assert.Equal(-1, levels.GetLevelIDByIndex(3, GameDifficulty.Normal));
    }

    [Theory]
    [InlineData(null, "1", 0)]
    [InlineData("{\"1\":{\"score\":20,\"starsCounts\":2,\"isOpened\":true,\"hasPlayed\":true,\"isPassed\":true},\"2\":{\"isOpened\":true}}", "1,2", 20)]
    [InlineData("{\"10001\":{\"isOpened\":true}}", "1,10001", 0)]
    [InlineData("{\"one\":{\"isOpened\":true}}", "1", 0)]
    public void SavedProgressIsMergedWithEveryLevelOfTheConfig(string saved, string opened, int score)
    {
        // A null case writes no save at all. The "one" case uses a key that is not a level ID, and
        // it leaves only level 1 opened.
        if (saved != null) PlayerPrefs.SetString("PlayerScoreRecord", saved);
        var scores = LevelScoreMgr.Instance;
        // Every level in the config is present whatever the save holds; saved entries only update
        // their own level.
        Assert.Equal(new[] { 1, 2, 10001, 10002, 20001, 20002 }, scores.TotalScores.Keys.OrderBy(k => k));
        Assert.Equal(opened, string.Join(",", scores.TotalScores.Where(p => p.Value.isOpened).Select(p => p.Key).OrderBy(k => k)));
        Assert.Equal(score, scores.GetScore(1, GameDifficulty.Easy));
        // Six levels at three stars each.
        Assert.Equal(6 * 3, scores.GetTotalMaxStars());
    }

    [Theory]
    [InlineData(1, 1, 1, true)]
    [InlineData(1, 2, 2, true)]
    [InlineData(20001, 1, 0, false)]
    [InlineData(20001, 3, 2, true)]
    [InlineData(20001, 4, 3, true)]
    public void StarsFollowTheLevelsThresholdsOnTheShareOfCubesPushed(int id, int pushed, int stars, bool passed)
    {
        LoadLevel(id);
        foreach (var cube in Cubes.Take(pushed)) IntoRing(cube);
        // Each pushed cube is worth 10 points. For example, level 20001 gives 0 stars and no pass
        // for one cube, 2 stars for three and 3 stars for four.
        Assert.Equal((stars, passed, pushed * 10), (Level.scoreInfo.starCounts, Level.scoreInfo.isPass, Level.scoreInfo.score));
    }

    // Each level file is what the game's own save code writes for the level it builds.
    [Theory]
    [InlineData(1)]
    [InlineData(10001)]
    [InlineData(20001)]
    public void LevelFilesReadBackAsTheSaveCodeWritesThem(int id)
    {
        LoadLevel(id);
        // In the file, the first line is the item types, the second the scene data, and then one
        // line per item; the Where drops empty lines, such as the one after a final newline.
        var lines = File.ReadAllText(Application.dataPath + "/Resources/Levels/Level" + id + ".txt").Split('\n');
        var items = Enumerable.Range(0, Items.childCount).Select(i => Items.GetChild(i).gameObject).ToList();
        Assert.Equal(lines[0], JsonMapper.ToJson(items.Select(o => o.GetComponent<ItemTypeOnGameObj>().itemTpye).ToList()));
        Assert.Equal(lines[1], JsonMapper.ToJson(LevelHelper.GetLevelData("Level" + id).sceneData));
        Assert.Equal(lines.Skip(2).Where(l => l != ""), items.Select(o => JsonMapper.ToJson(ItemsDataMgr.GetItemData(o))));
        // The scene builds one intro camera for each fsCamData in the file.
        Assert.Equal(LevelHelper.GetLevelData("Level" + id).sceneData.fsCamDatas.Count, GameObject.Find("FsCamsRoot").transform.childCount);
    }
}
