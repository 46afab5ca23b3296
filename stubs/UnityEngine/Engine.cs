// Stand-in for the Unity player's frame loop (messages, coroutines, 2D contacts, deferred Destroy); not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;

namespace UnityEngine {
    internal static class Engine {
        internal static int frameCount;
        internal static readonly List<GameObject> objects = new List<GameObject>();   // in creation order
        static readonly List<Component> components = new List<Component>();          // in creation order
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Routine> routines = new List<Routine>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        class Routine {
            public MonoBehaviour owner;
            public IEnumerator it;
            public int frame;      // the frame it last yielded in
            public double until;   // scaled time a WaitForSeconds ends
        }

        // The start: the settings and the layer matrix are read; the world is empty.
        internal static void Reset() {
            Application.ReadSettings();
            ignoredLayers = Resources.ReadLayerMatrix();
        }

        // Frames for that much unscaled time.
        internal static void Run(float seconds) {
            int frames = (int)Math.Round(seconds / Time.unscaledDeltaTime);
            for (int i = 0; i < frames; i++) {
                Frame();
            }
        }

        // One frame of 1/60 s: Start, Update, coroutines, contacts, destroy queue.
        internal static void Frame() {
            frameCount++;
            Time.time += Time.deltaTime;
            MonoBehaviour[] live = components.OfType<MonoBehaviour>().ToArray();
            foreach (MonoBehaviour b in live) {
                if (!b.started && b.enabled && !b.destroyed) {
                    b.started = true;
                    Call(b, "Start", null);
                }
            }
            foreach (MonoBehaviour b in live) {
                if (b.started && b.enabled && !b.destroyed) {
                    Call(b, "Update", null);
                }
            }
            Coroutines();
            Contacts();
            DestroyQueued();
            Input.EndFrame();
        }

        // e.g. ("OnApplicationPause", true) to every script of every object.
        internal static void SendToAll(string message, object arg) {
            foreach (Component c in components.ToArray()) {
                if (!c.destroyed) {
                    Call(c, message, arg);
                }
            }
        }

        internal static Type FindType(string name) {
            if (!types.TryGetValue(name, out Type t)) {
                t = Search(name) ?? Search("UnityEngine." + name) ?? throw new TypeLoadException("No class " + name);
                types[name] = t;
            }
            return t;
        }

        static Type Search(string fullName) {
            // The game's assemblies are those loaded beside this one.
            return AssemblyLoadContext.GetLoadContext(typeof(Engine).Assembly).Assemblies.Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
        }

        // Constructs a component on the object; no messages yet.
        internal static Component Create(GameObject go, Type type) {
            try {
                Component c = (Component)Activator.CreateInstance(type, true);
                Attach(go, c);
                return c;
            } catch (TargetInvocationException e) {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(e.InnerException);
                throw;
            }
        }

        internal static void Attach(GameObject go, Component c) {
            c.gameObject = go;
            go.components.Add(c);
            components.Add(c);
        }

        // Awake, then OnEnable if enabled.
        internal static void Awaken(Component c) {
            Call(c, "Awake", null);
            if (c is Behaviour b) {
                b.awake = true;
                if (b.enabled) {
                    Call(c, "OnEnable", null);
                }
            }
        }

        // Calls the script's method of that name (the most derived one, public or not, taking the
        // argument or nothing). An exception is logged, not thrown. False if there is no such method.
        internal static bool Call(Component c, string name, object arg) {
            MethodInfo m = c is MonoBehaviour ? Find(c.GetType(), name, arg) : null;
            if (m == null) {
                return false;
            }
            try {
                m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
            } catch (Exception e) {
                Debug.LogException(e);
            }
            return true;
        }

        static MethodInfo Find(Type type, string name, object arg) {
            if (!methods.TryGetValue((type, name), out MethodInfo[] ms)) {
                ms = new MethodInfo[0];
                for (Type t = type; t != typeof(MonoBehaviour) && ms.Length == 0; t = t.BaseType) {
                    ms = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1).ToArray();
                }
                methods[(type, name)] = ms;
            }
            // With an argument, the method that takes it, else one without parameters.
            return ms.FirstOrDefault(m => arg != null && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(arg))
                ?? ms.FirstOrDefault(m => m.GetParameters().Length == 0);
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator it) {
            Routine r = new Routine { owner = owner, it = it };
            if (Step(r)) {
                routines.Add(r);
            }
        }

        // Runs to the next yield; false when finished (or failed).
        static bool Step(Routine r) {
            try {
                if (!r.it.MoveNext()) {
                    return false;
                }
            } catch (Exception e) {
                Debug.LogException(e);
                return false;
            }
            r.frame = frameCount;
            r.until = r.it.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
            return true;
        }

        // null waits a frame, WaitForSeconds scaled time, WWW until done. A destroyed owner ends it.
        static void Coroutines() {
            foreach (Routine r in routines.ToArray()) {
                object y = r.it.Current;
                bool ready = y is WWW w ? w.isDone : frameCount > r.frame && (!(y is WaitForSeconds) || Time.time + 1e-6 >= r.until);
                if (r.owner.destroyed || ready && !Step(r)) {
                    routines.Remove(r);
                }
            }
        }

        // OnTriggerEnter2D once when two colliders begin to overlap, to one of the two objects
        // (the first that has a receiver), never for layer pairs the matrix ignores.
        static void Contacts() {
            // Any enabled pair of colliders counts as a trigger contact here. Unity sends trigger
            // messages only when at least one collider is a trigger and at least one of the two
            // objects has a Rigidbody2D.
            List<Collider2D> cols = components.OfType<Collider2D>().Where(c => c.enabled && !c.gameObject.dying).ToList();
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++) {
                for (int j = i + 1; j < cols.Count; j++) {
                    Collider2D a = cols[i], b = cols[j];
                    if (a.gameObject == b.gameObject || ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer)) || !Overlap(a, b)) {
                        continue;
                    }
                    now.Add((a, b));
                    // Unity sends OnTriggerEnter2D to both objects. Here b hears of the contact
                    // only when no script on a has the method. No Stay or Exit message is ever
                    // sent, unlike Unity.
                    if (!touching.Contains((a, b)) && !a.gameObject.dying && !b.gameObject.dying
                        && !a.gameObject.Send("OnTriggerEnter2D", b)) {
                        b.gameObject.Send("OnTriggerEnter2D", a);
                    }
                }
            }
            touching = now;
        }

        static bool Overlap(Collider2D a, Collider2D b) {
            Vector2 pa = a.transform.position, pb = b.transform.position;
            if (a is BoxCollider2D ba && b is BoxCollider2D bb) {
                return Math.Abs(pa.x - pb.x) < (ba.size.x + bb.size.x) / 2 && Math.Abs(pa.y - pb.y) < (ba.size.y + bb.size.y) / 2;
            }
            if (a is CircleCollider2D ca && b is CircleCollider2D cb) {
                return (pa - pb).sqrMagnitude < (ca.radius + cb.radius) * (ca.radius + cb.radius);
            }
            return a is BoxCollider2D ? BoxCircle((BoxCollider2D)a, b as CircleCollider2D) : BoxCircle(b as BoxCollider2D, a as CircleCollider2D);
        }

        static bool BoxCircle(BoxCollider2D box, CircleCollider2D circle) {
            if (box == null || circle == null) {
                return false;
            }
            Vector2 pb = box.transform.position, pc = circle.transform.position;
            Vector2 nearest = new Vector2(Mathf.Clamp(pc.x, pb.x - box.size.x / 2, pb.x + box.size.x / 2),
                Mathf.Clamp(pc.y, pb.y - box.size.y / 2, pb.y + box.size.y / 2));
            return (pc - nearest).sqrMagnitude < circle.radius * circle.radius;
        }

        internal static void Destroy(Object obj) {
            if (obj != null && !obj.dying) {
                obj.dying = true;
                destroyQueue.Add(obj);
            }
        }

        // OnDisable, then OnDestroy, for the object's scripts and those of everything below it.
        static void DestroyQueued() {
            while (destroyQueue.Count > 0) {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (o.destroyed) {
                    continue;
                }
                GameObject go = o as GameObject;
                List<Component> dead = go != null ? go.transform.Tree().SelectMany(t => t.gameObject.components).ToList()
                    : o is Component ? new List<Component> { (Component)o } : new List<Component>();
                foreach (Component c in dead) {
                    if (c is Behaviour b && b.enabled && b.awake) {
                        Call(c, "OnDisable", null);
                    }
                }
                foreach (Component c in dead) {
                    Call(c, "OnDestroy", null);
                }
                if (go != null && go.transform.parent != null) {
                    go.transform.parent.children.Remove(go.transform);
                } else if (o is Component) {
                    ((Component)o).gameObject.components.Remove((Component)o);
                }
                foreach (Component c in dead) {
                    c.destroyed = true;
                    c.gameObject.destroyed |= o is GameObject;
                }
                o.destroyed = true;
            }
            objects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
        }
    }
}
