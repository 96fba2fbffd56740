// The host: plays the Unity player's part. It reads commands from standard input (scene, frames, seconds, key,
// mouse, move, scroll, call, set, click, show), runs the stand-in's frames and prints the log and what show asks for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// Each command acts on whatever state earlier commands left, since scene objects and script
    /// statics live on between lines; only the scene command resets part of it.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// All four flags, so reflection finds private and static members as well; Call adds
        /// FlattenHierarchy to these and SetMember adds DeclaredOnly.
        /// </summary>
        const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
        /// <summary>
        /// Member searches this list by simple name, game scripts first and then engine types, so
        /// when both define a Component with the same name the script's class is the one used.
        /// </summary>
        static readonly Type[] Types = typeof(GameControl).Assembly.GetTypes().Concat(typeof(GameObject).Assembly.GetTypes()).ToArray();
        /// <summary>
        /// The first word of each entry is the command's name and each word not in brackets is
        /// required, so "set OBJECT COMPONENT.MEMBER VALUE" needs four words and "show [OBJECT]"
        /// needs one.
        /// </summary>
        static readonly string[] Usage =
        {
            "scene NAME", "frames N", "seconds S", "key KEYCODE [N]", "mouse 0|1 [N]", "move DX DY", "scroll DY",
            "call OBJECT COMPONENT.METHOD [ARGS]", "set OBJECT COMPONENT.MEMBER VALUE", "click OBJECT left|right", "show [OBJECT]"
        };

        public static void Main()
        {
            // Registering before the first read makes the scenes known to a scene command on the
            // very first line.
            Scenes.Register();
            string line;
            // The quit flag is checked before each read, so a command that sets it ends the loop
            // before another line is taken; the end of input (ReadLine giving null) ends it too.
            while (!Application.quitRequested && (line = Console.ReadLine()) != null)
            {
                Run(line);
            }
        }

        // Runs one command line; an error is printed on one line and the next command goes on
        public static void Run(string line)
        {
            List<string> a = Split(line);
            // Blank lines and lines whose first word starts with # are skipped; the test runs on
            // the split words, so spaces before the # still make the line a comment.
            if (a.Count == 0 || a[0].StartsWith("#"))
            {
                return;
            }
            try
            {
                // The command is matched on its first word: "key Space 3" finds "key KEYCODE [N]",
                // and an unknown word gets an error listing every command's name.
                string usage = Usage.FirstOrDefault(u => u.Split(' ')[0] == a[0])
                    ?? throw new CommandError("unknown command " + a[0] + " (" + string.Join(", ", Usage.Select(u => u.Split(' ')[0])) + ")");
                // Required words are counted against the line: "key KEYCODE [N]" has two, so "key"
                // alone throws the usage line, while words beyond the usage are not checked here.
                if (a.Count < usage.Split(' ').Count(w => !w.StartsWith("[")))
                {
                    throw new CommandError("usage: " + usage);
                }
                // Registering on every command lets Run work when it is called without Main;
                // Register has the same effect each time.
                Scenes.Register();
                switch (a[0])
                {
                    case "scene": LoadScene(a[1]); break;
                    case "frames": Frames(int.Parse(a[1])); break;
                    // Time becomes steps at 60 per second, rounded: "seconds 0.5" runs 30 and
                    // "seconds 0.01" rounds 0.6 up to 1; the number is read with a dot as decimal
                    // point whatever the machine's culture.
                    case "seconds": Frames((int)Math.Round(float.Parse(a[1], Invariant) * 60)); break;
                    // The key name matches ignoring case ("space" for Space); without a count the
                    // key is held for one step.
                    case "key": Hold(Enum.Parse<KeyCode>(a[1], true), a.Count > 2 ? int.Parse(a[2]) : 1); break;
                    // The button number is clamped to 0..2 and added to Mouse0, which relies on
                    // Mouse0, Mouse1 and Mouse2 following one another in KeyCode: "mouse 7"
                    // presses Mouse2.
                    case "mouse": Hold(KeyCode.Mouse0 + Math.Clamp(int.Parse(a[1]), 0, 2), a.Count > 2 ? int.Parse(a[2]) : 1); break;
                    case "move":
                        // Both mouse axes are set first, then one step runs so the scripts read
                        // them during that step.
                        Input.SetAxis("Mouse X", float.Parse(a[1], Invariant));
                        Input.SetAxis("Mouse Y", float.Parse(a[2], Invariant));
                        Engine.Step();
                        break;
                    case "scroll":
                        Input.SetScroll(float.Parse(a[1], Invariant));
                        Engine.Step();
                        break;
                    // The words after the method name are its arguments, each converted to its
                    // parameter's type by Value.
                    case "call": Call(Find(a[1]), a[2], a.Skip(3).ToArray()); break;
                    case "set": SetMember(Find(a[1]), a[2], a[3]); break;
                    case "click": Click(Find(a[1]), a[2]); break;
                    case "show":
                        if (a.Count > 1)
                        {
                            ShowObject(Find(a[1]));
                        }
                        else
                        {
                            ShowTexts();
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                // A method run by reflection has its exception wrapped in
                // TargetInvocationException, so the inner one is reported; CommandError messages
                // print bare, others after their type name, as FormatException for "frames x".
                Exception cause = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Console.WriteLine("error: " + line.Trim() + ": " + (cause is CommandError ? "" : cause.GetType().Name + ": ") + cause.Message);
            }
        }

        // Loads a scene as Play on it starts it (the scripts' static tank list empty, the menu's mode), then runs
        // frames until it is built and one frame has run on it without another load (a first launch reloads the menu)
        static void LoadScene(string name)
        {
            // An unknown name is refused before any state is cleared.
            if (!Scenes.Names.Contains(name))
            {
                throw new CommandError("unknown scene \"" + name + "\" (" + string.Join(", ", Scenes.Names) + ")");
            }
            // Script statics outlive the scene's objects, so the tank list and game mode go back
            // to what a fresh start has before the load.
            GameControl.tankList.Clear();
            GameControl.gameMode = GameControl.GameModes.MainMenu;
            // Builds counts scene builds; start records where it stood before this load.
            int start = Scenes.Builds;
            SceneManager.LoadScene(name);
            // Waits for a step that builds nothing, after at least one build: a load built in the
            // first step returns after the second; if the second step builds again (a reload), the
            // third decides. After 100 steps it stops waiting without an error.
            for (int i = 0; i < 100; i++)
            {
                int before = Scenes.Builds;
                Engine.Step();
                if (Scenes.Builds == before && before != start)
                {
                    return;
                }
            }
        }

        static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Engine.Step();
            }
        }

        // Holds a key or mouse button for some frames, then releases it and runs a frame that sees the release
        static void Hold(KeyCode key, int frames)
        {
            // The key is down for the given number of steps and the release needs one more, so
            // "key W 3" runs four steps.
            Input.SetKey(key, true);
            Frames(frames);
            Input.SetKey(key, false);
            Engine.Step();
        }

        // A method by name and argument count, public or private, static too; a coroutine is started on its script
        static void Call(GameObject go, string member, string[] args)
        {
            (object target, string name) = Member(go, member);
            // Picks a method whose parameters cover the given arguments with only optional ones
            // left over, fewest parameters first: with F(int) and F(int, bool b = false), one
            // argument picks F(int). GetMethods does not return private methods declared by a base
            // class, so those cannot be called.
            MethodInfo method = target.GetType().GetMethods(Members | BindingFlags.FlattenHierarchy)
                .Where(m => m.Name == name && m.GetParameters().Length >= args.Length && m.GetParameters().Skip(args.Length).All(p => p.IsOptional))
                .OrderBy(m => m.GetParameters().Length).FirstOrDefault()
                ?? throw new CommandError("no method " + member + " taking " + args.Length + " arguments on " + Path(go));
            // Parameters past the given arguments take their declared default values.
            object[] values = method.GetParameters().Select((p, i) => i < args.Length ? Value(args[i], p.ParameterType) : p.DefaultValue).ToArray();
            object result = method.Invoke(method.IsStatic ? null : target, values);
            // An IEnumerator returned by a script's method is run as a coroutine on that script
            // instead of printed; any other non-void result prints as PATH MEMBER = VALUE through
            // Format, and a void method prints nothing.
            if (result is IEnumerator routine && target is MonoBehaviour script)
            {
                script.StartCoroutine(routine);
            }
            else if (method.ReturnType != typeof(void))
            {
                Console.WriteLine(Path(go) + " " + member + " = " + Format(result));
            }
        }

        // A field or property, public or private, set from text as its type wants
        static void SetMember(GameObject go, string member, string text)
        {
            (object target, string name) = Member(go, member);
            // Climbs base classes one level at a time with DeclaredOnly, which reaches private
            // fields of base classes; at each level a field wins over a property of the same name,
            // and a property without a setter is passed over.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, Members | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    // The text goes through Value for the field's type, so "@Tonk" can fill a
                    // GameObject, Transform or component field.
                    field.SetValue(field.IsStatic ? null : target, Value(text, field.FieldType));
                    return;
                }
                PropertyInfo property = t.GetProperty(name, Members | BindingFlags.DeclaredOnly);
                if (property != null && property.CanWrite)
                {
                    property.SetValue(target, Value(text, property.PropertyType));
                    return;
                }
            }
            throw new CommandError("no field or property " + member + " on " + Path(go));
        }

        // A pointer press: OnPointerDown on each of the object's IPointerDownHandler components
        static void Click(GameObject go, string button)
        {
            if (button != "left" && button != "right")
            {
                throw new CommandError("click takes left or right");
            }
            // Only the button is set on the event data; the handlers see default values for
            // everything else.
            var data = new PointerEventData { button = button == "left" ? PointerEventData.InputButton.Left : PointerEventData.InputButton.Right };
            // Every handler component on the object is called, in component order, not just the
            // first.
            List<IPointerDownHandler> handlers = Components(go).OfType<IPointerDownHandler>().ToList();
            if (handlers.Count == 0)
            {
                throw new CommandError(Path(go) + " has no IPointerDownHandler");
            }
            foreach (IPointerDownHandler handler in handlers)
            {
                handler.OnPointerDown(data);
            }
        }

        // Every active text on screen, by its object's path (in the hierarchy's order)
        static void ShowTexts()
        {
            // GetComponent<TMP_Text> also finds TextMeshProUGUI, a subclass; objects under an
            // inactive parent are left out by activeInHierarchy.
            foreach (GameObject go in Hierarchy())
            {
                TMP_Text text = go.GetComponent<TMP_Text>();
                if (text != null && go.activeInHierarchy)
                {
                    // Newlines are written as \n so each text stays on one output line.
                    Console.WriteLine(Path(go) + ": " + text.text.Replace("\n", "\\n"));
                }
            }
        }

        // An object's active state, position, and each component's public fields and properties
        static void ShowObject(GameObject go)
        {
            // "(inactive parent)" marks an object that is active itself but hidden by an inactive
            // ancestor.
            Console.WriteLine(Path(go) + ": active " + go.activeSelf + (go.activeSelf && !go.activeInHierarchy ? " (inactive parent)" : "") + ", position " + go.transform.position);
            foreach (Component c in Components(go))
            {
                // "(disabled)" can only appear on Behaviours, the components that have an enabled
                // flag.
                Console.WriteLine("  " + c.GetType().Name + (c is Behaviour b && !b.enabled ? " (disabled)" : ""));
                // Walks from the component's class up to, but not including, MonoBehaviour,
                // Behaviour or Component, so only members declared by the script and its own base
                // classes print; every component's chain reaches Component, so the loop ends.
                for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                {
                    const BindingFlags Shown = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
                    foreach (FieldInfo field in t.GetFields(Shown))
                    {
                        Console.WriteLine("    " + field.Name + " = " + Format(field.GetValue(c)));
                    }
                    // Indexers are skipped because GetValue without index arguments cannot read
                    // them.
                    foreach (PropertyInfo property in t.GetProperties(Shown).Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
                    {
                        Console.WriteLine("    " + property.Name + " = " + Format(property.GetValue(c)));
                    }
                }
            }
        }

        // "Component.member" on an object: the component (or the GameObject or its Transform) and the member's name
        static (object, string) Member(GameObject go, string member)
        {
            // The last dot splits type from member, so "GameControl.gameMode" gives GameControl
            // and gameMode.
            int dot = member.LastIndexOf('.');
            if (dot < 0)
            {
                throw new CommandError("expected COMPONENT.MEMBER, got " + member);
            }
            string typeName = member.Substring(0, dot);
            // The GameObject itself and its Transform are reached by these two names without a
            // type search.
            if (typeName == "GameObject" || typeName == "Transform")
            {
                return (typeName == "GameObject" ? go : go.transform, member.Substring(dot + 1));
            }
            // Takes the first Component type in Types with that simple name, then the object's
            // first component of that type.
            Type type = Types.FirstOrDefault(t => t.Name == typeName && typeof(Component).IsAssignableFrom(t))
                ?? throw new CommandError("unknown component " + typeName);
            Component component = go.GetComponent(type) ?? throw new CommandError(Path(go) + " has no " + typeName);
            return (component, member.Substring(dot + 1));
        }

        // An argument or value from text: @NAME for a scene object (or its Transform or component), null,
        // text, an enum by name, x,y,z for a Vector3, a,b,c for a list or array, or a number or true/false
        static object Value(string text, Type type)
        {
            // "@PATH" is looked up with Find and handed over as the object, its Transform or its
            // component of the wanted type, whichever the type asks for.
            if (text.StartsWith("@"))
            {
                GameObject go = Find(text.Substring(1));
                return type == typeof(GameObject) ? go : type == typeof(Transform) ? go.transform : go.GetComponent(type);
            }
            // "null" means null only for reference types; for a number type it reaches ChangeType
            // and fails there.
            if (text == "null" && !type.IsValueType)
            {
                return null;
            }
            if (type == typeof(string))
            {
                return text;
            }
            // Enum names match ignoring case.
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            if (type == typeof(Vector3))
            {
                // Needs at least three comma-separated numbers: "1,2" throws, and a fourth number
                // is ignored.
                float[] v = text.Split(',').Select(x => float.Parse(x, Invariant)).ToArray();
                return new Vector3(v[0], v[1], v[2]);
            }
            // Each comma-separated piece is converted by Value to the element type, so "1,2,3" for
            // List<int> gives three ints and "@A,@B" two objects; empty text gives one empty
            // piece. The pieces are copied into a typed array, from which a List is built.
            if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type item = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                object[] items = text.Split(',').Select(x => Value(x, item)).ToArray();
                Array array = Array.CreateInstance(item, items.Length);
                Array.Copy(items, array, items.Length);
                return type.IsArray ? array : Activator.CreateInstance(type, array);
            }
            // Everything else, such as numbers and true/false, goes through Convert.ChangeType
            // with the invariant culture, so "0.5" is read with a dot.
            return Convert.ChangeType(text, type, Invariant);
        }

        // A scene object by name or path ("A/B/C", or its end "B/C"): the first in the hierarchy's order,
        // or with ":N" after it the Nth (the six "Weapon Tree(Clone)" have the same path)
        public static GameObject Find(string path)
        {
            // Only a number after the last colon is an index: "Target:2" is the second match,
            // while "A:B" and ":2" are taken as names as they stand.
            int colon = path.LastIndexOf(':');
            string name = path;
            if (!(colon > 0 && int.TryParse(path.Substring(colon + 1), out int nth)))
            {
                nth = 1;
            }
            else
            {
                name = path.Substring(0, colon);
            }
            // A name matches a whole path or its last segments after a slash, so "Text" matches
            // every object named Text; matches come in hierarchy order and :N skips the first N-1.
            return Hierarchy().Where(go => Path(go) == name || Path(go).EndsWith("/" + name)).Skip(nth - 1).FirstOrDefault()
                ?? throw new CommandError("unknown object \"" + path + "\"");
        }

        static IEnumerable<GameObject> Hierarchy()
        {
            // Roots in the order Engine.SceneObjects gives them, each followed depth-first by its
            // descendants, a parent always before its children.
            return Engine.SceneObjects.Where(go => go.transform.parent == null).SelectMany(go => Below(go.transform));
        }

        static IEnumerable<GameObject> Below(Transform t)
        {
            return new[] { t.gameObject }.Concat(t.Cast<Transform>().SelectMany(Below));
        }

        static string Path(GameObject go)
        {
            // Names joined with slashes from the root down; objects with the same names along the
            // way share a path, which Find tells apart with :N.
            return go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;
        }

        static IEnumerable<Component> Components(GameObject go)
        {
            // Transform is left out because show prints the position itself.
            return go.GetComponents<Component>().Where(c => !(c is Transform));
        }

        static string Format(object value)
        {
            // Unity objects are tested with their own bool conversion, so a destroyed object
            // prints null even though the reference is not null.
            if (value is UnityEngine.Object o)
            {
                return o ? o.name : "null";
            }
            if (value == null)
            {
                return "null";
            }
            // A dropdown option prints as its text.
            if (value is TMP_Dropdown.OptionData option)
            {
                value = option.text;
            }
            // Strings are handled before IEnumerable, which a string also is, so they print quoted
            // rather than as a list of characters.
            if (value is string s)
            {
                return "\"" + s.Replace("\n", "\\n") + "\"";
            }
            if (value is IEnumerable list)
            {
                // Items print through Format again, so nested lists and objects inside lists print
                // the same way.
                return "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]";
            }
            return Convert.ToString(value, Invariant);
        }

        // Words of a command line; double quotes hold spaces
        static List<string> Split(string line)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line)
            {
                // A quote toggles quoting and is dropped; it also marks the word as present, so ""
                // gives an empty word.
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (c == ' ' && !quoted)
                {
                    // Only a space splits words outside quotes; runs of spaces give no empty
                    // words, and a tab stays part of its word.
                    if (any)
                    {
                        words.Add(word.ToString());
                    }
                    word.Clear();
                    any = false;
                }
                else
                {
                    word.Append(c);
                    any = true;
                }
            }
            // An unclosed quote runs to the end of the line.
            if (any)
            {
                words.Add(word.ToString());
            }
            return words;
        }
    }

    /// <summary>
    /// Errors the host raises itself; Run prints their message without a type name.
    /// </summary>
    class CommandError : Exception
    {
        public CommandError(string message) : base(message)
        {
        }
    }
}
