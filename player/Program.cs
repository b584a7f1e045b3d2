// The start: a console host that stands in for the engine's player — builds a scene, runs frames, hands in the user's input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// Main takes the scene name as its first argument and options after it, then feeds standard
    /// input line by line to Commands.Run until input ends, a command returns false or the engine
    /// asks to quit.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Both the default for new threads and the current thread use the invariant culture,
            // so parsing and printing numbers such as "1.5" behave the same under every machine
            // locale.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // With no scene name, the usage text lists the valid scenes. Exit code 2 marks a usage
            // error, the same code as an unknown scene below.
            if (args.Length == 0)
            {
                Console.WriteLine("usage: Player SCENE [--data DIR] [--editor]   SCENE: " + string.Join(", ", Scenes.Names));
                return 2;
            }
            string data = "data";
            // Options start at index 1 because index 0 is always the scene. A "--data" with no
            // value after it is skipped rather than read past the end.
            for (int i = 1; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else if (args[i] == "--editor") Application.editor = true;
            }
            // This is set before Scenes.Start, so anything the scene builds sees the full data
            // path. The default "data" resolves against the working directory.
            Application.dataPath = Path.GetFullPath(data);
            if (!Scenes.Start(args[0]))
            {
                Console.WriteLine("[player] unknown scene " + args[0] + "; scenes: " + string.Join(", ", Scenes.Names));
                return 2;
            }
            string line;
            // The quit flag is checked before each read, so a quit raised while a command's frames
            // run ends the loop without waiting for another line.
            while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
            {
                if (!Commands.Run(line)) break;
            }
            return 0;
        }
    }

    /// <summary>The player's commands: input for the next frames, and UI events as the UI kit hands them on.</summary>
    public static class Commands
    {
        /// <summary>Runs one command line; false ends the session.</summary>
        public static bool Run(string line)
        {
            // Everything from the first '#' on is dropped, which allows whole-line and trailing
            // comments; a '#' inside quotes is cut too, because this runs before splitting.
            int hash = line.IndexOf('#');
            if (hash >= 0) line = line.Substring(0, hash);
            string[] words = Words(line);
            // Blank and comment-only lines do nothing and keep the session going.
            if (words.Length == 0) return true;
            // Only PlayerException is caught and printed, and the session then continues with
            // true, so a mistyped command does not end a script.
            try
            {
                return Execute(words[0], words.Skip(1).ToArray());
            }
            catch (PlayerException e)
            {
                Console.WriteLine("[player] " + e.Message);
            }
            return true;
        }

        /// <summary>Splits on blanks; "double quotes" keep a name with blanks in one word.</summary>
        static string[] Words(string line)
        {
            List<string> words = new List<string>();
            // Splitting on the quote character makes every odd-indexed piece the inside of a
            // quoted span. Example: a "b c" d splits into "a ", "b c", " d", giving the words a, b
            // c and d; an empty pair "" yields an empty word.
            string[] quoted = line.Split('"');
            for (int i = 0; i < quoted.Length; i++)
            {
                if (i % 2 == 1) words.Add(quoted[i]);
                else words.AddRange(quoted[i].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
            }
            return words.ToArray();
        }

        /// <summary>
        /// Dispatches on the first word. Commands that only queue input (touch, key, mouse, axis,
        /// orientation) take effect on the frames that a later "frames" or "seconds" command runs.
        /// </summary>
        static bool Execute(string command, string[] a)
        {
            switch (command)
            {
                case "quit":
                    return false;
                case "frames":
                    RunFrames(int.Parse(Arg(a, 0)));
                    break;
                case "seconds":
                    // Seconds become a whole frame count by dividing by Engine.FrameTime and
                    // rounding. For example, with a frame time of 0.02, "seconds 1.5" runs 75
                    // frames.
                    RunFrames((int)Math.Round(float.Parse(Arg(a, 0)) / Engine.FrameTime));
                    break;
                case "touch":
                    // Touches come in triples of phase, x and y, so one line can add several. The
                    // i == 0 clause forces one pass even with no arguments, so an empty "touch"
                    // reports a missing argument.
                    for (int i = 0; i + 2 < a.Length || i == 0; i += 3)
                        Input.AddTouch(Parse<TouchPhase>(Arg(a, i)), new Vector2(float.Parse(Arg(a, i + 1)), float.Parse(Arg(a, i + 2))));
                    break;
                case "key":
                    Input.keysDown.Add(Parse<KeyCode>(Arg(a, 0)));
                    break;
                case "mouse":
                    Input.mouse = new Vector3(float.Parse(Arg(a, 0)), float.Parse(Arg(a, 1)), 0);
                    break;
                case "axis":
                    Input.axes[Arg(a, 0)] = float.Parse(Arg(a, 1));
                    break;
                case "orientation":
                    Input.orientation = Parse<DeviceOrientation>(Arg(a, 0));
                    break;
                case "look":
                    UnityEngine.VR.VRSettings.Look(Quaternion.Euler(float.Parse(Arg(a, 0)), float.Parse(Arg(a, 1)), 0));
                    break;
                case "send":
                    // With a third word, the message carries a value whose type Value infers,
                    // since no target type is given. Without one, SendMessage is called with no
                    // argument.
                    Send(Find(Arg(a, 0)), Arg(a, 1), a.Length > 2 ? Value(a[2], null) : null, a.Length > 2);
                    break;
                case "call":
                    Call(Arg(a, 0), Arg(a, 1), a.Skip(2).ToArray());
                    break;
                case "set":
                    Set(Arg(a, 0), Arg(a, 1), Arg(a, 2));
                    break;
                case "print":
                    Print(a);
                    break;
                case "tree":
                    // With a path, only that object's subtree is printed; without one, every
                    // object whose transform has no parent is printed as a root.
                    foreach (GameObject go in a.Length > 0 ? new List<GameObject> { Find(a[0]) } : Roots()) Tree(go.transform, 0);
                    break;
                // The intent is delivered first and a pause then a resume are broadcast after it,
                // so OnApplicationPause handlers run with the link already in place.
                case "deeplink":
                    GvrIntent.Deliver(Arg(a, 0));
                    Engine.Broadcast("OnApplicationPause", true, true);
                    Engine.Broadcast("OnApplicationPause", false, true);
                    break;
                default:
                    throw new PlayerException("unknown command " + command);
            }
            return !Engine.quitRequested;
        }

        static void RunFrames(int count)
        {
            // This stops as soon as a frame requests a quit, so "frames 1000" can end after fewer
            // steps.
            for (int i = 0; i < count && !Engine.quitRequested; i++) Engine.Step();
        }

        static string Arg(string[] a, int i)
        {
            // A short argument list becomes a PlayerException, which Run reports instead of ending
            // the session.
            if (i >= a.Length) throw new PlayerException("missing argument");
            return a[i];
        }

        static T Parse<T>(string text) where T : struct
        {
            T value;
            // Enum names match case-insensitively, so "began" and "Began" both work.
            if (!Enum.TryParse(text, true, out value)) throw new PlayerException("unknown " + typeof(T).Name + " " + text);
            return value;
        }

        static List<GameObject> Roots()
        {
            return Engine.objects.Where(go => go.transform.parent == null).ToList();
        }

        /// <summary>A GameObject by name or path, inactive ones included.</summary>
        internal static GameObject Find(string path)
        {
            // Destroyed objects are skipped. If several objects match, the first in Engine.objects
            // order wins, which matters for repeated names such as the three goSphere buttons of
            // the vr scene.
            GameObject found = Engine.objects.FirstOrDefault(go => !go.destroyed && Engine.MatchesPath(go, path));
            if (found == null) throw new PlayerException("no object " + path);
            return found;
        }

        static Component Component(GameObject go, string typeName)
        {
            // Each component's type and all its base types are compared by simple name, so a base
            // name such as Behaviour matches the first component deriving from it, in
            // GetComponents order.
            foreach (Component c in go.GetComponents<Component>())
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                    if (t.Name == typeName) return c;
            throw new PlayerException(go.name + " has no " + typeName);
        }

        /// <summary>The user touched an object: the UI kit records the hit, then sends the message.</summary>
        static void Send(GameObject go, string message, object arg, bool hasArg)
        {
            Collider col = go.GetComponent<Collider>();
            // The hit is recorded before the message goes out, so handlers that read
            // UICamera.lastHit, like the viewer's server button, see the object being touched.
            UICamera.lastHit = new RaycastHit(col) { point = go.transform.position };
            if (hasArg) go.SendMessage(message, arg);
            else go.SendMessage(message);
        }

        static void Call(string path, string target, string[] args)
        {
            string[] parts = target.Split('.');
            if (parts.Length != 2) throw new PlayerException("call needs Component.Method");
            Component c = Component(Find(path), parts[0]);
            // This picks the first public method with that name whose parameter count is at least
            // the argument count and whose extra parameters all have defaults. Example: M(int a,
            // bool b = false) matches "call X C.M 3", and b takes false.
            MethodInfo method = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == parts[1] && m.GetParameters().Length >= args.Length
                    && m.GetParameters().Skip(args.Length).All(p => p.HasDefaultValue));
            if (method == null) throw new PlayerException(parts[0] + " has no public " + parts[1] + " taking " + args.Length + " arguments");
            ParameterInfo[] ps = method.GetParameters();
            object[] values = new object[ps.Length];
            // Each given argument is converted to its parameter's type, and the rest take their
            // declared defaults.
            for (int i = 0; i < ps.Length; i++) values[i] = i < args.Length ? Value(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
            object result = Engine.Invoke(method.IsStatic ? null : c, method, values);
            // Void methods and methods returning IEnumerator print nothing; any other result goes
            // through Format.
            if (method.ReturnType != typeof(void) && !(result is IEnumerator)) Console.WriteLine(path + " " + target + " -> " + Format(result));
        }

        static void Set(string path, string target, string text)
        {
            // The target is Component.member or a chain such as Component.a.b.c. Every middle part
            // is read in turn with Member, and the last one is assigned after converting the text
            // to its declared type.
            string[] parts = target.Split('.');
            object owner = Component(Find(path), parts[0]);
            for (int i = 1; i < parts.Length - 1; i++) owner = Member(owner, parts[i]);
            MemberInfo member = Lookup(owner, parts[parts.Length - 1]);
            if (member is FieldInfo field) field.SetValue(owner, Value(text, field.FieldType));
            else ((PropertyInfo)member).SetValue(owner, Value(text, ((PropertyInfo)member).PropertyType));
        }

        static object Member(object owner, string name)
        {
            MemberInfo member = Lookup(owner, name);
            return member is FieldInfo field ? field.GetValue(owner) : ((PropertyInfo)member).GetValue(owner);
        }

        /// <summary>A field or property of the object's type or its bases, public or not, static or not.</summary>
        static MemberInfo Lookup(object owner, string name)
        {
            // The second test uses Unity's overloaded equality, so a destroyed Unity object counts
            // as null even though the reference is set.
            if (owner == null || (owner is UnityEngine.Object o && o == null)) throw new PlayerException("null before ." + name);
            // DeclaredOnly plus the walk over BaseType finds private members declared on base
            // classes, which one lookup on the derived type would not return. The most derived
            // declaration wins, and on each type a field is tried before a property.
            const BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                MemberInfo member = (MemberInfo)t.GetField(name, any) ?? t.GetProperty(name, any);
                if (member != null) return member;
            }
            throw new PlayerException(owner.GetType().Name + " has no " + name);
        }

        /// <summary>Text to a value: numbers, true/false, enum names, "x,y,z" and "x,y" vectors, @PATH or @PATH:Component.</summary>
        static object Value(string text, Type type)
        {
            // "@PATH" gives the object itself and "@PATH:Type" gives its component, found the same
            // way as in Call and Set. This is checked before any type conversion.
            if (text.StartsWith("@"))
            {
                string[] parts = text.Substring(1).Split(':');
                GameObject go = Find(parts[0]);
                return parts.Length > 1 ? Component(go, parts[1]) : (object)go;
            }
            // With no target type (the send command), the type is guessed: bool first, then
            // number, else the raw string.
            if (type == null)
            {
                bool b;
                float f;
                if (bool.TryParse(text, out b)) return b;
                // Numbers containing a '.' stay float and others become int. Example: "3" gives 3,
                // "3.5" gives 3.5f, and "1e3" has no '.' and gives int 1000.
                if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return text.Contains('.') ? (object)f : (int)f;
                return text;
            }
            try
            {
                if (type == typeof(string)) return text;
                if (type == typeof(bool)) return bool.Parse(text);
                if (type.IsEnum) return Enum.Parse(type, text, true);
                if (type == typeof(Vector3) || type == typeof(Vector2))
                {
                    // Vector text is comma-separated and parsed with the invariant culture. "1,2"
                    // for a Vector3 throws IndexOutOfRangeException, which is reported below as a
                    // PlayerException.
                    float[] v = text.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                    return type == typeof(Vector2) ? (object)new Vector2(v[0], v[1]) : new Vector3(v[0], v[1], v[2]);
                }
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException || e is OverflowException || e is IndexOutOfRangeException)
            {
                // Conversion failures become PlayerException so that Run reports them instead of
                // ending the session.
                throw new PlayerException("'" + text + "' is no " + type.Name);
            }
        }

        static void Print(string[] a)
        {
            GameObject go = Find(Arg(a, 0));
            // With a second argument, one member chain such as Component.a.b is printed; otherwise
            // the object's summary is printed.
            if (a.Length > 1)
            {
                string[] parts = a[1].Split('.');
                object value = Component(go, parts[0]);
                for (int i = 1; i < parts.Length; i++) value = Member(value, parts[i]);
                Console.WriteLine(a[0] + " " + a[1] + " = " + Format(value));
                return;
            }
            Transform t = go.transform;
            Console.WriteLine(go.name + " active=" + go.activeSelf + " inHierarchy=" + go.activeInHierarchy + " layer=" + go.layer
                + " position=" + t.position + " localPosition=" + t.localPosition + " euler=" + t.eulerAngles + " scale=" + t.localScale);
            // Every component is listed except the Transform, whose values are already on the
            // first line; Behaviours also show enabled.
            foreach (Component c in go.GetComponents<Component>())
                if (!(c is Transform))
                    Console.WriteLine("  " + c.GetType().Name + (c is Behaviour b ? " enabled=" + b.enabled : ""));
        }

        static string Format(object value)
        {
            // Unity objects are tested first because a destroyed one equals null under Unity's
            // operator yet is not a null reference. Live ones print their name.
            if (value is UnityEngine.Object o) return o == null ? "null" : o.name;
            if (value == null) return "null";
            // Strings come before IEnumerable because a string is itself enumerable and would
            // otherwise print as a list of characters.
            if (value is string s) return s;
            if (value is IFormattable f) return f.ToString(null, CultureInfo.InvariantCulture);
            // Collections print as bracketed lists, with each element formatted recursively.
            // SimpleJSON nodes are enumerable too but keep their own ToString.
            if (value is IEnumerable list && !(value is SimpleJSON.JSONNode))
                return "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]";
            return value.ToString();
        }

        static void Tree(Transform t, int depth)
        {
            Console.WriteLine(new string(' ', depth * 2) + t.name + (t.gameObject.activeSelf ? "" : " (inactive)") + " " + t.localPosition);
            foreach (Transform child in t) Tree(child, depth + 1);
        }
    }

    /// <summary>
    /// This is the only exception type Run catches; anything else a command throws leaves Run.
    /// </summary>
    sealed class PlayerException : Exception
    {
        public PlayerException(string message) : base(message) { }
    }
}
