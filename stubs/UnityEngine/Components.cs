// Stand-in for Unity's built-in components and assets (audio, camera, particles, 2D colliders, text mesh, textures, Android bridge); not Unity's code. Nothing here draws or plays.
namespace UnityEngine {
    public class AudioClip : Object {
    }

    public class AudioSource : Behaviour {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        internal bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; }
    }

    public static class AudioListener {
        public static float volume { get; set; } = 1;
    }

    public class Camera : Behaviour {
        public Color backgroundColor { get; set; }
        public float orthographicSize { get; set; } = 5;
    }

    public class ParticleSystem : Component {
        public void Play(bool withChildren) {
        }
    }

    public class TextMesh : Component {
        public string text { get; set; }
    }

    public class TextAsset : Object {
        public string text { get; internal set; }
    }

    public enum TextureWrapMode { Repeat, Clamp }

    public enum FilterMode { Point, Trilinear }

    public class Texture : Object {
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; }
    }

    // Blank: there are no pixels.
    public class Texture2D : Texture {
        internal Texture2D() {
        }
    }

    // Contacts: see Engine.Contacts. A box is axis-aligned and a circle round, both centred on the
    // object's world position; scale and offsets are ignored.
    public class Collider2D : Behaviour {
    }

    public class BoxCollider2D : Collider2D {
        public Vector2 size { get; set; } = new Vector2(1, 1);
    }

    public class CircleCollider2D : Collider2D {
        public float radius { get; set; } = 0.5f;
    }

    // The engine only sends trigger contacts, so this is never created.
    public class Collision2D {
        public GameObject gameObject { get; internal set; }
    }

    // A device with no other packages installed: every object call gives a blank object, 0 or "".
    public class AndroidJavaObject {
        internal AndroidJavaObject() {
        }

        static T Blank<T>() {
            if (typeof(T) == typeof(AndroidJavaObject)) {
                return (T)(object)new AndroidJavaObject();
            }
            return typeof(T) == typeof(string) ? (T)(object)"" : default(T);
        }

        public T Call<T>(string methodName, params object[] args) { return Blank<T>(); }
        public T Get<T>(string fieldName) { return Blank<T>(); }
        public T GetStatic<T>(string fieldName) { return Blank<T>(); }
    }

    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) {
        }
    }
}
