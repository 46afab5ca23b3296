// Stand-in for Unity's Object, GameObject, Component, Behaviour and MonoBehaviour; not Unity's code.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine {
    public class Object {
        internal bool destroyed;   // destroyed objects compare equal to null
        internal bool dying;       // Destroy was called; it takes effect at the end of the frame
        string _name;

        public virtual string name {
            get { return _name; }
            set { _name = value; }
        }

        public static bool operator ==(Object a, Object b) {
            bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) {
            return !(a == b);
        }

        public override bool Equals(object o) {
            return base.Equals(o);
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        public override string ToString() {
            return name + " (" + GetType().FullName + ")";
        }

        public static void Destroy(Object obj) {
            Engine.Destroy(obj);
        }

        public static Object Instantiate(Object original) {
            return Prefab.Instantiate(original, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            return Prefab.Instantiate(original, t => {
                t.position = position;
                t.rotation = rotation;
            });
        }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal JsonElement? prefab;   // set on templates returned by Resources.Load

        public GameObject() : this("New Game Object") {
        }

        public GameObject(string name) {
            this.name = name;
            Engine.objects.Add(this);
            transform = new Transform();
            Engine.Attach(this, transform);
        }

        internal GameObject(string name, JsonElement prefab) {
            this.name = name;
            this.prefab = prefab;
        }

        public Transform transform { get; private set; }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

        public T AddComponent<T>() where T : Component {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(string className) {
            return AddComponent(Engine.FindType(className));
        }

        internal Component AddComponent(System.Type type) {
            Component c = Engine.Create(this, type);
            Engine.Awaken(c);
            return c;
        }

        public T GetComponent<T>() where T : Component {
            return (T)GetComponent(typeof(T));
        }

        public Component GetComponent(System.Type type) {
            foreach (Component c in components) {
                if (type.IsInstanceOfType(c)) {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(string type) {
            foreach (Component c in components) {
                if (c.GetType().Name == type) {
                    return c;
                }
            }
            return null;
        }

        public void SendMessage(string methodName) {
            SendMessage(methodName, null);
        }

        public void SendMessage(string methodName, object value) {
            if (!Send(methodName, value)) {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // Calls the method on every script of the object; false when none has it.
        internal bool Send(string methodName, object value) {
            bool received = false;
            foreach (Component c in components.ToArray()) {
                received |= Engine.Call(c, methodName, value);
            }
            return received;
        }

        /// <summary>
        /// An undefined tag gives null in this stub, unlike Unity, which throws when the tag is not
        /// defined in the project.
        /// </summary>
        public static GameObject FindWithTag(string tag) {
            foreach (GameObject go in Engine.objects) {
                if (go.tag == tag && !go.destroyed) {
                    return go;
                }
            }
            return null;
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() where T : Component {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(System.Type type) {
            return gameObject.GetComponent(type);
        }

        // The components of type T on this object and every object below it, this object first.
        public T[] GetComponentsInChildren<T>() where T : Component {
            List<T> found = new List<T>();
            foreach (Transform t in transform.Tree()) {
                foreach (Component c in t.gameObject.components) {
                    if (c is T) {
                        found.Add((T)c);
                    }
                }
            }
            return found.ToArray();
        }

        public void SendMessage(string methodName) {
            gameObject.SendMessage(methodName, null);
        }

        public void SendMessage(string methodName, object value) {
            gameObject.SendMessage(methodName, value);
        }
    }

    public class Behaviour : Component {
        bool _enabled = true;
        internal bool awake;

        // Switching a script on or off sends OnEnable / OnDisable, as in Unity.
        public bool enabled {
            get { return _enabled; }
            set {
                if (_enabled == value) {
                    return;
                }
                _enabled = value;
                if (awake) {
                    Engine.Call(this, value ? "OnEnable" : "OnDisable", null);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) {
            Engine.StartCoroutine(this, routine);
            // The returned Coroutine is not tied to the routine. A coroutine that yields it waits
            // only one frame here, while in Unity it waits until that routine finishes.
            return new Coroutine();
        }
    }

    public class ScriptableObject : Object {
    }

    public class YieldInstruction {
    }

    public sealed class Coroutine : YieldInstruction {
        internal Coroutine() {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : System.Attribute {
        public RequireComponent(System.Type requiredComponent) {
        }
    }
}

namespace UnityEngine.SocialPlatforms {
    // Only the namespace is used (a `using` in MainMenuPage.cs).
    internal static class NamespacePlaceholder {
    }
}
