// Stand-in for the Unity engine's player: loads the game, runs its start and frames, and takes typed commands from standard input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

static class Program
{
    const string Help = "commands: wait S | call OBJECT METHOD [ARGS] | axis NAME VALUE | press NAME | release NAME | tilt X | type OBJECT TEXT | show [OBJECT] | quit";

    static int Main()
    {
        // A Unity player keeps the system's culture, but here every thread uses the invariant one,
        // so the game's own number formatting and parsing always use '.' as the decimal point.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Console.OutputEncoding = Encoding.UTF8;
        try
        {
            GameBackend.StartLocal();
            EngineHost.Start(Assembly.Load("Game"));
        }
        catch (Exception e) { Console.WriteLine("Exception: " + EngineHost.Describe(e)); }

        bool echo = Console.IsInputRedirected;
        string line;
        while (!EngineHost.Quit && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (echo) Console.WriteLine("> " + line);
            var words = Split(line);
            var cmd = words[0].ToLowerInvariant();
            if (cmd == "quit" || cmd == "exit") break;
            try { Console.WriteLine(Run(cmd, words, line)); }
            catch (Exception e) { Console.WriteLine("Exception: " + EngineHost.Describe(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e)); }
        }
        if (EngineHost.Quit) Console.WriteLine("(the game quit)");
        return 0;
    }

    static string Run(string cmd, List<string> w, string line)
    {
        switch (cmd)
        {
            case "wait":
                EngineHost.Run(F(Arg(w, 1)));
                return "time " + Time.unscaledTime.ToString("0.##");
            case "call":
                {
                    var m = EngineHost.Call(Arg(w, 1), Arg(w, 2), w.Skip(3).ToArray());
                    return m == null ? "ok" : "= " + Format(m);
                }
            case "axis":
                ControlFreak2.CF2Input.SetAxis(Arg(w, 1), F(Arg(w, 2)));
                return "ok";
            case "press":
                ControlFreak2.CF2Input.SetButton(Arg(w, 1), true);
                return "ok";
            case "release":
                ControlFreak2.CF2Input.SetButton(Arg(w, 1), false);
                return "ok";
            case "tilt":
                // Input.acceleration is read-only in Unity; this stub's Input lets the command set
                // it, changing only x and keeping the current y and z.
                Input.acceleration = new Vector3(F(Arg(w, 1)), Input.acceleration.y, Input.acceleration.z);
                return "ok";
            case "type":
                {
                    // The text is the rest of the line after the object (quotes optional).
                    var m = System.Text.RegularExpressions.Regex.Match(line, "^\\S+\\s+(\"([^\"]*)\"|(\\S+))\\s?(.*)$");
                    if (!m.Success) throw new ArgumentException("missing argument; " + Help);
                    var text = m.Groups[4].Value;
                    if (text.Length >= 2 && text[0] == '"' && text[^1] == '"') text = text[1..^1];
                    EngineHost.Type(m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value, text);
                    return "ok";
                }
            case "show":
                return EngineHost.Show(w.Count > 1 ? string.Join(" ", w.Skip(1)) : null).TrimEnd();
            default:
                return "unknown command '" + cmd + "'; " + Help;
        }
    }

    static string Arg(List<string> w, int i) => i < w.Count ? w[i] : throw new ArgumentException("missing argument; " + Help);
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static string Format(object v)
    {
        if (v is string s) return s;
        if (v is IEnumerable e && !(v is IEnumerator)) return "[" + string.Join(", ", e.Cast<object>().Select(x => x?.ToString() ?? "null")) + "]";
        return v.ToString();
    }

    // Words separated by spaces; "a quoted argument" keeps its spaces.
    static List<string> Split(string line)
    {
        var r = new List<string>();
        var sb = new StringBuilder();
        bool quoted = false, any = false;
        foreach (var c in line)
        {
            if (c == '"') { quoted = !quoted; any = true; }
            else if (c == ' ' && !quoted) { if (any) r.Add(sb.ToString()); sb.Clear(); any = false; }
            else { sb.Append(c); any = true; }
        }
        if (any) r.Add(sb.ToString());
        return r;
    }
}
