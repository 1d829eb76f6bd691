// Stand-in for the Unity engine's Resources: a prefab is a view, a plain JSON file Resources/<path>.json built into objects;
// text assets are files; art with no file is a blank placeholder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public partial class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    public partial class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static partial class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv" };

        public static string Root { get { return Path.Combine(Application.dataPath, "Resources"); } }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            if (cache.TryGetValue(key, out Object cached) && cached) return cached;
            Object asset = LoadUncached(path, type);
            if (asset != null) cache[key] = asset;
            return asset;
        }
        /// <summary>
        /// The load finishes before the request is returned, and the request reports done at once,
        /// unlike Unity, which loads in the background.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest { asset = Load<T>(path) }; }
        public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { asset = Load(path) }; }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            // Only a folder gives results here; a path that names a single asset gives an empty
            // array, unlike Unity, which then returns that asset.
            return Directory.GetFiles(dir).Select(f => Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)))).Where(a => a != null).Distinct().ToArray();
        }
        /// <summary>
        /// Goes through FindObjectsOfType, so inactive objects and assets are left out, unlike
        /// Unity, whose FindObjectsOfTypeAll includes both.
        /// </summary>
        public static Object[] FindObjectsOfTypeAll(Type type) { return Object.FindObjectsOfType(type); }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Object.FindObjectsOfType<T>(); }
        /// <summary>
        /// Nothing is unloaded here; the operation returned is already done.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
        /// <summary>
        /// An empty body, unlike Unity, which unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object asset) { }

        static Object LoadUncached(string path, Type type)
        {
            string file = Path.Combine(Root, path);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (!File.Exists(file + ".json")) return null;
                var so = ScriptableObject.CreateInstance(type);
                Newtonsoft.Json.JsonConvert.PopulateObject(File.ReadAllText(file + ".json"), so);
                so.name = Path.GetFileName(path);
                return so;
            }
            if (type == typeof(TextAsset))
            {
                string f = textExtensions.Select(e => file + e).FirstOrDefault(File.Exists);
                return f == null ? null : new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileName(path) };
            }
            if (type == typeof(Material) && File.Exists(file + ".json"))
            {
                // A material asset: its members as a view's component holds them (a texture names its resource path).
                var material = (Material)Placeholder(path, type);
                foreach (var m in JObject.Parse(File.ReadAllText(file + ".json"))) ViewLoader.SetMember(material, m.Key, m.Value, null);
                return material;
            }
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (!File.Exists(file + ".json")) return type == typeof(Object) ? Load(path, path.Split('/').Contains("Materials") ? typeof(Material) : typeof(Texture2D)) : null; // the same asset as a typed load
                GameObject prefab = ViewLoader.Build(JObject.Parse(File.ReadAllText(file + ".json")));
                return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : prefab;
            }
            // A type with no file yields a blank asset rather than null, unlike Unity, where
            // Resources.Load returns null for a missing path.
            return Placeholder(path, type);
        }

        /// <summary>Missing art: a blank asset of the asked type, named after its path.</summary>
        internal static Object Placeholder(string path, Type type)
        {
            Object builtin = GetBuiltinResource(type, path);
            if (builtin != null) return builtin;
            if (type.IsAbstract) type = typeof(Texture2D);
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = Path.GetFileName(path);
            return asset;
        }
    }

    /// <summary>Builds objects from a view: {"name", "active", "layer", "tag", "components": {Type: {member: value}}, "children": [...]}.
    /// A member that points at an object names its path from the view's root ("" is the root); one that holds art names its resource path.</summary>
    public static partial class ViewLoader
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        public static GameObject Build(JObject view)
        {
            bool was = SceneRegistry.building;
            SceneRegistry.building = true;
            try
            {
                var pending = new List<Action>();
                GameObject root = Create(view, null, pending);
                foreach (Action a in pending) a();
                return root;
            }
            finally { SceneRegistry.building = was; }
        }

        static GameObject Create(JObject view, GameObject root, List<Action> pending)
        {
            var go = new GameObject((string)view["name"] ?? "GameObject");
            root = root ?? go;
            if (view["active"] != null) go.activeSelfFlag = (bool)view["active"];
            if (view["layer"] != null) go.layer = (int)view["layer"];
            if (view["tag"] != null) go.tag = (string)view["tag"];
            if (view["components"] is JObject comps)
            {
                foreach (var pair in comps)
                {
                    Type t = FindType(pair.Key) ?? throw new ArgumentException("View " + root.name + ": no component type " + pair.Key);
                    Component c = go.AddComponent(t);
                    GameObject r = root;
                    if (pair.Value is JObject members)
                        pending.Add(() => { foreach (var m in members) SetMember(c, m.Key, m.Value, r); });
                }
            }
            if (view["children"] is JArray children)
                foreach (JObject child in children)
                    Create(child, root, pending).transform.SetParentInternal(go.transform);
            return go;
        }

        public static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type t)) return t;
            var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } });
            t = all.FirstOrDefault(x => x.FullName == name) ?? all.Where(x => x.Name == name && typeof(Object).IsAssignableFrom(x)).OrderBy(x => x.Namespace == null ? 0 : x.Namespace.StartsWith("UnityEngine") ? 1 : 2).FirstOrDefault();
            if (t != null) types[name] = t;
            return t;
        }

        internal static void SetMember(object target, string member, JToken value, GameObject root)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                PropertyInfo p = t.GetProperty(member, flags);
                if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType, root)); return; }
                FieldInfo f = t.GetField(member, flags);
                if (f != null) { f.SetValue(target, Convert(value, f.FieldType, root)); return; }
            }
            throw new ArgumentException("View " + root.name + ": " + target.GetType().Name + " has no member " + member);
        }

        static object Convert(JToken value, Type type, GameObject root)
        {
            if (value.Type == JTokenType.Null) return null;
            if (typeof(Object).IsAssignableFrom(type)) return Resolve((string)value, type, root);
            if (typeof(Events.UnityEventBase).IsAssignableFrom(type) && value is JArray calls) return PersistentCalls(calls, type, root);
            if (type.IsArray && value is JArray arr)
            {
                Type e = type.GetElementType();
                var a = Array.CreateInstance(e, arr.Count);
                for (int i = 0; i < arr.Count; i++) a.SetValue(Convert(arr[i], e, root), i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && value is JArray items)
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JToken item in items) list.Add(Convert(item, type.GetGenericArguments()[0], root));
                return list;
            }
            return value.ToObject(type);
        }

        static Object Resolve(string path, Type type, GameObject root)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                Transform t = string.IsNullOrEmpty(path) || path == "." ? root.transform : root.transform.Find(path);
                if (t == null) throw new ArgumentException("View " + root.name + ": no object at " + path);
                return type == typeof(GameObject) ? (Object)t.gameObject : t.GetComponent(type);
            }
            return Resources.Load(path, type);
        }
    }
}
