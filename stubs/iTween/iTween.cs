// Stand-in for the iTween library (not iTween's code): a small tween component written from the game's calls.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Each call adds an iTween component to the target GameObject; it runs in its Update, so a tween
/// dies with its object, and Stop ends every tween on an object. Callbacks go by name through
/// SendMessage: onupdate (the value for ValueTo, nothing otherwise), then oncomplete at the end of
/// each pass (pingPong goes on until stopped).
/// </summary>
public class iTween : MonoBehaviour {
    public enum EaseType { linear, easeInCubic, easeOutSine, easeInOutSine, easeOutBounce, easeOutElastic }
    public enum LoopType { none, pingPong }

    enum Kind { Value, MoveTo, MoveAdd, ScaleTo, RotateBy, PunchPosition, PunchScale, AudioTo }

    Kind kind;
    Hashtable args;
    float time, delay, elapsed, value;
    EaseType ease;
    bool pingPong, ignoreTimeScale, begun, reverse, stopped;
    string onupdate, oncomplete;
    GameObject onupdatetarget, oncompletetarget;
    Vector3 start, end, applied;
    Quaternion startRotation;
    AudioSource source;

    public static Hashtable Hash(params object[] args) {
        Hashtable h = new Hashtable();
        // With an odd number of arguments the last key is dropped without notice and the table is
        // still returned; iTween itself logs an error and returns null.
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, Kind.Value, args); }
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.MoveTo, args); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.ScaleTo, args); }
    public static void RotateBy(GameObject target, Hashtable args) { Launch(target, Kind.RotateBy, args); }
    public static void PunchPosition(GameObject target, Hashtable args) { Launch(target, Kind.PunchPosition, args); }
    public static void PunchScale(GameObject target, Hashtable args) { Launch(target, Kind.PunchScale, args); }
    public static void AudioTo(GameObject target, Hashtable args) { Launch(target, Kind.AudioTo, args); }

    public static void MoveAdd(GameObject target, Vector3 amount, float time) {
        Launch(target, Kind.MoveAdd, Hash("amount", amount, "time", time));
    }

    public static void PunchPosition(GameObject target, Vector3 amount, float time) {
        Launch(target, Kind.PunchPosition, Hash("amount", amount, "time", time));
    }

    /// <summary>The pitch is not tweened (the stand-in's AudioSource has none).</summary>
    public static void AudioTo(GameObject target, float volume, float pitch, float time) {
        Launch(target, Kind.AudioTo, Hash("volume", volume, "time", time));
    }

    /// <summary>Ends every tween on the object at once; none of them calls back again.</summary>
    public static void Stop(GameObject target) {
        foreach (iTween tween in target.transform.GetComponentsInChildren<iTween>()) {
            if (tween.gameObject == target) tween.End();
        }
    }

    /// <summary>Moves current toward target by (target - current) * speed per second.</summary>
    public static float FloatUpdate(float currentValue, float targetValue, float speed) {
        return currentValue + (targetValue - currentValue) * speed * Time.deltaTime;
    }

    static void Launch(GameObject target, Kind kind, Hashtable args) {
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        tween.time = Number(args, "time", 1f);
        tween.delay = Number(args, "delay", 0f);
        // Without an easetype the tween runs linearly, whereas iTween's default ease is
        // easeOutExpo.
        tween.ease = args["easetype"] is EaseType ? (EaseType)args["easetype"] : EaseType.linear;
        tween.pingPong = args["looptype"] is LoopType && (LoopType)args["looptype"] == LoopType.pingPong;
        tween.ignoreTimeScale = args["ignoretimescale"] is bool && (bool)args["ignoretimescale"];
        tween.onupdate = args["onupdate"] as string;
        // Callbacks carry no argument except the ValueTo value, because oncompleteparams and
        // onupdateparams are never read; iTween passes them on to the receiver.
        tween.oncomplete = args["oncomplete"] as string;
        tween.onupdatetarget = args["onupdatetarget"] as GameObject ?? target;
        tween.oncompletetarget = args["oncompletetarget"] as GameObject ?? target;
    }

    static float Number(Hashtable args, string key, float otherwise) {
        return args[key] == null ? otherwise : Convert.ToSingle(args[key]);
    }

    void End() {
        stopped = true;
        Destroy(this);
    }

    /// <summary>Start values are taken when the tween begins, after its delay.</summary>
    void Begin() {
        Transform t = transform;
        switch (kind) {
            case Kind.Value:
                // Only numbers are tweened here. iTween's ValueTo also accepts Vector2, Vector3,
                // Color and Rect as from and to values, which Number cannot convert.
                start.x = Number(args, "from", 0f);
                end.x = Number(args, "to", 0f);
                break;
            case Kind.MoveTo:
                start = t.position;
                // Only the position key is read, and it is applied in world space. iTween's MoveTo
                // also reads x, y, z, islocal and path, which are ignored here.
                end = (Vector3)args["position"];
                break;
            case Kind.ScaleTo:
                start = t.localScale;
                end = (Vector3)args["scale"];
                break;
            case Kind.PunchScale:
                start = t.localScale;
                end = args["amount"] is Vector3 ? (Vector3)args["amount"]
                    : new Vector3(Number(args, "x", 0f), Number(args, "y", 0f), Number(args, "z", 0f));
                break;
            case Kind.AudioTo:
                source = GetComponent<AudioSource>();
                start.x = source.volume;
                end.x = Number(args, "volume", 1f);
                break;
            case Kind.RotateBy:
                startRotation = t.localRotation;
                end = (Vector3)args["amount"];
                break;
            default:
                end = (Vector3)args["amount"];
                break;
        }
    }

    void Update() {
        if (stopped) {
            return;
        }
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (delay > 0f) {
            delay -= dt;
            if (delay > 0f) {
                return;
            }
            dt = -delay;
        }
        if (!begun) {
            begun = true;
            Begin();
        }
        elapsed += dt;
        float done = time > 0f ? Math.Min(elapsed / time, 1f) : 1f;
        Apply(reverse ? 1f - done : done);
        if (onupdate != null && onupdatetarget != null) {
            if (kind == Kind.Value) {
                onupdatetarget.SendMessage(onupdate, value);
            } else {
                onupdatetarget.SendMessage(onupdate);
            }
        }
        if (done < 1f || stopped) {
            return;
        }
        if (oncomplete != null && oncompletetarget != null) {
            oncompletetarget.SendMessage(oncomplete);
        }
        if (stopped) {
            return;
        }
        if (pingPong) {
            reverse = !reverse;
            elapsed = 0f;
        } else {
            End();
        }
    }

    /// <summary>p runs 0..1 along the pass (1..0 on the way back of a pingPong).</summary>
    void Apply(float p) {
        Transform t = transform;
        float e = Ease(ease, p);
        switch (kind) {
            case Kind.Value:
                value = start.x + (end.x - start.x) * e;
                break;
            case Kind.MoveTo:
                t.position = start + (end - start) * e;
                break;
            case Kind.ScaleTo:
                t.localScale = start + (end - start) * e;
                break;
            case Kind.PunchScale:
                t.localScale = start + end * Punch(p);
                break;
            case Kind.AudioTo:
                source.volume = start.x + (end.x - start.x) * e;
                break;
            case Kind.RotateBy:
                t.localRotation = Multiply(startRotation, Quaternion.Euler(end * (360f * e)));
                break;
            default:
                // MoveAdd and PunchPosition add only their own change, so other motion still adds up.
                Vector3 offset = end * (kind == Kind.MoveAdd ? e : Punch(p));
                t.position = t.position + offset - applied;
                applied = offset;
                break;
        }
    }

    /// <summary>The quaternion product a * b.</summary>
    static Quaternion Multiply(Quaternion a, Quaternion b) {
        return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    /// <summary>A shake that dies away: 0 at both ends, first swing toward the amount.</summary>
    static float Punch(float p) {
        return p >= 1f ? 0f : (float)(Math.Sin(p * 4 * Math.PI) * Math.Exp(-5 * p));
    }

    static float Ease(EaseType type, float p) {
        switch (type) {
            case EaseType.easeInCubic:
                return p * p * p;
            case EaseType.easeOutSine:
                return (float)Math.Sin(p * Math.PI / 2);
            case EaseType.easeInOutSine:
                return (float)(1 - Math.Cos(p * Math.PI)) / 2f;
            case EaseType.easeOutBounce:
                return Bounce(p);
            case EaseType.easeOutElastic:
                return p <= 0f || p >= 1f ? p : (float)(Math.Pow(2, -10 * p) * Math.Sin((p * 10 - 0.75) * 2 * Math.PI / 3) + 1);
            default:
                return p;
        }
    }

    /// <summary>Falls to 1 and bounces three times, each bounce lower.</summary>
    static float Bounce(float p) {
        const float n = 7.5625f, d = 2.75f;
        if (p < 1f / d) return n * p * p;
        if (p < 2f / d) { p -= 1.5f / d; return n * p * p + 0.75f; }
        if (p < 2.5f / d) { p -= 2.25f / d; return n * p * p + 0.9375f; }
        p -= 2.625f / d;
        return n * p * p + 0.984375f;
    }
}
