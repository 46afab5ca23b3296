// Stand-in for Unity's Resources and prefab instantiation: files under <program folder>/Resources; prefabs are JSON; not Unity's code.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine {
    public static class Resources {
        static string Root { get { return Path.Combine(System.AppContext.BaseDirectory, "Resources"); } }

        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        // Read once, then the same asset each time, as Unity does.
        public static Object Load(string path) {
            if (!loaded.TryGetValue(path, out Object asset)) {
                asset = Read(path);
                loaded[path] = asset;
            }
            return asset;
        }

        // The file path.<ext>; the extension decides what it gives. No file gives null.
        static Object Read(string path) {
            string dir = Path.Combine(Root, Path.GetDirectoryName(path));
            string name = Path.GetFileName(path);
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name) : null;
            switch (file == null ? null : Path.GetExtension(file)) {
                case ".prefab":
                    return new GameObject(name, Prefab.Read(file));
                case ".txt":
                case ".json":
                case ".tsv":
                    return new TextAsset { name = name, text = File.ReadAllText(file) };
                // Audio files give an AudioClip and a .png gives a Texture2D that hold only the
                // name, because the file itself is never read; Unity imports the file's samples or
                // pixels into the asset.
                case ".wav":
                case ".ogg":
                case ".mp3":
                    return new AudioClip { name = name };
                case ".png":
                    return new Texture2D { name = name };
                // Any other extension gives null here, whereas Unity also loads other text files,
                // such as .bytes, .xml or .csv, as a TextAsset.
                default:
                    return null;
            }
        }

        public static T Load<T>(string path) where T : Object {
            return Load(path) as T;
        }

        /// <summary>
        /// The body is empty, so nothing is freed and the object stays cached in loaded, where the
        /// next Load returns the same instance. Unity instead unloads the asset's data from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) {
        }

        // Pairs of layers that never touch, from Physics2DSettings.json ({ "ignore": [[8,9], ...] }).
        internal static HashSet<(int, int)> ReadLayerMatrix() {
            HashSet<(int, int)> ignore = new HashSet<(int, int)>();
            string file = Path.Combine(Root, "Physics2DSettings.json");
            if (File.Exists(file)) {
                foreach (JsonElement p in Prefab.Read(file).GetProperty("ignore").EnumerateArray()) {
                    ignore.Add((p[0].GetInt32(), p[1].GetInt32()));
                    ignore.Add((p[1].GetInt32(), p[0].GetInt32()));
                }
            }
            return ignore;
        }
    }

    // Builds object trees from prefab JSON (format in the team contract).
    internal static class Prefab {
        internal static JsonElement Read(string file) {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file))) {
                return doc.RootElement.Clone();
            }
        }

        // Builds a fresh tree from a template, lets `place` position the root, then sends Awake and
        // OnEnable to every component, parents first.
        internal static GameObject Instantiate(Object original, System.Action<Transform> place) {
            GameObject template = original as GameObject;
            if (template == null || template.prefab == null) {
                throw new System.ArgumentException("The Object you want to instantiate is null or not a prefab.");
            }
            List<Component> created = new List<Component>();
            GameObject go = Build(template.prefab.Value, null, created);
            go.name += "(Clone)";
            if (place != null) {
                place(go.transform);
            }
            foreach (Component c in created) {
                Engine.Awaken(c);
            }
            return go;
        }

        static GameObject Build(JsonElement e, Transform parent, List<Component> created) {
            JsonElement d = e;
            if (e.TryGetProperty("prefab", out JsonElement p)) {
                d = ((GameObject)Resources.Load(p.GetString())).prefab.Value;
            }
            JsonElement v;
            GameObject go = new GameObject(Get(e, d, "name", out v) ? v.GetString() : "GameObject");
            if (Get(e, d, "tag", out v)) {
                go.tag = v.GetString();
            }
            if (Get(e, d, "layer", out v)) {
                go.layer = v.GetInt32();
            }
            go.transform.parent = parent;
            if (Get(e, d, "position", out v)) {
                go.transform.localPosition = (Vector3)Value(v, typeof(Vector3));
            }
            if (d.TryGetProperty("components", out v)) {
                foreach (JsonElement ce in v.EnumerateArray()) {
                    Component c = Engine.Create(go, Engine.FindType(ce.GetProperty("type").GetString()));
                    if (ce.TryGetProperty("fields", out JsonElement fields)) {
                        foreach (JsonProperty f in fields.EnumerateObject()) {
                            SetMember(c, f.Name, f.Value);
                        }
                    }
                    created.Add(c);
                }
            }
            if (d.TryGetProperty("children", out v)) {
                foreach (JsonElement child in v.EnumerateArray()) {
                    Build(child, go.transform, created);
                }
            }
            return go;
        }

        // A value from the element itself, else from the prefab it names.
        static bool Get(JsonElement e, JsonElement d, string key, out JsonElement v) {
            return e.TryGetProperty(key, out v) || d.TryGetProperty(key, out v);
        }

        static void SetMember(object target, string name, JsonElement json) {
            System.Type t = target.GetType();
            System.Reflection.FieldInfo field = t.GetField(name);
            if (field != null) {
                field.SetValue(target, Value(json, field.FieldType));
                return;
            }
            System.Reflection.PropertyInfo prop = t.GetProperty(name) ?? throw new System.MissingMemberException(t.Name, name);
            prop.SetValue(target, Value(json, prop.PropertyType));
        }

        static object Value(JsonElement v, System.Type t) {
            if (t == typeof(string)) {
                return v.GetString();
            }
            if (t == typeof(bool)) {
                return v.GetBoolean();
            }
            if (t.IsEnum) {
                return System.Enum.Parse(t, v.GetString());
            }
            if (t == typeof(string[])) {
                return v.EnumerateArray().Select(s => s.GetString()).ToArray();
            }
            if (v.ValueKind != JsonValueKind.Array) {
                return System.Convert.ChangeType(v.GetDouble(), t);
            }
            float[] n = v.EnumerateArray().Select(x => x.GetSingle()).ToArray();
            if (t == typeof(Vector2)) {
                return new Vector2(n[0], n[1]);
            }
            if (t == typeof(Vector3)) {
                return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0);
            }
            if (t == typeof(Rect)) {
                return new Rect(n[0], n[1], n[2], n[3]);
            }
            return new Color(n[0], n[1], n[2], n[3]);
        }
    }
}
