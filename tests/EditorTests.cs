// The level editor: an editing scene saved to a level file (LevelHelper.SaveScene), read back
// (ReadScene), the round trip, LevelEditIndexDes, and the other editing helpers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Com.LuisPedroFonseca.ProCamera2D;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Derives from GameTest and also implements IDisposable itself, so that its own Dispose, which
/// hides the base one, is the one called when a test ends.
/// </summary>
public class EditorTests : GameTest, IDisposable
{
    // Defines.levelScenePath is taken from Application.dataPath once per run, as in the player, so
    // every test here moves its copy of Assets/ (and ProjectSettings/ beside it) to the same place.
    static readonly string data = Path.Combine(Path.GetTempPath(), "game-tests", "editor-" + Environment.ProcessId);
    static string Levels => Defines.levelScenePath;

    public EditorTests()
    {
        // A folder left behind when a delete failed at the end of an earlier test is cleared here
        // first.
        if (Directory.Exists(data)) Directory.Delete(data, true);
        Directory.CreateDirectory(data);
        // Moves the per-test copy of Assets and ProjectSettings out of temp into the one fixed
        // path that levelScenePath was taken from.
        foreach (var dir in new[] { "Assets", "ProjectSettings" })
            if (Directory.Exists(Path.Combine(temp, dir))) Directory.Move(Path.Combine(temp, dir), Path.Combine(data, dir));
        Host.Configure(dataPath: Path.Combine(data, "Assets"));
        // Fails at once if the level folder does not sit under the configured data path, so that
        // no test writes level files elsewhere.
        Assert.Equal(Application.dataPath + "/Resources/Levels/", Levels);
        // The editing scene is registered and loaded fresh for every test.
        EditorScene.Register();
        Host.LoadNow(EditorScene.Index);
    }

    /// <summary>
    /// Disposes the base first, then removes the moved folders.
    /// </summary>
    public new void Dispose()
    {
        base.Dispose();
        // A failed delete is ignored here, and the next test's constructor clears the folder.
        try { Directory.Delete(data, true); } catch (IOException) { }
    }

    static LevelEditIndexDes UI => LevelEditIndexDes.Instance;
    /// <summary>
    /// Reads a saved level file by its ID.
    /// </summary>
    static string Text(int id) => File.ReadAllText(LevelHelper.GetLevelPath(id));
    /// <summary>
    /// LevelConfig.txt holds lists of ints: [0][0] is the level count, and the lists at 1, 2 and 3
    /// hold the easy, normal and hard IDs.
    /// </summary>
    static List<List<int>> Config() => JsonMapper.ToObject<List<List<int>>>(File.ReadAllText(Levels + "LevelConfig.txt"));
    /// <summary>
    /// Sorts the IDs so that lists can be compared without depending on file order.
    /// </summary>
    static int[] Sorted(List<int> ids) => ids.OrderBy(i => i).ToArray();

    // One of every item type in the table, each moved, turned and scaled, with some values changed
    // from the prefab's.
    static List<ItemsTpye> LayOutEveryItem()
    {
        var types = new List<ItemsTpye>();
        int i = 0;
        // Goes through every entry of the item table, one prefab per item type, keeping the
        // table's order.
        foreach (var (type, values) in ItemsTable.table)
        {
            // Item i sits at (i - 8, i * 0.5 - 4), so the third item (i = 2) lands at (-6, -3).
            var go = EditorScene.Spawn(values.prefabName, i - 8, i * 0.5f - 4);
            if (type != ItemsTpye.Rope) // the rope's ball is saved in world space: keep it clear of float steps
                (go.transform.eulerAngles, go.transform.localScale) = (new Vector3(0, 0, 15 * i), new Vector3(1.5f, 1.5f, 1));
            i++;
            types.Add(type);
            var rb = go.GetComponent<Rigidbody2D>();
            // Mass and gravity scale differ from the prefab's, which shows whether physics values
            // are saved.
            if (rb != null) { rb.mass = 2.5f; rb.gravityScale = 0.5f; }
            switch (type)
            {
                case ItemsTpye.Fan: go.GetComponentInChildren<AreaEffector2D>().forceMagnitude = 35; break;
                // The switch fan's own force and its effector's magnitude are both set to 80.
                case ItemsTpye.SwitchFan: go.GetComponent<SwitchFan>().force = go.GetComponentInChildren<AreaEffector2D>().forceMagnitude = 80; break;
                case ItemsTpye.SpeedUpArea: go.GetComponent<AreaEffector2D>().forceMagnitude = 12; break;
                case ItemsTpye.Boomb: go.GetComponent<Boomb>().effectPower = 750; break;
                case ItemsTpye.Plank: go.GetComponent<Plank>().breakForce = 15; break;
                case ItemsTpye.Vortex: go.GetComponentInChildren<Vortex>().speed = 6; break;
                case ItemsTpye.Ground: case ItemsTpye.Ground2:
                    // A five-point outline gives a ground slab from x -6 to 6, with a small bump
                    // at x -1.
                    EditorScene.Terrain(go, new Vector2(-6, -9), new Vector2(-6, -5), new Vector2(-1, -4.75f), new Vector2(6, -5), new Vector2(6, -9)); break;
            }
        }
        return types;
    }

    [Fact]
    public void SaveWritesEveryItemTheSceneAndTheConfig()
    {
        var types = LayOutEveryItem();
        // An intro camera at (2, 8) with size 12, moving for 1.5 s and staying for 0.5 s.
        EditorScene.IntroCam(2, 8, 12, 1.5f, 0.5f);
        UI.SetLevel(10003);
        UI.steps = 4; UI.oneStar = 20; UI.twoStar = 40; UI.threeStar = 70;
        // Saves under the ID that the level UI was set to.
        LevelHelper.SaveScene(UI.GetCurEditLevelID());

        var level = LevelHelper.GetLevelData("Level10003");
        // Types and data classes come back in the order in which the items were laid out.
        Assert.Equal(types, level.itemsTypes);
        Assert.Equal(types.Select(t => ItemsTable.table[t].dataType), level.itemsDatas.Select(d => d.GetType()));
        Assert.Equal(types, level.itemsDatas.Select(d => d.itemsTpye));
        var scene = level.sceneData;
        Assert.Equal((4, 20f, 40f, 70f), (scene.steps, scene.oneStar, scene.twoStar, scene.threeStar));
        var cam = Assert.Single(scene.fsCamDatas);
        Assert.Equal((2f, 8f, 12f, 1.5f, 0.5f), (cam.firstShowCamWorldPos.x, cam.firstShowCamWorldPos.y, cam.firstShowCamSize, cam.moveTime, cam.stayTime));
        // 10003 falls in the normal range, so it must appear in the config's normal list.
        Assert.Contains(10003, Config()[2]);
        // The pattern Level*.txt also matches LevelConfig.txt, hence the -1.
        Assert.Equal(Directory.GetFiles(Levels, "Level*.txt").Length - 1, Config()[0][0]);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void ReadLaysOutTheItemsCamerasAndWindow()
    {
        // The camera is taken before ReadScene, which is expected to deactivate it; Camera.main
        // would not find it after that.
        var mainCam = Camera.main;
        LevelHelper.ReadScene("Level10001");

        var level = LevelHelper.GetLevelData("Level10001");
        var items = EditorScene.Items;
        // The children of Items are expected in the saved order, each tagged with its saved type.
        Assert.Equal(level.itemsTypes, Enumerable.Range(0, items.childCount).Select(i => items.GetChild(i).GetComponent<ItemTypeOnGameObj>().itemTpye));
        for (int i = 0; i < items.childCount; i++)
        {
            var (item, saved) = (items.GetChild(i), level.itemsDatas[i].baseInfo);
            Assert.Equal((saved.localPos.ToVector3(), saved.scale.ToVector3()), (item.localPosition, item.localScale));
            // Rotation is compared to 3 decimals, because Euler angles read back can move by a
            // float step.
            Assert.Equal(saved.rotation.z, item.eulerAngles.z, 3);
        }
        var groundData = level.itemsDatas.OfType<GroundData>().First();
        // The ground's child index equals the index of its data entry.
        var ground = items.GetChild(level.itemsDatas.IndexOf(groundData));
        Assert.Equal(groundData.meshData.vertices.Count, ground.GetComponent<MeshFilter>().sharedMesh.vertexCount);
        Assert.Equal(groundData.colliderPoints[0].Select(p => p.ToVector2()), ground.GetComponent<PolygonCollider2D>().GetPath(0));
        Assert.Equal(groundData.controlPoints.Select(p => p.ToVector2()), ground.GetComponent<Ferr2DT_PathTerrain>().PathData.GetPoints());

        var cams = GameObject.Find("FsCamsRoot").transform;
        var camDatas = level.sceneData.fsCamDatas;
        Assert.NotEmpty(camDatas);
        Assert.Equal(camDatas.Count, cams.childCount);
        for (int i = 0; i < cams.childCount; i++)
        {
            var (cam, time, saved) = (cams.GetChild(i).GetComponent<Camera>(), cams.GetChild(i).GetComponent<FirstShowCamTime>(), camDatas[i]);
            // Depth runs down from the camera count: with two cameras, the first gets depth 2 and
            // the second depth 1. Every intro camera starts inactive.
            Assert.Equal((saved.firstShowCamWorldPos.ToVector3(), saved.firstShowCamSize, (float)(camDatas.Count - i), false), (cam.transform.position, cam.orthographicSize, cam.depth, cam.gameObject.activeSelf));
            Assert.Equal((saved.moveTime, saved.stayTime), (time.moveTime, time.stayTime));
        }

        var scene = level.sceneData;
        // The main camera's window and size are set from the scene data.
        Assert.Equal(new Rect(scene.x, scene.y, scene.w, scene.h), mainCam.GetComponent<ProCamera2DCameraWindow>().CameraWindowRect);
        Assert.Equal(scene.size, mainCam.orthographicSize);
        Assert.False(mainCam.gameObject.activeSelf);
        Assert.Empty(Host.exceptions);
    }

    // The designer puts back what ReadScene leaves to them: the main camera it hides and CurLevelUI.
    static void ReadAndSave(string name, int id)
    {
        var cam = Camera.main.gameObject;
        LevelHelper.ReadScene(name);
        // ReadScene leaves the main camera hidden, so it is turned back on before saving.
        cam.SetActive(true);
        var scene = LevelHelper.GetLevelData(name).sceneData;
        // SaveScene takes the steps and star values from CurLevelUI, so they are copied from the
        // file just read.
        UI.steps = scene.steps; UI.oneStar = scene.oneStar; UI.twoStar = scene.twoStar; UI.threeStar = scene.threeStar;
        LevelHelper.SaveScene(id);
    }

    [Fact]
    public void EveryItemTypeReadAndSavedAgainGivesTheSameFile()
    {
        LayOutEveryItem();
        EditorScene.IntroCam(2, 8, 12, 1.5f, 0.5f);
        EditorScene.IntroCam(-3, 1, 7, 0.75f, 1);
        UI.steps = 6;
        // Saved as level 5, then the scene is reloaded so that the read starts from an empty
        // scene.
        LevelHelper.SaveScene(5);
        Host.LoadNow(EditorScene.Index);
        ReadAndSave("Level5", 6);
        // Reading level 5 and saving it as level 6 must give byte-equal text.
        Assert.Equal(Text(5), Text(6));
        // The fan's changed force of 35 must appear in the file.
        Assert.Contains("\"force\":35,", Text(6));
        Assert.Empty(Host.exceptions);
    }

    /// <summary>
    /// Every level file shipped with the build except LevelConfig becomes one test case, named
    /// without its extension.
    /// </summary>
    public static IEnumerable<object[]> ShippedLevels() =>
        Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", "Levels"), "Level*.txt")
            .Select(Path.GetFileNameWithoutExtension).Where(n => n != "LevelConfig").Select(n => new object[] { n });

    // The same text, numbers equal to 4 decimals (a rotation read back may move by a float step).
    [Theory, MemberData(nameof(ShippedLevels))]
    public void ShippedLevelsAreInTheFormatSaveSceneWrites(string name)
    {
        ReadAndSave(name, 9999);
        // Matches integers, decimals and exponent forms such as 1.5E-05.
        var number = new Regex(@"-?[\d.]+(E-?\d+)?");
        string shipped = File.ReadAllText(LevelHelper.GetLevelPath(name)), saved = Text(9999);
        // With every number replaced by #, the two texts must match exactly.
        Assert.Equal(number.Replace(shipped, "#"), number.Replace(saved, "#"));
        // The numbers are paired in order, parsed in the invariant culture and compared to 4
        // decimal places.
        var pairs = number.Matches(shipped).Zip(number.Matches(saved), (a, b) => (double.Parse(a.Value, CultureInfo.InvariantCulture), double.Parse(b.Value, CultureInfo.InvariantCulture)));
        Assert.All(pairs, p => Assert.Equal(p.Item1, p.Item2, 4));
    }

    [Theory]
    [InlineData(1.239f, 1.23f)]
    [InlineData(-1.239f, -1.23f)]
    [InlineData(1.18f, 1.18f)]
    [InlineData(-1.18f, -1.18f)]
    public void SavedVectorsKeepTwoDecimalsTruncated(float value, float kept)
    {
        // Values are cut toward zero, not floored: -1.239 keeps -1.23, not -1.24.
        Assert.Equal(kept, new Vec2(value, value).x);
        // A Vector2 that already has two decimals passes through unchanged.
        Assert.Equal(kept, new Vec2(new Vector2(kept, 0)).x);
        // FromArray applies the same cut to every point.
        Assert.Equal(kept, Vec2.FromArray(new[] { value }.Select(v => new Vector2(v, 0)))[0].x);
    }

    [Theory]
    [InlineData(1)]
    [InlineData(10003)]
    [InlineData(20012)]
    public void CurLevelUIGivesBackTheLevelItWasSetTo(int id)
    {
        UI.SetLevel(id);
        Assert.Equal(id, UI.GetCurEditLevelID());
        Assert.Equal(LevelHelper.GetDifficulty(id), UI.gameDifficulty);
        // The gizmo pass is what the test expects to refresh the TextMesh.
        EditorScene.DrawGizmos();
        // The text shows the index without its difficulty part: 20012 shows "12".
        Assert.Equal((id % 10000).ToString(), UI.tm.text);
    }

    [Fact]
    public void EditingHelpersRunAsTheirCodeSays()
    {
        // Each of these prefabs has gizmo code that must run without throwing.
        foreach (var prefab in new[] { "Boomb", "PairVortex", "Rope", "SwitchMoveBlock", "PhysicTranpoline" }) EditorScene.Spawn(prefab, 0, 0);
        var introCam = EditorScene.IntroCam(0, 0, 4, 1, 1);
        EditorScene.DrawGizmos();
        // The intro camera's gizmos are drawn last, so the colour they leave is blue.
        Host.SendMessage(introCam.gameObject, "OnDrawGizmos");
        Assert.Equal(Color.blue, Gizmos.color);

        // The probe only has to run two frames without throwing.
        var probe = new GameObject("Probe", typeof(BoxCollider2D), typeof(ShowPoints));
        probe.transform.position = new Vector3(3, 4, 0);
        Host.Frames(2);

        var point = new Ferr.PointControl(Ferr.PointType.Sharp, 2.5f, new Vector2(1.25f, 0.5f), new Vector2(-0.75f, 0.25f));
        // A point control goes to JSON and back and must keep its type, radius and both handles.
        var saved = JsonMapper.ToObject<PointControlForSave>(JsonMapper.ToJson(new PointControlForSave(point))).ToPointControl();
        Assert.Equal((point.type, point.radius, point.controlNext, point.controlPrev), (saved.type, saved.radius, saved.controlNext, saved.controlPrev));
        // The third argument becomes controlPrev and the fourth becomes controlNext.
        var made = new PointControlForSave(Ferr.PointType.Sharp, 1, new Vec2(-1, 0), new Vec2(1, 0)).ToPointControl();
        Assert.Equal((new Vector2(-1, 0), new Vector2(1, 0)), (made.controlPrev, made.controlNext));
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void TestDemoDrawFollowsTheMouseAndFacesTheFirstSegment()
    {
        var go = new GameObject("Draw", typeof(LineRenderer), typeof(EdgeCollider2D), typeof(SurfaceEffector2D));
        var draw = go.AddComponent<TestDemoDraw>();
        (draw.lr, draw.edgeCollider, draw.surface, draw.cam) = (go.GetComponent<LineRenderer>(), go.GetComponent<EdgeCollider2D>(), go.GetComponent<SurfaceEffector2D>(), Camera.main);
        draw.surface.speed = 3;
        // Presses the mouse at x1, drags to x2 and releases there, one frame each, along screen
        // row 960.
        void Stroke(float x1, float x2)
        {
            Host.SetMouse(new Vector3(x1, 960, 0), true); Host.Step();
            Host.SetMouse(new Vector3(x2, 960, 0), true); Host.Step();
            Host.SetMouse(new Vector3(x2, 960, 0), false); Host.Step();
        }
        Stroke(810, 540);
        // The test expects screen x 540 to map to world x 0 and x 810 to half the camera's
        // half-width, so the line runs from (x, 0) to the origin.
        var x = 0.5f * Camera.main.orthographicSize * Camera.main.aspect;
        Assert.Equal(new[] { new Vector2(x, 0), Vector2.zero }, draw.edgeCollider.points);
        Assert.Equal(new[] { new Vector3(x, 0, 0), Vector3.zero }, Enumerable.Range(0, draw.lr.positionCount).Select(draw.lr.GetPosition));
        // A first segment that runs left flips the belt speed to negative.
        Assert.Equal(-3, draw.surface.speed);
        // A new stroke replaces the old points instead of adding to them.
        Stroke(540, 810);
        Assert.Equal(2, draw.edgeCollider.points.Length);
        // A stroke that runs right makes the speed positive again.
        Assert.Equal(3, draw.surface.speed);
        Host.SetMouse(new Vector3(810, 960, 0), true); Host.Step(); // the mouse rests before it moves left
        Stroke(810, 540);
        Assert.Equal(-3, draw.surface.speed);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void ResetButtonReloadsTheActiveScene()
    {
        // The old scene's Items transform is kept so that its destruction can be checked.
        var items = EditorScene.Items;
        EditorScene.Spawn("Cube", 0, 0);
        var button = new GameObject("Reset", typeof(Button), typeof(ResetScene));
        // A frame runs before the tap so that the button's components have started.
        Host.Step();
        Host.Tap(button);
        // One frame lets the reload finish.
        Host.Step();
        // Unity's == reports the destroyed objects of the old scene as null.
        Assert.True(items == null && button == null);
        // The freshly loaded Items is empty, since the cube was spawned only in the old scene.
        Assert.Equal(0, EditorScene.Items.childCount);
        Assert.Equal(EditorScene.Index, SceneManager.GetActiveScene().buildIndex);
        Assert.Empty(Host.exceptions);
    }

    [Theory]
    [InlineData(new[] { 1, 2, 10001, 20001, 20002 }, new int[] { 1, 2 }, new[] { 10001 }, new[] { 20001, 20002 })]
    [InlineData(new[] { 9999, 10000, 19999, 20000, 29999, 30000 }, new[] { 9999 }, new[] { 19999 }, new[] { 29999 })]
    public void LevelCountsGroupIDsByDifficultyAndCountEveryLevelFile(int[] ids, int[] easy, int[] normal, int[] hard)
    {
        // Only the files written below remain in the level folder.
        foreach (var f in Directory.GetFiles(Levels)) File.Delete(f);
        foreach (var id in ids) File.WriteAllText(LevelHelper.GetLevelPath(id), "");
        File.WriteAllText(Levels + "LevelConfig.txt", "");
        // Neither the config file nor a .meta file may be counted, as the first assertion checks.
        File.WriteAllText(Levels + "Level1.txt.meta", "");
        var counts = LevelHelper.GetLevelCounts();
        // Every level file counts toward the total, including IDs that are whole multiples of
        // 10000, which fall in no group.
        Assert.Equal(ids.Length, counts[0][0]);
        Assert.Equal(easy, Sorted(counts[1]));
        Assert.Equal(normal, Sorted(counts[2]));
        Assert.Equal(hard, Sorted(counts[3]));
    }

    [Fact]
    public void SaveWithNoIndexNumbersOnePastEveryLevelFileAndListsIt()
    {
        var keep = new[] { "Level1.txt", "Level10001.txt", "Level20001.txt", "LevelConfig.txt" };
        // Keeps three level files plus the config.
        foreach (var f in Directory.GetFiles(Levels)) if (!keep.Contains(Path.GetFileName(f))) File.Delete(f);
        EditorScene.Spawn("Ball", 0, 0);
        // With no index given, the level is numbered one past the number of level files: 3 files
        // give level 4.
        LevelHelper.SaveScene();
        // The new file counts and is listed as an easy level.
        Assert.True(File.Exists(LevelHelper.GetLevelPath(4)));
        Assert.Equal(4, Config()[0][0]);
        Assert.Equal(new[] { 1, 4 }, Sorted(Config()[1]));
    }

    [Theory]
    [InlineData(1, GameDifficulty.Easy, 1)]
    [InlineData(7, GameDifficulty.Normal, 10007)]
    [InlineData(9999, GameDifficulty.Hard, 29999)]
    public void LevelIDsJoinIndexAndDifficulty(int index, GameDifficulty difficulty, int id)
    {
        // An ID is the difficulty times 10000 plus the index: Hard with index 9999 gives 29999.
        Assert.Equal(id, LevelHelper.GetLevelID(index, difficulty));
        Assert.Equal((index, difficulty), (LevelHelper.GetLevelIndex(id), LevelHelper.GetDifficulty(id)));
        Assert.Equal(Levels + "Level" + id + ".txt", LevelHelper.GetLevelPath(LevelHelper.GetLevelName(id)));
    }
}
