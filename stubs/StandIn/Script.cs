// The input script: the player's hands, one command a line (# for comments):
//   wait S | frames N | press C | release C | tap C | value C X [Y] | hover PATH | click PATH | show PATH
// and what `show` prints: an object (where it stands and how it is turned, for a world object), its
// active state, and the texts, values and children under it (an inactive object's children are not shown).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace StandIn
{
    /// <summary>A component that `show` describes (texts, values).</summary>
    public interface IShown
    {
        string Shown { get; }
    }

    public static class Pointer
    {
        /// <summary>The UI object the pointer is over.</summary>
        public static GameObject Hovered { get; internal set; }

        /// <summary>Set by the UI stand-in: sends a pointer click to an object.</summary>
        internal static Action<GameObject> Click;
    }

    public static class Script
    {
        public static void Run(TextReader reader)
        {
            string line;
            int number = 0;
            while ((line = reader.ReadLine()) != null && !Host.QuitRequested)
            {
                number++;
                var text = line.Trim();
                if (text.Length == 0 || text.StartsWith("#")) continue;
                try { Execute(text); }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
                {
                    Log.Print("[Script] line " + number + ": " + e.Message);
                }
            }
        }

        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        public static void Execute(string command)
        {
            var parts = command.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            var verb = parts[0];
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            switch (verb)
            {
                case "wait": Host.Frames((int)Math.Round(Number(rest) / Time.FrameTime)); break;
                case "frames": Host.Frames(int.Parse(rest, CultureInfo.InvariantCulture)); break;
                case "press": Devices.Press(rest); break;
                case "release": Devices.Release(rest); break;
                case "tap": Devices.Press(rest); Host.Frame(); Devices.Release(rest); break;
                case "value":
                    var v = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    Devices.Set(v[0], new Vector2(Number(v[1]), v.Length > 2 ? Number(v[2]) : 0f));
                    break;
                case "hover": Pointer.Hovered = Require(rest); break;
                case "click":
                    var target = Require(rest);
                    Pointer.Hovered = target;
                    if (Pointer.Click == null) throw new ArgumentException("no UI to click on");
                    Pointer.Click(target);
                    break;
                case "show": Show(rest); break;
                default: throw new ArgumentException("unknown command '" + verb + "'");
            }
        }

        static GameObject Require(string path) => Resolve(path) ?? throw new ArgumentException("no object at '" + path + "'");

        static IEnumerable<GameObject> Roots() =>
            Host.objects.Where(g => !g.destroyed && g.transform.parent == null && !g.isAsset).ToList();

        /// <summary>An object by its path of names from a root; the first name may also be any object's. A
        /// name after the first may end in [n] for the n-th child of that name (from 1), as in a list of rows.</summary>
        public static GameObject Resolve(string path)
        {
            var names = path.Trim('/').Split('/');
            foreach (var start in Roots().Where(g => g.name == names[0])
                         .Concat(Roots().SelectMany(r => r.SelfAndDescendants(true)).Where(g => g.name == names[0])))
            {
                var t = start.transform;
                foreach (var name in names.Skip(1))
                {
                    var indexed = System.Text.RegularExpressions.Regex.Match(name, @"^(.*)\[(\d+)\]$");
                    var childName = indexed.Success ? indexed.Groups[1].Value : name;
                    int n = indexed.Success ? int.Parse(indexed.Groups[2].Value, CultureInfo.InvariantCulture) : 1;
                    t = t.children.Where(c => !c.destroyed && c.gameObject.name == childName).Skip(n - 1).FirstOrDefault();
                    if (t == null) break;
                }
                if (t != null) return t.gameObject;
            }
            return null;
        }

        public static void Show(string path)
        {
            var sb = new StringBuilder();
            if (path == "" || path == "/")
                foreach (var root in Roots()) Describe(root, 0, sb);
            else
                Describe(Require(path), 0, sb);
            foreach (var line in sb.ToString().TrimEnd('\n').Split('\n')) Log.Print(line);
        }

        static string Texts(GameObject go) =>
            string.Concat(go.components.OfType<IShown>().Select(c => c.Shown)) + string.Concat(go.transform.children.Select(c => Texts(c.gameObject)));

        static void Describe(GameObject go, int depth, StringBuilder sb)
        {
            // A blank object that the host made for an unset reference is shown only when it holds text.
            if (go.isBlank && string.IsNullOrEmpty(Texts(go))) return;
            sb.Append(' ', depth * 2).Append(go.name);
            if (!go.activeSelf) sb.Append(" (inactive)");
            if (depth == 0 && !(go.transform is RectTransform))
            {
                Vector3 p = go.transform.position, r = go.transform.eulerAngles;
                sb.Append(string.Format(CultureInfo.InvariantCulture, "  at ({0:0.00}, {1:0.00}, {2:0.00}) rotation ({3:0}, {4:0}, {5:0})", p.x, p.y, p.z, r.x, r.y, r.z));
            }
            foreach (var shown in go.components.OfType<IShown>())
            {
                var text = shown.Shown;
                if (!string.IsNullOrEmpty(text)) sb.Append("  ").Append(shown.GetType().Name).Append(": ").Append(text.Replace("\n", "\\n"));
            }
            sb.Append('\n');
            if (!go.activeSelf) return;
            foreach (var child in go.transform.children.Where(c => !c.destroyed)) Describe(child.gameObject, depth + 1, sb);
        }
    }
}
