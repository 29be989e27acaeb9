// The game's framework services (src/Game): resources and asset bundles, pools, messages,
// coroutines and the main loop, files and JSON, the language table, the game system, UI helpers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Game;
using Game.Data;
using Game.Loop;
using Game.MsgEvent;
using Game.ObjPool;
using Game.UI;
using Game.UI.Core;
using JsonUtil;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Checks the game's framework services with xUnit facts run on the GameTest base, which supplies
/// the temp project folder and the Host driver for frames, seconds, touches and app pause. Small
/// components stand in the scene: a pool item that counts its callbacks, a window that keeps its
/// show data, and pointer and drag probes. Each fact writes assets under the temp project's
/// Resources or StreamingAssets folders, advances Host, then asserts on the resulting state. Order
/// inside a fact matters, because loading bundles, clearing caches and running frames each change
/// what later calls return.
/// </summary>
public class TestPoolItem : MonoBehaviour, IPoolObject
{
    /// <summary>
    /// increase, max and preload are handed to the pool as growth step, cap and preload count;
    /// spawns and unspawns count callbacks so facts can check each take-out and put-back fires
    /// exactly once.
    /// </summary>
    public int increase, max, preload, spawns, unspawns;
    public bool activeOnSpawn;
    public PoolContext poolContext { get; set; }
    public GameObject AttachedGameObject => gameObject;
    public int IncreaseCountInPool => increase; public int MaxCountInPool => max; public int PreInitCountInPool => preload;
    /// <summary>
    /// activeOnSpawn records whether the object was already active when OnSpawn ran; the pool
    /// manager fact expects false, so the callback comes before activation.
    /// </summary>
    public void OnSpawn() { spawns++; activeOnSpawn = gameObject.activeSelf; }
    public void OnUnspawn() => unspawns++;
}

[UIResPath("Test/TestWindow")]
public class TestWindow : BaseWindow
{
    /// <summary>
    /// Keeps the context data given to OnShow so the window fact can check it is the very instance
    /// passed to ShowWindow.
    /// </summary>
    public UIWindowContextData shown;
    /// <summary>
    /// Exposes the protected PoolSet so the window fact can drive the window's own pools.
    /// </summary>
    public UIPoolSet Pool => PoolSet;
    protected override void OnInitProperty(ref UIWindowProperty property) { }
    /// <summary>
    /// Invoking the "shown" action proves OnShow ran inside ShowWindow; the null-conditional keeps
    /// a window shown without that action from throwing.
    /// </summary>
    protected override void OnShow(UIWindowContextData showData) { shown = showData; showData.GetAction("shown")?.Invoke(); }
}

/// <summary>
/// Records pointer down, up and click on the pressed button, so the input fact can see that a drag
/// withholds the click.
/// </summary>
public class TestPressProbe : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public List<string> events = new List<string>();
    public void OnPointerDown(PointerEventData e) => events.Add("down");
    public void OnPointerUp(PointerEventData e) => events.Add("up");
    public void OnPointerClick(PointerEventData e) => events.Add("click");
}

/// <summary>
/// Records begin, drag and end on the scrolling parent that takes over a press once the touch
/// moves.
/// </summary>
public class TestDragProbe : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public List<string> events = new List<string>();
    public void OnBeginDrag(PointerEventData e) => events.Add("begin");
    public void OnDrag(PointerEventData e) => events.Add("drag");
    public void OnEndDrag(PointerEventData e) => events.Add("end");
}

public class FrameworkTests : GameTest
{
    /// <summary>
    /// Coin prefab JSON with scale 2 and a TestPoolItem whose pool grows by 2 up to 3 after
    /// preloading 1; a coin put back must come back to this 2,2,2 scale.
    /// </summary>
    const string Coin = "{\"name\":\"Coin\",\"scale\":[2,2,2],\"components\":[{\"type\":\"TestPoolItem\",\"increase\":2,\"max\":3,\"preload\":1}]}";
    /// <summary>
    /// Maps a Resources-relative path to a file in the temp project, so facts can add or delete
    /// assets before loading them.
    /// </summary>
    string Res(string path) => Path.Combine(temp, "Assets", "Resources", path);
    string Bundles => Path.Combine(temp, "Assets", "StreamingAssets", "AssetBundles");
    /// <summary>
    /// Creates the parent folders first, so writing into a folder that does not exist yet still
    /// succeeds.
    /// </summary>
    static void Write(string path, string text) { Directory.CreateDirectory(Path.GetDirectoryName(path)); File.WriteAllText(path, text); }

    /// <summary>
    /// Runs the bundle load as a coroutine and advances one frame, after which the facts expect
    /// every loadable bundle to be present.
    /// </summary>
    static void LoadBundles()
    {
        CoroutineController.Instance.StartCoroutine(AssetBundleManager.Instance.LoadAllAssetBundles());
        Host.Frames(1);
    }

    /// <summary>
    /// Puts the canvas under an object named "UI Root", which is what UITools.FindUIRoot returns;
    /// the CanvasScaler is read by the camera size fact.
    /// </summary>
    static Canvas UIRoot()
    {
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
        canvas.transform.SetParent(new GameObject("UI Root").transform, false);
        return canvas.GetComponent<Canvas>();
    }

    /// <summary>
    /// A Canvas is added only when a sortingOrder is given, so plain children such as "Deep" take
    /// no part in panel depth lookups.
    /// </summary>
    static GameObject Child(GameObject parent, string name, int? sortingOrder = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        if (sortingOrder.HasValue) go.AddComponent<Canvas>().sortingOrder = sortingOrder.Value;
        return go;
    }

    // Resources and asset bundles

    [Fact]
    public void LoadAllAssetBundlesLoadsTheManifestsBundlesAndServesTheirAssets()
    {
        LoadBundles();
        var bundles = AssetBundleManager.Instance;
        // The default manifest names only "common", and the version asset inside it is reached
        // through ResourceManager by its path with extension.
        Assert.Equal(new[] { "common" }, bundles.GetAllBundleNames());
        Assert.NotNull(bundles.GetAssetBundle("common"));
        Assert.Equal("1", ResourceManager.Instance.Load<TextAsset>("Config/version.txt").text.Trim());
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void LoadLooksInItsCacheThenTheBundlesThenResources()
    {
        var rm = ResourceManager.Instance;
        // Before any bundle is loaded and before the Resources file exists, Load returns null.
        Assert.Null(rm.Load<TextAsset>("Config/version"));
        Write(Res("Config/version.txt"), "from resources");
        Assert.Equal("from resources", rm.Load<TextAsset>("Config/version").text);
        LoadBundles();
        // Once bundles are loaded, the cached Resources copy still wins; only after Clear drops
        // the cache does Load return the bundle's "1".
        Assert.Equal("from resources", rm.Load<TextAsset>("Config/version").text);
        rm.Clear();
        Assert.Equal("1", rm.Load<TextAsset>("Config/version").text.Trim());
    }

    [Fact]
    public void BundlesWaitForTheManifestThenComeWithTheirDependenciesAndMissingOnesAreSkipped()
    {
        var manifest = Path.Combine(Bundles, "AssetBundles", "AssetBundleManifest.txt");
        // Deleting the manifest folder leaves LoadAllAssetBundles with no manifest, so it yields
        // no bundle names and no bundle assets.
        Directory.Delete(Path.GetDirectoryName(manifest), true);
        var bundles = AssetBundleManager.Instance;
        LoadBundles();
        Assert.Null(bundles.GetAllBundleNames());
        Assert.Null(ResourceManager.Instance.Load<TextAsset>("Config/version"));

        // Each manifest line is "name: dependencies" separated by commas; fx needs ui and late,
        // and ui needs common. Only late has no folder, so it alone is skipped while fx still
        // loads without it.
        Write(manifest, "common:\nui: common\nfx: ui, late\nlate:\n");
        Directory.CreateDirectory(Path.Combine(Bundles, "ui"));
        Directory.CreateDirectory(Path.Combine(Bundles, "fx"));
        LoadBundles();
        Assert.Equal(new[] { true, true, true, false }, new[] { "common", "ui", "fx", "late" }.Select(b => bundles.GetAssetBundle(b) != null));

        Directory.CreateDirectory(Path.Combine(Bundles, "late"));
        bool done = false;
        // With late's folder now present, loading fx with the flag set also brings in late, and
        // the callback runs within one frame.
        bundles.LoadAssetBundles(new[] { "fx" }, true, () => done = true);
        Host.Frames(1);
        Assert.True(done);
        Assert.NotNull(bundles.GetAssetBundle("late"));
    }

    [Fact]
    public void BundleMapIsReadLineByLineAndMatchedWithOrWithoutExtension()
    {
        File.Delete(Res("Config/build_info_temp.txt"));
        // Without build_info_temp.txt the bundle map cannot be read, so the config loader returns
        // null.
        Assert.Null(AssetConfigTools.LoadAssetBundleConfig());
        // Each line is "asset path | bundle" with surrounding spaces trimmed, and the blank line
        // is skipped.
        Write(Res("Config/build_info_temp.txt"), " Art/Icon.png | icons \n\nUI/Bg.png|ui\n");
        var bundles = AssetBundleManager.Instance;
        Assert.True(bundles.TryGetAssetBundleName("Art/Icon.png", out var icon));
        // A path without extension matches "UI/Bg.png", while "UI/Bg.jpg" does not match, so a
        // differing extension is not ignored.
        Assert.True(bundles.TryGetAssetBundleName("UI/Bg", out var bg));
        Assert.Equal(("icons", "ui"), (icon, bg));
        Assert.False(bundles.TryGetAssetBundleName("UI/Bg.jpg", out _));
    }

    [Fact]
    public void LoadAsyncFinishesOnALaterFrameSharingOneLoadPerPath()
    {
        var rm = ResourceManager.Instance;
        var got = new List<TextAsset>();
        var progress = new List<float>();
        rm.LoadAsync<TextAsset>("StreamFile/Word", got.Add, progress.Add);
        // A second request for the same path before any frame joins the first load instead of
        // starting its own.
        rm.LoadAsync<TextAsset>("StreamFile/Word", got.Add);
        Assert.Empty(got);
        Host.Frames(2);
        Assert.Equal(2, got.Count);
        // Both callbacks receive one instance; the throw keeps two nulls from passing as "the
        // same".
        Assert.Same(got[0] ?? throw new Exception("not loaded"), got[1]);
        Assert.Equal(1f, progress.Last());
        // With the asset cached, a new request calls back at once, before any frame runs.
        rm.LoadAsync<TextAsset>("StreamFile/Word", got.Add, progress.Add);
        Assert.Same(got[0], got[2]);
    }

    [Fact]
    public void ABackgroundLoadFinishesThoughALoadOfTheSamePathCameFirst()
    {
        TextAsset got = null;
        ResourceManager.Instance.LoadAsync<TextAsset>("StreamFile/Word", a => got = a);
        // A synchronous Load of the path while its async load is pending must not cancel the
        // pending callback.
        Assert.NotNull(ResourceManager.Instance.Load<TextAsset>("StreamFile/Word"));
        Host.Frames(2);
        Assert.NotNull(got);
    }

    [Fact]
    public void LoadAsyncGivesTheRequestedTypeOfAnAsset()
    {
        // An empty png under Resources; asking for a Sprite must yield a Sprite rather than
        // whatever type the file loads as by default.
        Write(Res("Test/Icon.png"), "");
        Sprite got = null;
        ResourceManager.Instance.LoadAsync<Sprite>("Test/Icon", s => got = s);
        Host.Frames(2);
        Assert.NotNull(got);
    }

    [Fact]
    public void LoadMultiAsyncReportsEachAssetThenTheWholeOnALaterFrame()
    {
        var seen = new Dictionary<string, UnityEngine.Object>();
        var total = new List<float>();
        bool all = false;
        // Each path gets its own callback, then one completion callback and a total progress
        // callback. The path "No/Such" still calls back with null, so both keys exist by the time
        // completion runs.
        ResourceManager.Instance.LoadMultiAsync(new Dictionary<string, Action<UnityEngine.Object>>
        {
            ["StreamFile/Word"] = o => seen["word"] = o,
            ["No/Such"] = o => seen["none"] = o,
        }, () => all = seen.Count == 2, total.Add);
        // Completion is never reached synchronously inside LoadMultiAsync.
        Assert.False(all);
        Host.Frames(2);
        Assert.True(all);
        Assert.IsType<TextAsset>(seen["word"]);
        Assert.Null(seen["none"]);
        Assert.Equal(1f, total.Last());
    }

    [Fact]
    public void ClearAbortsRunningLoadsWithoutCallingThemBack()
    {
        var rm = ResourceManager.Instance;
        int called = 0;
        rm.LoadAsync<TextAsset>("StreamFile/Word", a => called++);
        // Clear while a load is pending drops the callback: after three frames it has still not
        // run.
        rm.Clear();
        Host.Frames(3);
        Assert.Equal(0, called);
        TextAsset again = null;
        // After Clear, a fresh request for the same path starts anew and succeeds.
        rm.LoadAsync<TextAsset>("StreamFile/Word", a => again = a);
        Host.Frames(2);
        Assert.NotNull(again);
        // An empty path calls back at once with null, taking called from 0 to 10 rather than 100.
        rm.LoadAsync<TextAsset>("", a => called += a == null ? 10 : 100);
        Assert.Equal(10, called);
    }

    // Pools

    [Fact]
    public void PoolHelperReusesInstancesOfAPrefabAndGrowsOneAtATime()
    {
        Write(Res("Test/Bullet.prefab"), "{\"name\":\"Bullet\"}");
        // PreLoad of 2 creates two inactive instances under the "[ObjPools]/pool_Bullet" holder.
        PoolHelper.PreLoad("Test/Bullet", 2);
        var holder = GameObject.Find("[ObjPools]").transform.Find("pool_Bullet");
        Assert.Equal(2, holder.childCount);
        Assert.All(holder.Cast<Transform>(), t => Assert.False(t.gameObject.activeSelf));

        var a = PoolHelper.Pop("Test/Bullet");
        // Popping by the loaded prefab object draws from the same pool as popping by its path.
        PoolHelper.Pop(ResourceManager.Instance.Load<GameObject>("Test/Bullet"));
        var c = PoolHelper.Pop("Test/Bullet");
        Assert.True(a.activeSelf && c.activeSelf);
        // Three pops use the two preloaded instances and create one more; popped instances stay
        // under the holder, so it counts 3.
        Assert.Equal(3, holder.childCount);
        Assert.True(PoolHelper.Push(a));
        Assert.False(a.activeSelf);
        // A second push of the same instance, or a push of an unpooled object with the same name,
        // returns false.
        Assert.False(PoolHelper.Push(a));
        Assert.False(PoolHelper.Push(new GameObject("Bullet")));
        // The instance pushed back is the one the next Pop returns.
        Assert.Same(a, PoolHelper.Pop("Test/Bullet"));
        PoolHelper.PreLoad("Test/Bullet", 5);
        // A later PreLoad of 5 on an existing pool leaves the holder at 3 children.
        Assert.Equal(3, holder.childCount);

        ObjPoolManager.Instance.Clear();
        // Clear destroys pooled instances, so Unity's overloaded null check sees a and c as null.
        Assert.True(a == null && c == null);
    }

    [Fact]
    public void PoolManagerGrowsByTheItemsStepUpToItsCapAndTakesThemBackOnce()
    {
        Write(Res("Test/Coin.prefab"), Coin);
        var pool = PoolManager.Instance;
        pool.PreInitPool("Test/Coin");
        // Preloading 1 then growing by 2 reaches the cap of 3, so the fourth TakeOut returns null.
        var items = Enumerable.Range(0, 4).Select(_ => (TestPoolItem)pool.TakeOut("Test/Coin")).ToList();
        Assert.Null(items[3]);
        // Each coin got OnSpawn once while still inactive and is active afterwards.
        Assert.All(items.Take(3), i => Assert.True(i.spawns == 1 && !i.activeOnSpawn && i.gameObject.activeSelf));

        var first = items[0];
        first.transform.position = new Vector3(5, 5, 0);
        // Moving and rescaling the coin lets the put-back check that its transform is reset.
        first.transform.localScale = Vector3.one;
        Assert.True(first.poolContext.putback(first));
        // Putting back through the context returns true and clears putback to null, so a second
        // put-back through the manager returns false.
        Assert.Null(first.poolContext.putback);
        Assert.False(pool.PutBack(first));
        Assert.Equal(1, first.unspawns);
        Assert.False(first.gameObject.activeSelf);
        // Put-back resets position to zero and scale to the prefab's 2,2,2 before the coin is
        // taken out again.
        Assert.True(first.transform.position == Vector3.zero && first.transform.localScale == new Vector3(2, 2, 2));
        Assert.Same(first, pool.TakeOut("Test/Coin"));

        pool.Clear();
        Assert.True(first == null);
    }

    [Fact]
    public void ListAndPlainPoolsHandBackWhatWasPushedOnce()
    {
        var list = ListPool<int>.Pop();
        list.Add(3);
        ListPool<int>.Push(list);
        Assert.Same(list, ListPool<int>.Pop());
        // The same list comes back emptied of the 3 added before the push.
        Assert.Empty(list);

        int pops = 0, pushes = 0;
        // The first callback counts every Pop, including ones that create a new list; the second
        // counts only accepted pushes.
        var pool = new CSObjectPool<List<string>>(x => pops++, x => pushes++);
        var a = pool.Pop();
        pool.Push(a);
        pool.Push(a);
        // Pushing the same list twice is accepted once.
        Assert.Equal(1, pushes);
        Assert.Same(a, pool.Pop());
        Assert.NotSame(a, pool.Pop());
        // Three pops: the first created a, the second reused it, the third created a new list.
        Assert.Equal(3, pops);
    }

    [Fact]
    public void WindowGetsItsContextDataAndPoolsItsOwnObjects()
    {
        UIRoot();
        // ShowWindow finds this prefab through the path in TestWindow's UIResPath attribute.
        Write(Res("Test/TestWindow.prefab"), "{\"name\":\"TestWindow\",\"components\":[{\"type\":\"RectTransform\"},{\"type\":\"Canvas\"}]}");
        Write(Res("Test/Coin.prefab"), Coin);
        bool told = false;
        var data = new UIWindowContextData("level", 7, new Dictionary<string, object> { ["steps"] = 3, [""] = 1 });
        data.AddAction("shown", () => told = true);
        var window = UIManager.Instance.ShowWindow<TestWindow>(data);
        // OnShow runs inside ShowWindow, so the action has fired before it returns.
        Assert.True(told);
        Assert.Same(data, window.shown);
        Assert.Equal((7, 3, 1), (window.shown.data, window.shown["steps"], window.shown.Count()));

        var set = window.Pool;
        set.PreInitPool("Test/Coin");
        // The window's pools live under its own "[UIPoolSet]" child, and preinit creates the
        // coin's single preloaded instance.
        var holder = window.transform.Find("[UIPoolSet]/pool_Coin");
        Assert.Equal(1, holder.childCount);
        var a = set.TakeOut("Test/Coin");
        set.TakeOut("Test/Coin");
        set.TakeOut("Test/Coin");
        // The window's pool keeps the same cap of 3 as the global pool manager.
        Assert.Null(set.TakeOut("Test/Coin"));
        Assert.Equal(3, holder.childCount);
        set.PutBackAll();
        // PutBackAll deactivates every taken item and clears its putback, so a further put-back
        // returns false.
        Assert.False(a.AttachedGameObject.activeSelf);
        Assert.Null(a.poolContext.putback);
        Assert.False(set.PutBack(a));
        set.Clear();
        // Clear destroys both the holder and the pooled items.
        Assert.True(holder == null && (UnityEngine.Object)a == null);
    }

    // Messages

    [Fact]
    public void MessagesReachListenersByPriorityWithTheirDataAndReplies()
    {
        var center = MessageCenter.Instance;
        // A Guid suffix keeps listeners left over from other facts from hearing this message type.
        var type = "test." + Guid.NewGuid();
        var heard = new List<string>();
        object replied = null;
        Action<MessageEvent> low = m => heard.Add("low " + m.content);
        Action<MessageEvent> high = m => { heard.Add("high " + m["steps"]); m.reply("ok"); };
        center.AddListener(type, low);
        center.AddListener(type, high, 5);
        // The same delegate added a second time still yields only one "high" entry below.
        center.AddListener(type, high, 9);
        center.AddGlobalListener(type, m => heard.Add("global"), 99);
        new MessageEvent(type, this, "c", new Dictionary<string, object> { ["steps"] = 3 }) { reply = d => replied = d }.Send();
        // The priority 5 and 9 listener runs before the default-priority one, and the global
        // listener runs after both despite its priority 99.
        Assert.Equal(new[] { "high 3", "low c", "global" }, heard);
        // The reply delegate set on the event receives what a listener passes to m.reply.
        Assert.Equal("ok", replied);

        heard.Clear();
        center.RemoveListener(type, high);
        MessageEvent.SendMsg(type, "x");
        center.RemoveAllListener();
        MessageEvent.SendMsg(type, "y");
        // After RemoveListener only low and global hear "x"; after RemoveAllListener only the
        // global listener hears "y", so global listeners are not removed by it.
        Assert.Equal(new[] { "low x", "global", "global" }, heard);
        // A message with an empty type throws.
        Assert.ThrowsAny<Exception>(() => new MessageEvent(""));
    }

    [Fact]
    public void AListenerSendingAnotherMessageLeavesTheOtherListenersTheirTurn()
    {
        var type = "test." + Guid.NewGuid();
        var heard = new List<string>();
        // Priority 1 puts this listener ahead of the default-priority "second".
        MessageCenter.Instance.AddListener(type, m => { heard.Add("first"); MessageEvent.SendMsg(type + ".inner"); }, 1);
        MessageCenter.Instance.AddListener(type + ".inner", m => heard.Add("inner"));
        MessageCenter.Instance.AddListener(type, m => heard.Add("second"));
        MessageEvent.SendMsg(type);
        // The inner message is delivered inside the first listener's call, and the outer dispatch
        // then still reaches "second".
        Assert.Equal(new[] { "first", "inner", "second" }, heard);
    }

    // Coroutines and the main loop

    [Fact]
    public void DelayDoActionRunsOnlyOnceItsDelayHasPassed()
    {
        int runs = 0;
        CoroutineController.Instance.DelayDoAction(0.5f, () => runs++);
        Host.Seconds(0.4f);
        Assert.Equal(0, runs);
        // Not run at 0.4 s; run once by 0.6 s, and never repeated afterwards.
        Host.Seconds(0.2f);
        Assert.Equal(1, runs);
        Host.Seconds(1f);
        Assert.Equal(1, runs);
    }

    [Fact]
    public void CreatedCoroutineCanBePausedResumedAndStopped()
    {
        int steps = 0;
        IEnumerator Count() { while (true) { steps++; yield return null; } }
        bool finished = false;
        var info = CoroutineController.CreateCoroutine(Count());
        info.onFinished += () => finished = true;
        info.Start();
        Host.Frames(2);
        // Start runs the first step at once, then each frame adds one: 1 plus 2 frames gives 3.
        Assert.Equal(3, steps);
        info.Pause();
        Host.Frames(3);
        Assert.Equal(3, steps);
        info.Unpause();
        Host.Frames(1);
        Assert.Equal(4, steps);
        // Start on a coroutine that is already running returns null.
        Assert.Null(info.Start());
        info.Stop();
        Host.Frames(2);
        Assert.Equal(4, steps);
        // Stop ends it, fires onFinished and clears isRunning, so no further steps occur.
        Assert.True(finished && !info.isRunning);
        Assert.Null(CoroutineController.CreateCoroutine(null));
    }

    [Fact]
    public void MainLoopRunsWorkQueuedFromAnotherThreadOnTheNextFrame()
    {
        // Init comes before any dispatch so the queue is pumped by each frame.
        MainLoop.Init();
        int ranOn = 0;
        var worker = new Thread(() => MainLoop.DispatchMainQueue(() => ranOn = Environment.CurrentManagedThreadId));
        worker.Start();
        worker.Join();
        // The worker has finished, but the queued action has not run yet.
        Assert.Equal(0, ranOn);
        Host.Frames(1);
        // The next frame runs the queued action on the thread that advances frames, not on the
        // worker.
        Assert.Equal(Environment.CurrentManagedThreadId, ranOn);
    }

    // Files, JSON and the language table

    [Fact]
    public void FileAndJsonHelpersWriteAndReadBack()
    {
        var file = Path.Combine(temp, "table.json");
        Assert.True(JsonHelper.ToJsonFile(new[] { new LanguageTableInfo { id = 3, english = "Steps" } }, file));
        Assert.Equal("Steps", JsonHelper.ToObjectWithPath<LanguageTableInfo[]>(file)[0].english);
        Assert.Equal(File.ReadAllText(file), FileHelper.ReadText(file, FileHelper.LoadType.IO));
        Assert.True(FileHelper.WriteText("hi", file));
        Assert.Equal(new byte[] { (byte)'h', (byte)'i' }, FileHelper.ReadBytes(file, FileHelper.LoadType.IO));
        // The Resource load type reads by Resources path; the language table's JSON holds an
        // "english" key.
        Assert.Contains("\"english\"", FileHelper.ReadText("StreamFile/Word", FileHelper.LoadType.Resource));
    }

    [Fact]
    public void FileAndJsonHelpersAnswerNullOrFalseForWhatIsMissingOrEmpty()
    {
        var missing = Path.Combine(temp, "none", "table.json");
        var empty = Path.Combine(temp, "empty.txt");
        Assert.Equal((null, null), (FileHelper.ReadText(missing, FileHelper.LoadType.IO), FileHelper.ReadBytes("No/Such", FileHelper.LoadType.Resource)));
        // WriteText returns false for a folder that does not exist and for empty text, and the
        // empty text creates no file.
        Assert.False(FileHelper.WriteText("x", missing) || FileHelper.WriteText("", empty) || File.Exists(empty));
        Assert.Null(JsonHelper.ToObjectWithPath<LanguageTableInfo>(missing));
        Assert.False(JsonHelper.ToJsonFile(null, Path.Combine(temp, "null.json")));
        // Malformed JSON is not caught: LitJson's exception reaches the caller.
        Assert.Throws<LitJson.JsonException>(() => JsonHelper.ToObject<LanguageTableInfo>("{not json"));
    }

    [Fact]
    public void LanguageTableGivesTheTextInTheChosenLanguage()
    {
        var data = DataMgr.Instance;
        // The language choice is a field of the singleton, and each lookup reads it at call time.
        data.languageType = DataMgr.LanguageType.CHINESE;
        Assert.Equal("步数", data.GetMultiLanguage(3));
        data.languageType = DataMgr.LanguageType.ENGLISH;
        // An unknown id yields an empty string rather than null.
        Assert.Equal(("Steps", ""), (data.GetMultiLanguage(3), data.GetMultiLanguage(999)));
    }

    // Game system

    [Fact]
    public void GameSystemStopsGameTimeWhileTheAppIsInTheBackground()
    {
        // Loads scene 0 and runs a frame so the scene's GameSystem exists for
        // InstanceNotAutoCreate.
        Host.LoadNow(0);
        Host.Frames(1);
        var system = GameSystem.InstanceNotAutoCreate;
        var heard = new List<string>();
        system.onApplicationPauseCallback += p => heard.Add("app " + p);
        system.onPauseGame += () => heard.Add("pause");
        system.onResumeGame += () => heard.Add("resume");
        int scaled = 0, real = 0;
        CoroutineController.Instance.DelayDoAction(0.2f, () => scaled++);
        // The second delay counts real time, so it keeps running while game time is stopped.
        CoroutineController.Instance.DelayDoAction(0.2f, true, () => real++);

        Host.ApplicationPause(true);
        // A repeated pause reaches the pause callback again but raises onPauseGame only once.
        Host.ApplicationPause(true);
        Host.Seconds(0.5f);
        // At time scale 0 the scaled delay waits while the real-time one fires.
        Assert.Equal((0f, 0, 1), (Time.timeScale, scaled, real));
        Host.ApplicationPause(false);
        Host.Seconds(0.5f);
        // Returning to the foreground restores scale 1, and the scaled delay then fires.
        Assert.Equal((1f, 1), (Time.timeScale, scaled));
        Assert.Equal(new[] { "app True", "pause", "app True", "app False", "resume" }, heard);
        Assert.Equal(60, Application.targetFrameRate);
        // GetSystem keeps one LevelSystem and returns it on each call.
        Assert.Same(AppSystem.GetSystem<LevelSystem>(), AppSystem.GetSystem<LevelSystem>());
    }

    // UI helpers

    [Fact]
    public void UIToolsOrderCanvasesFindChildrenAndAddOneBackgroundMask()
    {
        var root = UIRoot();
        var window = Child(root.gameObject, "Window", 9);
        var a = Child(window, "A", 20);
        var b = Child(a, "B", 5);
        // Root canvas, then Window at 9, A at 20, B at 5, and Deep with no canvas.
        var deep = Child(b, "Deep");
        Assert.Same(root.transform, UITools.FindUIRoot(deep));
        Assert.Same(deep.transform, UITools.FindDeepChild(window, "Deep"));
        // false picks the canvas with the lowest order (B at 5), true the highest (A at 20).
        Assert.Equal((b, a), (UITools.GetPanelDepthMaxMin(window, false), UITools.GetPanelDepthMaxMin(window, true)));
        UITools.SetTargetMinPanelDepth(window, 100);
        // Orders are reassigned by rank from 100: B 5 becomes 100, Window 9 becomes 101, A 20
        // becomes 102, rather than each being shifted by the same offset.
        Assert.Equal(new[] { 101, 102, 100 }, new[] { window, a, b }.Select(g => g.GetComponent<Canvas>().sortingOrder));
        Assert.Equal(102, UITools.GetTargetMaxPanelDepth(window, true));
        UITools.SetLayer(window.transform, "UI");
        // SetLayer reaches every descendant, down to Deep.
        Assert.Equal(LayerMask.NameToLayer("UI"), deep.layer);

        var bg = UITools.AddBgColliderToTarget(window, false, out var isNew, 0.6f);
        // The new mask goes under the lowest-order canvas B at sibling index 0, with image alpha
        // 0.6.
        Assert.Equal((true, b.transform, 0, 0.6f), (isNew, bg.transform.parent, bg.transform.GetSiblingIndex(), bg.GetComponent<Image>().color.a));
        // A second call returns the existing mask with isNew false, so only one mask is ever
        // added.
        Assert.Equal((bg, false), (UITools.AddBgColliderToTarget(window, true, out isNew, 0f), isNew));
        Assert.Same(a.GetOrAddComponent<CanvasGroup>(), a.transform.GetOrAddComponent<CanvasGroup>());
        // A null target yields null and -1.
        Assert.Equal((null, -1), (UITools.GetPanelDepthMaxMin(null, true), UITools.GetTargetMaxPanelDepth(null, true)));
    }

    [Fact]
    public void WithNoUIRootAndALoneRootCanvasTheUIRootComesFromItsPrefab()
    {
        new GameObject("Loose", typeof(RectTransform), typeof(Canvas));
        // A loose root canvas outside a "UI Root" is not adopted; the manager's root comes from
        // its prefab, whose parent is named "UI Root".
        Assert.Equal("UI Root", UIManager.Instance.Root.transform.parent.name);
    }

    [Theory]
    [InlineData(1440, 1080, 133.333f, 100f)]
    [InlineData(2400, 1080, 100f, 125f)]
    [InlineData(1920, 1080, 100f, 100f)]
    public void ScreenAdaptScalesLengthsOnlyWhereTheScreenIsNarrowerOrFlatterThanTheDesign(int width, int height, float fromHeight, float fromWidth)
    {
        // 1920x1080 gives 100 both ways. At 1440x1080 the narrower aspect scales height lengths by
        // 1.778/1.333, so 100 becomes 133.333; at 2400x1080 width lengths scale by 2400/1920, so
        // 100 becomes 125.
        Host.Configure(width: width, height: height);
        Assert.Equal(fromHeight, ScreenAdaptUtil.LengthFromHeight(100f), 3);
        Assert.Equal(fromWidth, ScreenAdaptUtil.LengthFromWidth(100f), 3);
        // The int overload rounds, so 133.333 becomes 133.
        Assert.Equal(Mathf.RoundToInt(fromHeight), ScreenAdaptUtil.LengthFromHeight(100));
    }

    [Fact]
    public void UIHelperTakesSpritesFromItsAtlasAndNumbersFromText()
    {
        // The atlas file lists one sprite name per line.
        Write(Res("UIPrefabs/Atlas/GameMainWindowAtlas.spriteatlas"), "Star\nLock\n");
        Assert.Equal("Star(Clone)", UIHelper.GetSprite("Star").name);
        Assert.Null(UIHelper.GetSprite("Nope"));
        // The other atlas types have no file, so every lookup in them returns null.
        Assert.All(new[] { UIHelper.AtlasType.Maps, UIHelper.AtlasType.MansChoosed, UIHelper.AtlasType.MansNormal }, atlas => Assert.Null(UIHelper.GetSprite("Star", atlas)));
        // GetFloat reads the leading number of "12.5kg" and answers 0 for "." and null.
        Assert.Equal((12.5f, 0f, 0f), (UIHelper.GetFloat("12.5kg"), UIHelper.GetFloat("."), UIHelper.GetFloat(null)));
    }

    [Fact]
    public void UIGrayGraysItsGraphicWithTheSharedShaderWhileOnAndEnabled()
    {
        var image = new GameObject("Icon", typeof(Image)).GetComponent<Image>();
        var gray = image.gameObject.AddComponent<UIGray>();
        var material = image.material;
        Assert.Equal("Game/UI/UIGray", material.shader.name);
        gray.useGray = false;
        // Turning gray off, or disabling the component, swaps the gray material out.
        Assert.NotSame(material, image.material);
        gray.useGray = true;
        gray.enabled = false;
        Assert.NotSame(material, image.material);
        gray.enabled = true;
        // Enabling restores the very same material instance.
        Assert.Same(material, image.material);
        // A second UIGray receives the same material object, so the gray material is shared.
        Assert.Same(material, new GameObject("Other", typeof(Image), typeof(UIGray)).GetComponent<Image>().material);
    }

    [Theory]
    [InlineData(1080, 1920, 0f, 5.4f)]
    [InlineData(2400, 1080, 1f, 19.2f * 0.5f * 0.45f)]
    public void CameraSizeAdjustFitsTheDesignBackgroundAndMatchesTheCanvas(int width, int height, float match, float size)
    {
        Host.Configure(width: width, height: height);
        var canvas = UIRoot();
        var cam = new GameObject("BGCamera", typeof(Camera), typeof(CameraSizeAdjust)).GetComponent<Camera>();
        // One frame lets CameraSizeAdjust run. Portrait 1080x1920 expects match 0 and size 5.4;
        // landscape 2400x1080 expects match 1 and size 4.32.
        Host.Frames(1);
        Assert.Equal(match, canvas.GetComponent<CanvasScaler>().matchWidthOrHeight);
        Assert.Equal(size, cam.orthographicSize, 4);
    }

    [Fact]
    public void CustomMaskSetsTheClipRectangleOnItsOwnMaterial()
    {
        Host.Configure(width: 1920, height: 1080);
        var renderer = new GameObject("Mask", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        var shared = new Material((Shader)null);
        renderer.sharedMaterial = shared;
        renderer.gameObject.AddComponent<CustomMask>().MaskAlpha = 0.4f;
        Host.Frames(1);
        var m = renderer.material;
        Assert.NotSame(shared, m);
        // The mask writes to renderer.material, an instance copy, so the shared material never
        // gains _Alpha.
        Assert.False(shared.HasProperty("_Alpha"));
        Assert.Equal((0.4f, 1920f / 1080f), (m.GetFloat("_Alpha"), m.GetFloat("_Aspect")));
        // The first clip value is divided by screen width and the other three by screen height.
        Assert.True(m.GetVector("_ClipParams") == new Vector4(800f / 1920, 500f / 1080, 250f / 1080, 150f / 1080));
    }

    [Fact]
    public void SealEffectMovesEachVertexOntoItsTransformWhileActive()
    {
        var go = new GameObject("Seal", typeof(Image));
        var seal = go.AddComponent<SealEffect>();
        seal.pos = Enumerable.Range(0, 3).Select(i => Child(go, "P" + i).transform).ToList();
        // Each child Pi sits at (i, 2i, 0), so vertex 2 should land on (2, 4, 0).
        for (int i = 0; i < 3; i++) seal.pos[i].localPosition = new Vector3(i, 2 * i, 0);
        VertexHelper Mesh() { var vh = new VertexHelper(); for (int i = 0; i < 3; i++) vh.AddVert(new Vector3(9, 9, 9), Color.white, Vector4.zero); return vh; }
        Vector3 At(VertexHelper vh, int i) { var v = new UIVertex(); vh.PopulateUIVertex(ref v, i); return v.position; }

        var mesh = Mesh();
        seal.ModifyMesh(mesh);
        Assert.True(At(mesh, 2) == new Vector3(2, 4, 0));
        seal.enabled = false;
        mesh = Mesh();
        seal.ModifyMesh(mesh);
        // While disabled, ModifyMesh leaves the vertex at (9, 9, 9).
        Assert.True(At(mesh, 2) == new Vector3(9, 9, 9));
    }

    [Fact]
    public void MyInputModuleKeepsThePressThroughADragAndPlayerCtrIgnoresTouchesOverUI()
    {
        new GameObject("EventSystem", typeof(EventSystem), typeof(MyInputModule));
        var list = new GameObject("List", typeof(TestDragProbe));
        var drag = list.GetComponent<TestDragProbe>();
        var button = Child(list, "Button");
        var press = button.AddComponent<TestPressProbe>();
        var level = new GameObject("LevelCtr").AddComponent<LevelCtr>();
        level.enabled = false;
        level.mainCam = new GameObject("Cam", typeof(Camera)).GetComponent<Camera>();
        level.levelStepsUsed = -1;
        // With the player in control, touches that miss the UI are reported through
        // GameResponse.onPressDown.
        new GameObject("PlayerCtr").AddComponent<PlayerCtr>().isInControl = true;
        var downs = new List<Vector2>();
        Action<Vector2> onDown = downs.Add;
        Singleton<GameResponse>.Instance.onPressDown += onDown;
        // The finally block removes the handler from the singleton so later facts do not feed
        // downs.
        try
        {
            Host.SetTouches(new Touch(0, new Vector2(100, 100), TouchPhase.Began));
            Host.PressUI(button);
            Host.Frames(1);
            Assert.True(MyInputModule.instance.IsPointerOverGameObject(0));
            // A touch that begins on the button is reported as over UI, with the button as the
            // current object.
            Assert.Same(button, MyInputModule.instance.GetCurrenObj(0));
            Host.SetTouches(new Touch(0, new Vector2(100, 160), TouchPhase.Moved));
            Host.Frames(1);
            Assert.Equal(new[] { "begin", "drag" }, drag.events);
            // Moving 60 pixels hands the touch to the list's drag, while the button has had only
            // its down.
            Assert.Equal(new[] { "down" }, press.events);
            Host.ReleaseUI();
            // Release sends up to the button but no click, and end to the list.
            Assert.Equal(new[] { "down", "up" }, press.events);
            Assert.Equal("end", drag.events.Last());
            // No down reached the game, because the touch began over UI.
            Assert.Empty(downs);

            Host.SetTouches(new Touch(0, new Vector2(300, 300), TouchPhase.Began));
            Host.Frames(1);
            Assert.False(MyInputModule.instance.IsPointerOverGameObject(0));
            // A touch over no UI object reaches onPressDown with its position.
            Assert.Equal(new[] { new Vector2(300, 300) }, downs);
        }
        finally { Singleton<GameResponse>.Instance.onPressDown -= onDown; }
    }

    [Fact]
    public void FpsCountsFramesOverRealTimeEvenWhenGameTimeIsStopped()
    {
        // Asking for scale -1 leaves Time.timeScale at 0, as checked below.
        GameSystem.Instance.SetTimeScale(-1);
        var fps = new GameObject("FPS").AddComponent<FPS>();
        fps.timeInterval = 0.45f;
        Host.Frames(5, 0.125f);
        Assert.Equal(0f, Time.timeScale);
        // The reading counts real time despite scale 0, and DrawGUI returns the label text with
        // one decimal.
        Assert.Equal(new[] { "FPS: 10.0" }, Host.DrawGUI());
    }
}
