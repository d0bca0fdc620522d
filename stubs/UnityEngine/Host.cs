// Stand-in for the Unity engine: the host's side (find an object, call a component's method as a button would, show the screen as text).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>A GameObject by full path ("Hud/UI_Inventory/Slot"), by the end of its path, or by name;
        /// inactive ones included, an active one preferred. "NAME#N" is the Nth (from 1) of objects of that name.</summary>
        public static GameObject Find(string nameOrPath)
        {
            var p = nameOrPath.Trim().Trim('/');
            int hash = p.LastIndexOf('#'), n = 0;
            if (hash > 0 && int.TryParse(p.Substring(hash + 1), out n)) p = p.Substring(0, hash);
            // Inactive objects are matched here too, unlike Unity's GameObject.Find, which returns
            // only active objects; an active match is still preferred when no "#N" index is given.
            var m = objects.FindAll(g => PathOf(g) == p);
            if (m.Count == 0) m = p.Contains('/') ? objects.FindAll(g => PathOf(g).EndsWith("/" + p)) : objects.FindAll(g => g.name == p);
            if (n > 0) return n <= m.Count ? m[n - 1] : null;
            return m.Find(g => g.activeInHierarchy) ?? m.FirstOrDefault();
        }

        public static string PathOf(GameObject g) => g.transform.parentT == null ? g.name : PathOf(g.transform.parentT.go) + "/" + g.name;

        /// <summary>Calls a public method (by name and argument count) of a component on the object, converting the
        /// arguments (int, float, bool, string, enums); a method returning IEnumerator runs as a coroutine. Failing that, raises a UnityEvent member of that name
        /// (e.g. a button's onClick) as the control would, or sets (one argument) or reads (none) a property or field.</summary>
        public static object Call(string obj, string method, params string[] args)
        {
            var g = Find(obj) ?? throw new ArgumentException("No object named '" + obj + "'");
            args ??= Array.Empty<string>();
            try
            {
                foreach (var c in g.comps.ToArray())
                    foreach (var m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
                    {
                        if (m.Name != method || m.IsGenericMethodDefinition) continue;
                        var ps = m.GetParameters();
                        if (args.Length < ps.Count(p => !p.IsOptional) || args.Length > ps.Length) continue;
                        var vals = new object[ps.Length];
                        bool ok = true;
                        for (int i = 0; i < ps.Length && ok; i++)
                            if (i < args.Length) ok = TryConvert(args[i], ps[i].ParameterType, out vals[i]); else vals[i] = ps[i].DefaultValue;
                        if (!ok) continue;
                        var r = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, vals, null);
                        // A coroutine method is run as a coroutine of its component.
                        return r is IEnumerator e && c is MonoBehaviour mb ? StartCoroutine(mb, e) : r;
                    }
                foreach (var c in g.comps.ToArray())
                {
                    var t = c.GetType();
                    var f = t.GetFields(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(x => x.Name == method);
                    var pr = f == null ? t.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(x => x.Name == method && x.GetIndexParameters().Length == 0) : null;
                    if (f == null && pr == null) continue;
                    var type = f?.FieldType ?? pr.PropertyType;
                    if (typeof(UnityEventBase).IsAssignableFrom(type))
                    {
                        if (!g.activeInHierarchy || (c is Selectable s && (!s.IsInteractable() || !s.enabled)))
                            throw new InvalidOperationException("'" + obj + "' is not active or not interactable");
                        var ev = (UnityEventBase)(f != null ? f.GetValue(c) : pr.GetValue(c));
                        var ts = ev.ArgTypes;
                        if (ts.Length != args.Length) continue;
                        var vals = new object[ts.Length];
                        for (int i = 0; i < ts.Length; i++) if (!TryConvert(args[i], ts[i], out vals[i])) throw new FormatException("Cannot read '" + args[i] + "' as " + ts[i].Name);
                        ev.InvokeWith(vals);
                        return null;
                    }
                    if (args.Length == 0) return f != null ? f.GetValue(c) : pr.GetValue(c);
                    if (args.Length == 1 && TryConvert(args[0], type, out var v))
                    {
                        if (f != null) { f.SetValue(c, v); return null; }
                        if (pr.CanWrite) { pr.SetValue(c, v); return null; }
                    }
                }
            }
            finally { FlushDestroys(); }
            throw new MissingMethodException("No component of '" + obj + "' has a public " + method + " taking " + args.Length + " argument(s)");
        }

        /// <summary>Types into the object's InputField as a person would: the text is set (onValueChanged), then editing ends (onEndEdit).</summary>
        public static void Type(string obj, string text)
        {
            var g = Find(obj) ?? throw new ArgumentException("No object named '" + obj + "'");
            var f = g.GetComponent<InputField>() ?? throw new ArgumentException("'" + obj + "' has no InputField");
            if (!g.activeInHierarchy || !f.enabled || !f.IsInteractable()) throw new InvalidOperationException("'" + obj + "' is not active or not interactable");
            try { f.text = text; f.onEndEdit.Invoke(f.text); }
            finally { FlushDestroys(); }
        }

        static bool TryConvert(string s, Type t, out object v)
        {
            v = null;
            try
            {
                if (t == typeof(string) || t == typeof(object)) v = s;
                else if (t.IsEnum) v = Enum.Parse(t, s, true);
                else if (t == typeof(bool)) v = s == "1" || (s != "0" && bool.Parse(s));
                else if (t.IsPrimitive || t == typeof(decimal)) v = Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
                else return false;
                return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>What the screen shows, as text: the active UI under root canvases, the player and the world
        /// objects near it. With an object: that object's subtree, inactive parts marked.</summary>
        public static string Show(string obj = null)
        {
            var sb = new StringBuilder();
            if (obj != null)
            {
                var g = Find(obj) ?? throw new ArgumentException("No object named '" + obj + "'");
                Tree(sb, g, 0, false, PathOf(g) + (g.activeInHierarchy ? " (active)" : " (inactive)"));
                return sb.ToString();
            }
            sb.AppendLine("UI:");
            foreach (var g in objects.ToArray())
                if (g.activeInHierarchy && g.GetComponent<Canvas>() is { } cv && cv.enabled && cv.isRootCanvas) Tree(sb, g, 1, true);
            var player = objects.Find(g => g.tag == "Player" && g.activeInHierarchy);
            Vector2 center;
            if (player != null)
            {
                center = player.transform.position;
                var parent = player.transform.parentT;
                sb.AppendLine("Player: " + player.name + " at " + P(center) + (parent != null ? " in " + PathOf(parent.go) : ""));
            }
            else
            {
                var cam = Camera.main;
                center = cam != null ? (Vector2)cam.transform.position : Vector2.zero;
                sb.AppendLine("Player: none; camera at " + P(center));
            }
            // World objects: the topmost of each group of objects with a sprite or a collider, with the sprite shown.
            var seen = new HashSet<GameObject>(objects.FindAll(g => g.activeInHierarchy && !(g.transform is RectTransform)
                && (g.GetComponent<SpriteRenderer>() is { enabled: true } || g.GetComponent<Collider2D>() is { enabled: true })));
            var near = seen.Where(g => g != player && (player == null || !g.transform.IsChildOf(player.transform))
                    && !Ancestors(g).Any(seen.Contains))
                .Select(g => (g, d: Vector2.Distance(center, g.transform.position))).Where(x => x.d <= 8f)
                .OrderBy(x => x.d).Take(30).ToList();
            sb.AppendLine("Near (" + near.Count + "):");
            foreach (var (g, d) in near)
            {
                var r = g.GetComponentInChildren<SpriteRenderer>();
                sb.AppendLine("  " + g.name + " at " + P(g.transform.position) + (r != null && r.enabled ? " sprite=" + SpriteName(r.sprite) : "") + " d=" + F(d));
            }
            return sb.ToString();
        }

        // One line per object (name, position for world objects, what its components show), children indented.
        // On screen (activeOnly) a group faded out (alpha 0) shows nothing, nor does an object showing nothing.
        static bool Tree(StringBuilder sb, GameObject g, int depth, bool activeOnly, string head = null)
        {
            if (activeOnly && g.GetComponent<CanvasGroup>() is { enabled: true, alpha: <= 0f }) return false;
            var details = Details(g, activeOnly);
            var children = new StringBuilder();
            bool shown = false;
            foreach (var c in g.transform.children.ToArray())
                if (!activeOnly || c.go.activeSelf) shown |= Tree(children, c.go, depth + 1, activeOnly);
            if (activeOnly && details.Length == 0 && !shown && depth > 1) return false;
            sb.Append(' ', depth * 2).Append(head ?? g.name);
            if (head == null && !activeOnly && !g.activeSelf) sb.Append(" [inactive]");
            if (!(g.transform is RectTransform) && g.transform.parentT == null || g.GetComponent<SpriteRenderer>() != null) sb.Append(" at " + P(g.transform.position));
            else if (g.GetComponent<Image>() != null && g.transform.localPosition != Vector3.zero) sb.Append(" at " + P(g.transform.localPosition));
            sb.AppendLine(details).Append(children);
            return true;
        }

        static string Details(GameObject g, bool activeOnly)
        {
            var sb = new StringBuilder();
            foreach (var c in g.comps)
            {
                if (c is Behaviour b && !b.enabled) { if (!activeOnly && (c is Graphic || c is Selectable)) sb.Append(" " + Kind(c) + "(off)"); continue; }
                switch (c)
                {
                    case Text t: if (!activeOnly || t.text != "") sb.Append(" text=" + Q(t.text)); break;
                    case TextMeshProUGUI t: if (!activeOnly || t.text != "") sb.Append(" text=" + Q(t.text)); break;
                    case Image i: sb.Append(" image=" + SpriteName(i.sprite)); if (i.fillAmount < 1) sb.Append(" fill=" + F(i.fillAmount)); break;
                    case SpriteRenderer r: if (r.enabled) sb.Append(" sprite=" + SpriteName(r.sprite)); break;
                    case Slider s: sb.Append(" slider=" + F(s.value) + " [" + F(s.minValue) + ".." + F(s.maxValue) + "]"); break;
                    case Toggle t: sb.Append(" toggle=" + (t.isOn ? "on" : "off")); break;
                    case InputField f: sb.Append(" input=" + Q(f.text)); break;
                    case Button bt: sb.Append(bt.interactable ? " button" : " button(disabled)"); break;
                    case CanvasGroup cg: if (cg.alpha < 1) sb.Append(" alpha=" + F(cg.alpha)); if (!cg.blocksRaycasts) sb.Append(" noclick"); break;
                }
            }
            return sb.ToString();
        }

        static IEnumerable<GameObject> Ancestors(GameObject g) { for (var t = g.transform.parentT; t != null; t = t.parentT) yield return t.go; }

        static string SpriteName(Sprite s) => s == null ? "none" : s.name.Length > 0 ? s.name : "(unnamed)";
        static string Kind(Component c) => c is Image ? "image" : c is Text || c is TextMeshProUGUI ? "text" : c.GetType().Name.ToLowerInvariant();
        static string Q(string s) => "\"" + (s ?? "").Replace("\n", "\\n") + "\"";
        static string F(float v) => v.ToString("0.##", CultureInfo.InvariantCulture);
        static string P(Vector2 v) => "(" + F(v.x) + ", " + F(v.y) + ")";
    }
}
