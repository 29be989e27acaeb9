// Stand-in for the Unity engine's asset side: Resources.Load from Application.dataPath/Resources
// (text assets from files, prefabs from the plain JSON prefab files described in the README, art as
// blank placeholder objects when a placeholder file of that name exists; LoadAsync finishes on the next
// frame step), and Instantiate as a deep copy of a GameObject tree with its serialized fields,
// references inside the copy remapped.
// No import pipeline, no binary asset formats, no real textures or sounds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml" };

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            if (cache.TryGetValue((path, type), out var cached) && cached) return cached;
            var full = Path.Combine(Application.dataPath, "Resources", path);
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var file = Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full)).OrderBy(f => f).ToArray();
            Object asset = null;
            foreach (var f in file) if ((asset = Make(f, type)) != null) break;
            if (asset != null) cache[(path, type)] = asset;
            return asset;
        }

        internal static Object Make(string file, Type type)
        {
            var ext = Path.GetExtension(file).ToLowerInvariant();
            var name = Path.GetFileNameWithoutExtension(file);
            if (ext == ".prefab")
            {
                if (!type.IsAssignableFrom(typeof(GameObject)) && !typeof(Component).IsAssignableFrom(type)) return null;
                var prefab = Prefab.Load(File.ReadAllText(file), name);
                return type.IsAssignableFrom(typeof(GameObject)) ? prefab : prefab.GetComponent(type);
            }
            if (textExtensions.Contains(ext))
            {
                if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
                return TextAsset.FromBytes(File.ReadAllBytes(file), name);
            }
            if (type == typeof(Object) || type.IsAbstract)
                type = ext switch
                {
                    ".png" or ".jpg" => typeof(Texture2D),
                    ".wav" or ".mp3" or ".ogg" => typeof(AudioClip),
                    ".spriteatlas" => typeof(U2D.SpriteAtlas),
                    ".mat" => typeof(Material),
                    ".shader" => typeof(Shader),
                    ".physicsmaterial2d" => typeof(PhysicsMaterial2D),
                    _ => null,
                };
            if (type == null || type.IsAbstract) return null;
            var placeholder = type == typeof(U2D.SpriteAtlas)
                ? U2D.SpriteAtlas.FromNames(name, File.ReadAllLines(file).Where(l => l.Trim() != "").ToArray())
                : (Object)Activator.CreateInstance(type, true);
            placeholder.name = name;
            return placeholder;
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        // As in the player, an asynchronous load is never done in the frame that asks for it: it
        // finishes during the next frame step, after the Update messages.
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest();
            Action finish = null;
            finish = () => { Host.Updated -= finish; request.asset = Load(path, type); request.Finish(); };
            Host.Updated += finish;
            return request;
        }
        /// <summary>
        /// This only removes cache entries holding the object and accepts any object, so a later
        /// Load builds a new one; Unity instead refuses GameObjects and components with an error,
        /// and unloads the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { foreach (var k in cache.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToArray()) cache.Remove(k); }
    }

    /// <summary>Builds a prefab asset from its JSON file (format in the README).</summary>
    static class Prefab
    {
        static readonly JsonDocumentOptions options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };

        public static GameObject Load(string json, string name)
        {
            using var doc = JsonDocument.Parse(json, options);
            var fields = new List<(object target, JsonProperty value)>();
            GameObject root;
            Cloner.buildingAsset = true;
            try { root = Build(doc.RootElement, null, fields); }
            finally { Cloner.buildingAsset = false; }
            if (root.name == null) root.name = name;
            foreach (var (target, value) in fields) Values.SetMember(target, value.Name, value.Value, root);
            return root;
        }

        static GameObject Build(JsonElement e, Transform parent, List<(object, JsonProperty)> fields)
        {
            var comps = e.TryGetProperty("components", out var cs) ? cs.EnumerateArray().ToArray() : new JsonElement[0];
            bool rect = comps.Any(c => c.GetProperty("type").GetString() == "RectTransform");
            var go = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : null, rect ? typeof(RectTransform) : typeof(Transform));
            if (parent != null) { go.transform.parentValue = parent; parent.children.Add(go.transform); }
            if (e.TryGetProperty("active", out var a)) go.activeSelfValue = a.GetBoolean();
            if (e.TryGetProperty("tag", out var tag)) go.tag = tag.GetString();
            if (e.TryGetProperty("layer", out var layer)) go.layer = layer.ValueKind == JsonValueKind.Number ? layer.GetInt32() : LayerMask.NameToLayer(layer.GetString());
            if (e.TryGetProperty("position", out var p)) go.transform.localPosition = (Vector3)Values.Convert(p, typeof(Vector3), null);
            if (e.TryGetProperty("rotation", out var r)) go.transform.localRotation = Quaternion.Euler((Vector3)Values.Convert(r, typeof(Vector3), null));
            if (e.TryGetProperty("scale", out var s)) go.transform.localScale = (Vector3)Values.Convert(s, typeof(Vector3), null);
            foreach (var c in comps)
            {
                var typeName = c.GetProperty("type").GetString();
                var type = Values.FindType(typeName) ?? throw new Exception("Unknown component type " + typeName);
                var comp = typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AddComponent(type);
                foreach (var prop in c.EnumerateObject()) if (prop.Name != "type") fields.Add((comp, prop));
            }
            if (e.TryGetProperty("children", out var children))
                foreach (var child in children.EnumerateArray()) Build(child, go.transform, fields);
            return go;
        }
    }

    /// <summary>Reads field values written as JSON, as the inspector would have set them.</summary>
    public static class Values
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var t)) return t;
            t = Search(name);
            // The player has every script assembly loaded; .NET loads them on first use, so load the ones not yet used.
            if (t == null && LoadReferences()) t = Search(name);
            return types[name] = t;
        }

        static Type Search(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.Where(x => x != null).ToArray(); } })
                .FirstOrDefault(x => x.FullName == name || x.Name == name && typeof(Object).IsAssignableFrom(x));

        static bool LoadReferences()
        {
            var loaded = AppDomain.CurrentDomain.GetAssemblies();
            var names = new HashSet<string>(loaded.Select(a => a.GetName().Name));
            var queue = new Queue<Assembly>(loaded.Where(a => !a.IsDynamic));
            bool any = false;
            while (queue.Count > 0)
                foreach (var r in queue.Dequeue().GetReferencedAssemblies())
                    if (!r.Name.StartsWith("System") && !r.Name.StartsWith("Microsoft") && names.Add(r.Name))
                        try { queue.Enqueue(Assembly.Load(r)); any = true; } catch (IOException) { }
            return any;
        }

        public static void SetMember(object target, string name, JsonElement value, GameObject root)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, All);
                if (f != null) { f.SetValue(target, Convert(value, f.FieldType, root)); return; }
                var p = t.GetProperty(name, All);
                if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType, root)); return; }
            }
            throw new Exception("No field or property " + name + " on " + target.GetType().Name);
        }

        static readonly Dictionary<Type, string[]> vectors = new Dictionary<Type, string[]>
        {
            [typeof(Vector2)] = new[] { "x", "y" }, [typeof(Vector3)] = new[] { "x", "y", "z" }, [typeof(Vector4)] = new[] { "x", "y", "z", "w" },
            [typeof(Color)] = new[] { "r", "g", "b", "a" }, [typeof(Rect)] = new[] { "x", "y", "width", "height" },
        };

        public static object Convert(JsonElement v, Type t, GameObject root)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.Number ? Enum.ToObject(t, v.GetInt32()) : Enum.Parse(t, v.GetString());
            if (t.IsPrimitive) return System.Convert.ChangeType(v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False ? v.GetBoolean() : v.ValueKind == JsonValueKind.String ? (object)v.GetString() : v.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
            if (t == typeof(LayerMask)) return (LayerMask)(v.ValueKind == JsonValueKind.Number ? v.GetInt32() : LayerMask.GetMask(v.EnumerateArray().Select(x => x.GetString()).ToArray()));
            if (t == typeof(Quaternion)) return Quaternion.Euler((Vector3)Convert(v, typeof(Vector3), root));
            if (vectors.TryGetValue(t, out var names))
            {
                object box = Activator.CreateInstance(t);
                if (t == typeof(Color)) t.GetField("a").SetValue(box, 1f);
                var items = v.EnumerateArray().ToArray();
                for (int i = 0; i < items.Length; i++) t.GetField(names[i]).SetValue(box, items[i].GetSingle());
                return box;
            }
            if (typeof(Object).IsAssignableFrom(t)) return Reference(v.GetString(), t, root);
            if (t.IsArray)
            {
                var items = v.EnumerateArray().ToArray();
                var array = Array.CreateInstance(t.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(Convert(items[i], t.GetElementType(), root), i);
                return array;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in v.EnumerateArray()) list.Add(Convert(item, t.GetGenericArguments()[0], root));
                return list;
            }
            var obj = Activator.CreateInstance(t, true);
            foreach (var prop in v.EnumerateObject()) SetMember(obj, prop.Name, prop.Value, root);
            return obj;
        }

        /// <summary>"res:Path" loads from Resources; otherwise a path inside the prefab ("" is its root), with an optional ":Component".</summary>
        static Object Reference(string s, Type t, GameObject root)
        {
            if (s.StartsWith("res:")) return Resources.Load(s.Substring(4), t);
            int colon = s.LastIndexOf(':');
            var compType = colon >= 0 ? FindType(s.Substring(colon + 1)) : null;
            var path = colon >= 0 ? s.Substring(0, colon) : s;
            var tr = path == "" || path == "." ? root.transform : root.transform.Find(path);
            if (tr == null) throw new Exception("No object at " + path + " in prefab " + root.name);
            if (compType != null) return tr.gameObject.GetComponent(compType);
            if (t == typeof(GameObject) || t == typeof(Object)) return tr.gameObject;
            return tr.gameObject.GetComponent(t);
        }
    }

    static class Cloner
    {
        internal static bool buildingAsset;
        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly HashSet<Assembly> standIns = new HashSet<Assembly> { typeof(Object).Assembly };
        static readonly HashSet<string> bookkeeping = new HashSet<string> { "m_GameObject", "awoken", "started", "coroutines", "parentValue", "children", "destroyed" };

        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays, bool deferWake = false)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            Object result;
            if (original is GameObject || original is Component)
            {
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                var srcGo = original as GameObject ?? ((Component)original).gameObject;
                var copy = CloneTree(srcGo, map);
                copy.name = srcGo.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
                result = (Object)map[original];
            }
            else
            {
                // This is a shallow member copy, so array, list and class fields stay shared with
                // the original. Unity copies a ScriptableObject's serialized fields into new
                // objects of their own.
                result = (Object)memberwiseClone.Invoke(original, null);
                result.destroyed = false;
                result.name = original.name + "(Clone)";
            }
            if (!deferWake) Wake(result);
            return result;
        }

        internal static void Wake(Object result)
        {
            var go = result as GameObject ?? (result as Component)?.gameObject;
            if (go != null && !go.isAsset && !Host.loading) WakeTree(go);
        }

        static void WakeTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            Host.WakeObject(go);
            foreach (var child in go.transform.children.ToArray()) WakeTree(child.gameObject);
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var pairs = new List<(object, object)>();
            var go = CloneObjects(src, map, pairs);
            foreach (var (from, to) in pairs) CopyFields(from, to, map, standIns.Contains(from.GetType().Assembly) || from is Transform);
            return go;
        }

        static GameObject CloneObjects(GameObject src, Dictionary<object, object> map, List<(object, object)> pairs)
        {
            bool was = buildingAsset;
            buildingAsset = false;
            var go = new GameObject(src.name, src.transform.GetType());
            buildingAsset = was;
            go.activeSelfValue = src.activeSelfValue;
            go.tag = src.tag;
            go.layer = src.layer;
            go.hideFlags = src.hideFlags;
            map[src] = go;
            map[src.transform] = go.transform;
            pairs.Add((src.transform, go.transform));
            foreach (var c in src.components)
            {
                // A component already marked destroyed on the source is left out of the copy. The
                // loop goes through src.components directly, so any component there that is not a
                // Transform is cloned.
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                go.components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in src.transform.children)
            {
                var cc = CloneObjects(child.gameObject, map, pairs);
                cc.transform.parentValue = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        static bool Serialized(FieldInfo f) =>
            !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && SerializableType(f.FieldType);

        static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract && !t.IsArray) return false;
            if (t.IsArray) return SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (t.IsGenericType) return false;
            return t.IsSerializable || t.IsValueType && standIns.Contains(t.Assembly);
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map, bool all)
        {
            for (var t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (bookkeeping.Contains(f.Name) && standIns.Contains(t.Assembly)) continue;
                    // Engine-side types and every Transform have all their fields copied, except
                    // delegates. Script types keep to what Serialized allows: public or
                    // [SerializeField] fields that are not readonly or [NonSerialized], and only
                    // of a type SerializableType accepts.
                    if (all ? typeof(Delegate).IsAssignableFrom(f.FieldType) : !Serialized(f)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map, all));
                }
        }

        static object Remap(object v, Dictionary<object, object> map, bool all)
        {
            switch (v)
            {
                // A null field stays null in the copy. Unity's serializer instead fills a null
                // field of a plain [Serializable] class with a new instance.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Delegate _: return null;
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || t.IsValueType && standIns.Contains(t.Assembly)) return v;
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array array)
            {
                var copy = Array.CreateInstance(t.GetElementType(), array.Length);
                map[v] = copy;
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map, all), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                map[v] = list;
                foreach (var item in (IList)v) list.Add(Remap(item, map, all));
                return list;
            }
            // The map records each copied class object before its fields are copied. So two fields
            // sharing one object still share one copy, and a cycle ends where it began. Unity's
            // serializer, without SerializeReference, gives each field its own separate copy.
            if (t.IsSerializable && !t.IsGenericType || t.IsValueType)
            {
                var copy = t.IsValueType ? v : Activator.CreateInstance(t, true);
                if (!t.IsValueType) map[v] = copy;
                CopyFields(v, copy, map, false);
                return copy;
            }
            // A generic type other than List, or a class without [Serializable], is returned as it
            // is. The clone then shares that object with the original.
            return v;
        }
    }
}
