using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game as the Player starts it, with fresh statics: the game, the stand-ins and the
/// Player are loaded anew into their own load context, and what the game prints is captured.
/// </summary>
public sealed class World : IDisposable {
    sealed class Context : AssemblyLoadContext {
        public Context() : base("world", true) {
        }

        /// <summary>
        /// Only the three game assemblies are loaded anew from the test directory; returning null
        /// for every other name lets the default context supply it, so framework types stay shared
        /// with the tests.
        /// </summary>
        protected override Assembly Load(AssemblyName name) {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return name.Name is "Stubs" or "Game" or "Player" ? LoadFromAssemblyPath(path) : null;
        }
    }

    readonly Context context = new Context();
    readonly StringWriter output = new StringWriter();
    readonly TextWriter previous = System.Console.Out;
    /// <summary>
    /// Length of the output already handed out by Log.
    /// </summary>
    int read;

    public readonly string DataPath;

    public World(string dataPath = null, bool development = false, string screen = null, string webBase = null) {
        DataPath = dataPath ?? Directory.CreateTempSubdirectory("subrunner").FullName;
        // These variables are process-wide, so each one is set, or cleared with null, on every
        // construction; otherwise a value from an earlier World would leak into this one.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
        Environment.SetEnvironmentVariable("UNITY_SCREEN", screen);
        Environment.SetEnvironmentVariable("UNITY_PLATFORM", null);
        Environment.SetEnvironmentVariable("UNITY_WWW_BASE", webBase);
        foreach (string name in new[] { "Stubs", "Game", "Player" }) {
            context.LoadFromAssemblyName(new AssemblyName(name));
        }
        System.Console.SetOut(output);
        if (development) {
            // Set before Boot so the flags are in place when the game starts.
            Set("Data", "distribution", false);
            Set("Data", "console", true);
        }
        Call("Scene", "Boot");
    }

    public Type Type(string name) {
        // Looks the name up as given and then under "UnityEngine."; nested types use "+", as in
        // "Webrequest+RequestResponseDelegate". First throws when no loaded assembly has the type.
        return context.Assemblies.Select(a => a.GetType(name) ?? a.GetType("UnityEngine." + name)).First(t => t != null);
    }

    public object Call(string type, string method, params object[] args) {
        // Only static methods of any visibility are found; an overloaded name makes GetMethod
        // throw rather than choose one.
        return Type(type).GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, args);
    }

    public object Get(string type, string member) {
        Type t = Type(type);
        const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        FieldInfo field = t.GetField(member, flags);
        // A field of that name wins over a property.
        return field != null ? field.GetValue(null) : t.GetProperty(member, flags).GetValue(null);
    }

    public void Set(string type, string field, object value) {
        Type(type).GetField(field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
    }

    /// <summary>A data path whose PlayerPrefs file holds the given JSON.</summary>
    public static string Prefs(string json) {
        string path = Directory.CreateTempSubdirectory("subrunner").FullName;
        File.WriteAllText(Path.Combine(path, "playerprefs.json"), json);
        return path;
    }

    /// <summary>A field or property of o or of a base class, public or not.</summary>
    public static object Member(object o, string name) {
        // DeclaredOnly with the walk up BaseType is what finds private members declared in base
        // classes, which a plain lookup on the derived type would miss; at each level a field is
        // tried before a property.
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = o.GetType(); t != null; t = t.BaseType) {
            FieldInfo f = t.GetField(name, flags);
            if (f != null) {
                return f.GetValue(o);
            }
            PropertyInfo p = t.GetProperty(name, flags);
            if (p != null) {
                return p.GetValue(o);
            }
        }
        throw new MissingMemberException(name);
    }

    public static int Count(string text, string what) {
        // The text is escaped, so "what" is counted literally.
        return Regex.Matches(text, Regex.Escape(what)).Count;
    }

    /// <summary>Main.Instance.Profile.Dictionary.</summary>
    public Dictionary<string, object> Profile {
        get { return (Dictionary<string, object>)Member(Member(Get("Main", "Instance"), "Profile"), "Dictionary"); }
    }

    /// <summary>Main.Instance.SendJsonRequest(action, json, d), where d hands status, text and JSON to callback.</summary>
    public void SendJsonRequest(string action, string json, Action<object, string, object> callback) {
        // The delegate type lives in the fresh context and cannot be named at compile time, so a
        // matching delegate is compiled from an expression that forwards its three arguments to
        // callback, boxing the first to object.
        Type type = Type("Webrequest+RequestResponseDelegate");
        ParameterExpression[] args = type.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
        Delegate d = Expression.Lambda(type, Expression.Invoke(Expression.Constant(callback), Expression.Convert(args[0], typeof(object)), args[1], args[2]), args).Compile();
        object main = Get("Main", "Instance");
        main.GetType().GetMethod("SendJsonRequest").Invoke(main, new object[] { action, json, d });
    }

    /// <summary>Runs Player commands, one a line, and returns what was printed meanwhile.</summary>
    public string Do(params string[] commands) {
        foreach (string command in commands) {
            Call("Commands", "Execute", command);
        }
        return Log();
    }

    /// <summary>What was printed since the last call.</summary>
    public string Log() {
        string all = output.ToString();
        // For example, with 30 characters printed and read at 12, this returns the last 18 and
        // moves read to 30.
        string news = all.Substring(read);
        read = all.Length;
        return news;
    }

    public string All {
        get { return output.ToString(); }
    }

    public void Dispose() {
        // The console is restored first so nothing prints into a writer whose world is gone; the
        // unload completes only once nothing still references the context's types.
        System.Console.SetOut(previous);
        context.Unload();
    }
}
