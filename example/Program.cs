/*
 * Reads commands from a text reader, one per line, and applies each to the running scenes.
 * Commands can step frames, press keys or input actions, hold an action's value, or call, set or
 * show a member by reflection. Main builds the world before handing Console.In to Run. A member
 * command names a GameObject path and then a type, which Do resolves together through Type, Target
 * and Find; Parse converts the value and Show prints the result. A failing command prints an error
 * and the loop goes on, until input ends or a command sets Host.quit.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// The start: plays the host's part. It builds the scenes (World.cs), loads scene 0 and reads commands,
/// one a line (see README).
/// </summary>
public static class Program
{
    /// <summary>
    /// Reaches public and private, instance and static members, so commands can read or set a
    /// script's private fields.
    /// </summary>
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    public static void Main()
    {
        World.Setup();
        Run(Console.In);
    }

    public static void Run(TextReader input)
    {
        // Numbers parse and print with a '.' decimal point whatever the machine's culture, so
        // "0.5" means one half everywhere.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        string line;
        while (!Host.quit && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith('#')) continue;
            Console.WriteLine("> " + line);
            // Invoke wraps a called method's exception in TargetInvocationException, so the inner
            // message is printed when there is one.
            try { Do(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
            catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
        }
        if (Host.quit) Console.WriteLine("quit");
    }

    static void Do(string[] w)
    {
        switch (w[0])
        {
            case "frames":
                for (var i = int.Parse(w[1]); i > 0 && !Host.quit; i--) Host.Step();
                return;
            case "key":
                Input.Press(Enum.Parse<KeyCode>(w[1]));
                return;
            case "action":
                InputSystem.actions[w[1]].Press();
                return;
            case "hold":
                InputSystem.actions[w[1]].value = new Vector2(float.Parse(w[2]), float.Parse(w[3]));
                return;
        }
        // PATH may hold spaces: it ends before the first word that names a type found there.
        var k = Enumerable.Range(2, w.Length - 3).FirstOrDefault(i => Type(w[i]) != null && Target(string.Join(' ', w[1..i]), Type(w[i])) != null);
        // The range starts at 2, so FirstOrDefault's 0 can only mean no match. Example: "set
        // Player RuntimeSettings m_MouseX 0.8" tries indices 2 and 3, and k is 2 because Player
        // has that component. The last candidate always leaves one word for MEMBER.
        if (k == 0) throw new ArgumentException("no such object with that type: " + string.Join(' ', w[1..]));
        var type = Type(w[k]);
        var target = Target(string.Join(' ', w[1..k]), type);
        var name = w[k + 1];
        // Rejoining the remaining words keeps spaces inside ARG; with no words left, ARG is null.
        var arg = w.Length > k + 2 ? string.Join(' ', w[(k + 2)..]) : null;
        var field = type.GetField(name, Members);
        var property = type.GetProperty(name, Members);
        switch (w[0])
        {
            case "call":
                // Without ARG the method without parameters is taken; an event's data is then null.
                var method = type.GetMethods(Members).Where(m => m.Name == name)
                    .OrderBy(m => Math.Abs(m.GetParameters().Length - (arg == null ? 0 : 1))).First();
                // The overload nearest in parameter count wins. With ARG, M() scores 1 and M(int)
                // scores 0.
                var parameters = method.GetParameters();
                // Only the first parameter receives ARG; the rest take their default if optional,
                // else null.
                var args = parameters.Select((p, i) => i == 0 && arg != null ? Parse(arg, p.ParameterType) : p.IsOptional ? p.DefaultValue : null).ToArray();
                var result = method.Invoke(target, args);
                if (method.ReturnType != typeof(void)) Console.WriteLine($"{name} -> {Show(result)}");
                return;
            case "set":
                var value = Parse(arg, field?.FieldType ?? property.PropertyType);
                if (field != null) field.SetValue(target, value);
                else property.SetValue(target, value);
                return;
            case "show":
                // MEMBER may go on through the value's members: m_Vignette.intensity.value.
                var shown = name.Split('.').Aggregate((value: target, type), (o, m) =>
                {
                    var f = o.type.GetField(m, Members);
                    // Each step tries a field before a property, and the next step looks on the
                    // value's runtime type; a null value midway makes the next step throw.
                    var v = f != null ? f.GetValue(o.value) : o.type.GetProperty(m, Members).GetValue(o.value);
                    return (v, v?.GetType());
                }).value;
                Console.WriteLine($"{name} = {Show(shown)}");
                return;
        }
        throw new ArgumentException("unknown command " + w[0]);
    }

    /// <summary>
    /// Matches the simple name across the scripts' and the engine's assemblies, ignoring
    /// namespaces; if two types share a name, the first found wins.
    /// </summary>
    static Type Type(string name) =>
        new[] { typeof(Tour).Assembly, typeof(GameObject).Assembly }.SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == name);

    /// <summary>The GameObject or its component of that type; a type that is no component is used statically.</summary>
    static object Target(string path, Type type)
    {
        // For other types the path is never looked at. A non-null marker lets the search in Do
        // accept the word, and reflection ignores the target for static members.
        if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return "static";
        var g = Find(path);
        if (g == null) return null;
        return type == typeof(GameObject) ? g : g.GetComponent(type);
    }

    /// <summary>A GameObject by its path from a root, names joined by '/', #N for child N; live roots first.</summary>
    public static GameObject Find(string path)
    {
        var names = path.Split('/');
        // false sorts before true, so a live root wins over a same-named root outside the active
        // scene.
        var t = Host.all.Where(g => g.transform.parent == null && g.name == names[0]).OrderBy(g => !Host.IsLive(g)).FirstOrDefault()?.transform;
        foreach (var n in names.Skip(1))
            t = t == null ? null : n.StartsWith('#') ? t.GetChild(int.Parse(n[1..])) : t.Find(n);
        return t?.gameObject;
    }

    static object Parse(string s, Type type)
    {
        if (type == typeof(string)) return s;
        if (type.IsEnum) return Enum.Parse(type, s);
        if (type == typeof(bool)) return bool.Parse(s);
        if (type == typeof(Vector3))
        {
            var v = s.Split(',').Select(float.Parse).ToArray();
            return new Vector3(v[0], v[1], v[2]);
        }
        if (typeof(UnityEngine.Object).IsAssignableFrom(type)) return Target(s, type);
        return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
    }

    static string Show(object value) =>
        value is IEnumerable e and not string ? "[" + string.Join(", ", e.Cast<object>()) + "]" : $"{value}";
}
