// Stand-in for the Unity engine's player loop and services: the frame step (Time, FixedUpdate, Start,
// Update, coroutines, LateUpdate, end-of-frame destroys and scene loads), Input fed by the host,
// Screen, Application, PlayerPrefs kept in a JSON file, Debug on standard error, LayerMask and tags
// from ProjectSettings/TagManager.json, SceneManager with scene builders that the host registers.
// No rendering, no physics simulation, no sound device, no real device input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The host's part (what the Unity player and its devices would do); stand-in only.</summary>
    public static partial class Host
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        static int? pendingScene;
        static float fixedAccumulator;
        internal static bool loading;

        /// <summary>Every exception that reached the engine from a script, logged or not, as a player log would keep them.</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();
        /// <summary>Raised once a frame after the Update messages (tweens hook it).</summary>
        public static event Action Updated;
        /// <summary>Raised by Reset, after every object is destroyed (stand-ins clear their statics).</summary>
        public static event Action Resetting;

        internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed).ToArray();
        internal static void Track(GameObject go) => objects.Add(go);
        internal static void Register(MonoBehaviour mb) => behaviours.Add(mb);

        /// <summary>Sets where the game's data is (Application.dataPath), where PlayerPrefs and saves go, the screen and the platform.</summary>
        public static void Configure(string dataPath = null, string persistentDataPath = null, int width = 0, int height = 0, RuntimePlatform? platform = null)
        {
            if (dataPath != null) Application.dataPath = dataPath.Replace('\\', '/').TrimEnd('/');
            if (persistentDataPath != null) { Application.persistentDataPath = persistentDataPath.Replace('\\', '/').TrimEnd('/'); PlayerPrefs.Reload(); }
            if (width > 0) Screen.width = width;
            if (height > 0) Screen.height = height;
            if (platform.HasValue) Application.platform = platform.Value;
        }

        /// <summary>Registers the builder of a scene: it creates the scene's root objects, as loading the scene would.</summary>
        public static void RegisterScene(int buildIndex, string name, Action build) => scenes[buildIndex] = (name, build);

        /// <summary>Runs a builder as a scene load does: Awake and OnEnable run once every object it made is in place.</summary>
        public static void Build(Action build)
        {
            int first = objects.Count;
            bool was = loading;
            loading = true;
            try { build(); } finally { loading = was; }
            if (was) return;
            foreach (var go in objects.Skip(first).ToArray())
                if (!go.destroyed && go.activeInHierarchy) WakeObject(go);
        }

        /// <summary>Awake (once) and OnEnable; switched back on, an awake behaviour gets OnEnable again.</summary>
        internal static void WakeObject(GameObject go, bool again = false)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (mb.awoken && !again || mb.destroyed || !go.activeInHierarchy) continue;
                mb.Wake();
                if (mb.enabled && !mb.destroyed && go.activeInHierarchy) mb.Call("OnEnable");
            }
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (go.destroyed) return;
            if (active) WakeObject(go, true);
            else
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.awoken && mb.enabled) mb.Call("OnDisable");
                    mb.StopAllCoroutines();
                }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, active);
        }

        static MonoBehaviour[] Running() => behaviours.Where(b => !b.destroyed && b.isActiveAndEnabled).ToArray();

        /// <summary>Advances one frame of dt seconds (real time; scaled by Time.timeScale for game time).</summary>
        public static void Step(float dt = 1f / 60f)
        {
            behaviours.RemoveAll(b => b.destroyed);
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            Time.realtimeSinceStartup += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.timeSinceLevelLoad += Time.deltaTime;
            Input.BeginFrame();

            fixedAccumulator += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            // At most eight fixed steps run per frame here, and any backlog beyond one step is
            // dropped: with dt 0.5 and fixedDeltaTime 0.02, eight FixedUpdates run and the 0.34
            // left over is discarded, whereas Unity limits the catch-up through
            // Time.maximumDeltaTime.
            for (int i = 0; i < 8 && fixedAccumulator >= Time.fixedDeltaTime; i++)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (var mb in Running()) if (mb.started && mb.isActiveAndEnabled) mb.Call("FixedUpdate");
            }
            if (fixedAccumulator > Time.fixedDeltaTime) fixedAccumulator = 0;
            Time.deltaTime = frameDelta;

            foreach (var mb in Running())
                if (!mb.started && mb.isActiveAndEnabled) { mb.started = true; mb.Call("Start"); }
            foreach (var mb in Running()) if (mb.started && mb.isActiveAndEnabled) mb.Call("Update");
            foreach (var mb in behaviours.ToArray())
            {
                foreach (var c in mb.coroutines.ToArray()) c.Tick();
                mb.coroutines.RemoveAll(c => c.done);
            }
            Updated?.Invoke();
            foreach (var mb in Running()) if (mb.started && mb.isActiveAndEnabled) mb.Call("LateUpdate");
            EndOfFrame();
        }

        /// <summary>Advances n frames.</summary>
        public static void Frames(int n, float dt = 1f / 60f) { for (int i = 0; i < n; i++) Step(dt); }

        /// <summary>Advances frames until the given real seconds have passed.</summary>
        public static void Seconds(float seconds, float dt = 1f / 60f) => Frames(Mathf.CeilToInt(seconds / dt - 1e-4f), dt);

        static void EndOfFrame()
        {
            foreach (var d in pendingDestroy.Where(d => d.at <= Time.time).ToArray())
            {
                pendingDestroy.Remove(d);
                if (d.obj) DestroyNow(d.obj);
            }
            if (pendingScene is int index) { pendingScene = null; LoadNow(index); }
        }

        internal static void ScheduleDestroy(Object obj, float delay) => pendingDestroy.Add((obj, Time.time + delay));

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    DestroyTree(go);
                    go.transform.parentValue?.children.Remove(go.transform);
                    go.transform.parentValue = null;
                    break;
                case Transform _:
                    Debug.LogError("Can't destroy Transform component. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    c.gameObject?.components.Remove(c);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void DestroyTree(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (var c in go.components.ToArray()) DestroyComponent(c);
            go.destroyed = true;
            objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
            {
                if (mb.isActiveAndEnabled) mb.Call("OnDisable");
                mb.Call("OnDestroy");
                mb.StopAllCoroutines();
            }
            c.destroyed = true;
        }

        internal static void RequestScene(int index)
        {
            if (!scenes.ContainsKey(index)) { Debug.LogError("Scene with build index " + index + " is not registered by the host"); return; }
            pendingScene = index;
        }
        internal static int SceneIndex(string name) => scenes.Where(s => s.Value.name == name).Select(s => s.Key).DefaultIfEmpty(-1).First();

        /// <summary>Loads a registered scene now, as the end of a frame would.</summary>
        public static void LoadNow(int index)
        {
            foreach (var go in Live().Where(g => g.transform.parent == null && !g.keepOnLoad)) DestroyNow(go);
            pendingDestroy.RemoveAll(d => !d.obj);
            var old = SceneManager.active;
            SceneManager.active = new Scene(index, scenes[index].name);
            Time.timeSinceLevelLoad = 0;
            Build(scenes[index].build);
            SceneManager.Raise(old, SceneManager.active);
        }

        /// <summary>Delivers an engine message (e.g. OnTriggerEnter2D with its Collider2D) to every script on the receiver.</summary>
        public static void SendMessage(GameObject receiver, string message, object arg = null) => receiver.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);

        /// <summary>The touches that the next frames see (empty for none).</summary>
        public static void SetTouches(params Touch[] touches) => Input.touches = touches;
        /// <summary>Presses a key for the next frame.</summary>
        public static void PressKey(KeyCode key) => Input.pressed.Add(key);
        /// <summary>Moves the mouse and sets its left button.</summary>
        public static void SetMouse(Vector3 position, bool leftButtonDown) { Input.mousePosition = position; Input.mouseWanted = leftButtonDown; }

        /// <summary>The player quits: every object is destroyed, its OnDisable and OnDestroy run.</summary>
        public static void Quit() { foreach (var go in Live().Where(g => g.transform.parent == null)) DestroyNow(go); }

        /// <summary>Destroys every object, clears pending work and resets time, for a fresh start.</summary>
        public static void Reset()
        {
            // Objects get only OnDisable and OnDestroy; no OnApplicationQuit message is sent
            // first, unlike a Unity player that is quitting.
            Quit();
            objects.Clear();
            behaviours.Clear();
            pendingDestroy.Clear();
            pendingScene = null;
            exceptions.Clear();
            fixedAccumulator = 0;
            SceneManager.active = default;
            Time.timeScale = 1; Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = Time.timeSinceLevelLoad = 0;
            Input.touches = new Touch[0];
            Input.pressed.Clear();
            Resources.cache.Clear();
            Debug.unityLogger.logEnabled = true;
            Resetting?.Invoke();
        }
    }

    public static class Time
    {
        public static float time, deltaTime, unscaledDeltaTime, unscaledTime, realtimeSinceStartup, timeSinceLevelLoad;
        public static float timeScale = 1f, fixedDeltaTime = 0.02f;
        public static int frameCount;
    }

    public interface ILogger { bool logEnabled { get; set; } }
    class Logger : ILogger { public bool logEnabled { get; set; } = true; }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger();
        static void Write(string kind, object message)
        {
            if (unityLogger.logEnabled) Console.Error.WriteLine(kind + (message == null ? "Null" : message.ToString()));
        }
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args));
        public static void LogException(Exception exception) { Host.exceptions.Add(exception); Write("Exception: ", exception); }
        /// <summary>
        /// Draws nothing here; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f) { }
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public static string dataPath { get; internal set; } = Path.Combine(AppContext.BaseDirectory, "Assets").Replace('\\', '/');
        public static string persistentDataPath { get; internal set; } = Path.Combine(AppContext.BaseDirectory, "persistent").Replace('\\', '/');
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
        public static string version { get; set; } = "1.0";
        public static bool isPlaying => true;
        /// <summary>
        /// Stored only: frames advance by the dt passed to Step, whereas Unity paces its frames
        /// toward this rate.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>The last URL the game asked to open (nothing is opened here).</summary>
        public static string lastOpenedURL { get; private set; }
        public static void OpenURL(string url) => lastOpenedURL = url;
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
    }

    public enum CursorLockMode { None, Locked }
    public static class Cursor { public static CursorLockMode lockState { get; set; } }
    public static class SystemInfo { public static string operatingSystem => Environment.OSVersion.ToString(); }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId;
        public Vector2 position, rawPosition, deltaPosition;
        public TouchPhase phase;
        public int tapCount;
        public float deltaTime;
        public Touch(int fingerId, Vector2 position, TouchPhase phase, Vector2 deltaPosition = default)
        {
            this.fingerId = fingerId; this.position = rawPosition = position; this.phase = phase; this.deltaPosition = deltaPosition;
            tapCount = 1; deltaTime = 0;
        }
    }
    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        internal static Touch[] touches = new Touch[0];
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static bool mouseWanted;
        static bool mouseHeld, mouseDown, mouseUp;
        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>
        /// Only button 0 is tracked, so any other button reads false here, while Unity also reports
        /// the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        internal static void BeginFrame()
        {
            down.Clear(); down.UnionWith(pressed); pressed.Clear();
            mouseDown = mouseWanted && !mouseHeld; mouseUp = !mouseWanted && mouseHeld; mouseHeld = mouseWanted;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
                return values;
            }
        }
        internal static void Reload() => values = null;
        /// <summary>
        /// Every set writes the whole file at once here; Unity keeps changes in memory and writes
        /// them on Save or when the application quits.
        /// </summary>
        static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void SetString(string key, string value) => Set(key, value);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static int NameToLayer(string layerName) => Array.IndexOf(ProjectSettings.Layers, layerName);
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    /// <summary>The project's tag and layer settings, read from ProjectSettings/TagManager.json beside Assets/.</summary>
    static class ProjectSettings
    {
        static string[] layers, tags;
        static void Read()
        {
            var file = Path.Combine(Path.GetDirectoryName(Application.dataPath), "ProjectSettings", "TagManager.json");
            layers = new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
            tags = new[] { "Untagged", "Respawn", "Finish", "EditorOnly", "MainCamera", "Player", "GameController" };
            if (!File.Exists(file)) return;
            using var doc = JsonDocument.Parse(File.ReadAllText(file));
            layers = doc.RootElement.GetProperty("layers").EnumerateArray().Select(e => e.GetString()).ToArray();
            tags = tags.Concat(doc.RootElement.GetProperty("tags").EnumerateArray().Select(e => e.GetString())).ToArray();
        }
        public static string[] Layers { get { if (layers == null) Read(); return layers; } }
        public static string[] Tags { get { if (tags == null) Read(); return tags; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public int buildIndex { get; }
        public string name { get; }
        public Scene(int buildIndex, string name) { this.buildIndex = buildIndex; this.name = name; }
    }

    public static class SceneManager
    {
        internal static Scene active;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene, Scene> activeSceneChanged;
        public static Scene GetActiveScene() => active;
        public static void LoadScene(int sceneBuildIndex) => Host.RequestScene(sceneBuildIndex);
        public static void LoadScene(string sceneName) => Host.RequestScene(Host.SceneIndex(sceneName));
        internal static void Raise(Scene old, Scene now)
        {
            activeSceneChanged?.Invoke(old, now);
            sceneLoaded?.Invoke(now, LoadSceneMode.Single);
        }
    }
}
