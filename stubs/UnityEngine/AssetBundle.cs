// Stand-in for the Unity engine's asset bundles and WWW, in their plainest form: a bundle is a folder
// of asset files (the same files Resources.Load reads) under the streaming assets; the manifest bundle
// holds a text asset "AssetBundleManifest" with one line per bundle, "name: dependency, dependency".
// WWW only opens local file:// folders, at once. No bundle file format, no network, no compression.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        string folder;
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!Directory.Exists(path) || loaded.Any(b => b && b.folder == path)) return null;
            var bundle = new AssetBundle { folder = path, name = Path.GetFileName(path) };
            loaded.Add(bundle);
            return bundle;
        }

        string Find(string name)
        {
            name = Path.GetFileName(name).ToLowerInvariant();
            return Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileName(f).ToLowerInvariant() == name || Path.GetFileNameWithoutExtension(f).ToLowerInvariant() == name);
        }
        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        public Object LoadAsset(string name, Type type)
        {
            var file = Find(name);
            if (file == null) return null;
            if (Path.GetFileNameWithoutExtension(file) == "AssetBundleManifest" && type.IsAssignableFrom(typeof(AssetBundleManifest)))
                return new AssetBundleManifest(File.ReadAllLines(file)) { name = "AssetBundleManifest" };
            return Resources.Make(file, type);
        }
    }

    public class AssetBundleManifest : Object
    {
        readonly Dictionary<string, string[]> bundles = new Dictionary<string, string[]>();
        internal AssetBundleManifest(IEnumerable<string> lines)
        {
            foreach (var line in lines.Where(l => l.Contains(':')))
            {
                var parts = line.Split(':');
                bundles[parts[0].Trim()] = parts[1].Split(',').Select(d => d.Trim()).Where(d => d != "").ToArray();
            }
        }
        public string[] GetAllAssetBundles() => bundles.Keys.ToArray();
        public string[] GetDirectDependencies(string assetBundleName) => bundles.TryGetValue(assetBundleName, out var d) ? d : new string[0];
        public string[] GetAllDependencies(string assetBundleName)
        {
            var all = new List<string>();
            void Add(string b) { foreach (var d in GetDirectDependencies(b)) if (!all.Contains(d)) { all.Add(d); Add(d); } }
            Add(assetBundleName);
            return all.ToArray();
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string path;
        public WWW(string url)
        {
            this.url = url;
            path = url.StartsWith("file://") ? url.Substring(7) : url;
            if (!Directory.Exists(path) && !File.Exists(path)) error = "Couldn't open " + url;
        }
        public string url { get; }
        public string error { get; }
        /// <summary>
        /// Every request here is finished as soon as it is made, so a coroutine that yields it
        /// resumes at once, whereas Unity's WWW keeps waiting over frames until the download is
        /// done.
        /// </summary>
        public override bool keepWaiting => false;
        public AssetBundle assetBundle => error == null ? AssetBundle.LoadFromFile(path) : null;
        public void Dispose() { }
    }
}
