using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// Typed commands, one a line, as a person would give them to the running game:
    ///   tap PATH | fire PATH METHOD [ARG...] | type PATH TEXT | submit PATH TEXT | touch X Y | touch PATH
    ///   key KEY | hold KEY SECONDS | frames N | seconds S | dump [PATH] | where PATH | quit
    ///   drag X1 Y1 X2 Y2 | tilt X Y Z | gui [BUTTON] | transform PATH   (the developers' test scenes)
    /// PATH is a GameObject path from a root ("UIRoot/Login/Guest"), or a name found anywhere; "PARENT/NAME#2" is the second
    /// active child of PARENT named NAME ("PARENT/*#2" of any name), "PARENT/NAME~TEXT" the one showing a label that reads TEXT; a part of a path may
    /// also name a field of the object's scripts that holds an object (as the scene's references do: "LobbySceneLogic/shopUpperObject").
    /// </summary>
    public static class Commands
    {
        public static bool Run(string _line, TextWriter _out)
        {
            string line = _line.Trim();
            if (line == "" || line.StartsWith("#")) return true;
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string rest(int i) => string.Join(" ", w.Skip(i));
            switch (w[0])
            {
                case "quit": return false;
                case "scene": Application.LoadLevel(w[1]); Engine.Frames(2); break;   // a test scene of the scene table (the editor's play button)
                case "frames": Engine.Frames(int.Parse(w[1])); break;
                case "seconds": Engine.Seconds(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture)); break;
                case "dump":
                    _out.WriteLine(w.Length > 1 ? NGUIDump.Dump(Find(rest(1))) : NGUIDump.Dump());
                    break;
                case "inspect":     // the object's scripts as the editor's inspector shows them: their public fields of plain values
                    foreach (MonoBehaviour mb in Find(rest(1)).GetComponents<MonoBehaviour>())
                        _out.WriteLine(mb.GetType().Name + string.Concat(mb.GetType().GetFields().Where(f => f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string))
                            .Select(f => " " + f.Name + "=" + Convert.ToString(f.GetValue(mb), System.Globalization.CultureInfo.InvariantCulture))));
                    break;
                case "where":   // where an object and its children stand in the world and face (the units under a parent, after a touch)
                    Transform at = Find(rest(1)).transform;
                    _out.WriteLine(rest(1) + " at " + at.position + " facing " + at.forward);
                    foreach (Transform c in at) _out.WriteLine("  " + c.name + " at " + c.position + " facing " + c.forward);
                    break;
                case "tap":
                    if (!UICamera.Tap(Find(rest(1)))) _out.WriteLine("! not tappable: " + rest(1));
                    Engine.Frames(1);
                    break;
                case "touch":   // a finger on the screen itself (the battle's ground or a unit): at X Y, or where the camera shows PATH
                    float x;
                    Input.SetMousePosition(w.Length == 3 && float.TryParse(w[1], out x) ? new Vector3(x, float.Parse(w[2]), 0f) : Camera.main.WorldToScreenPoint(Find(rest(1)).transform.position));
                    Input.PressMouse(); Engine.Frames(1); Input.ReleaseMouse(); Engine.Frames(1);
                    break;
                case "drag":    // a finger pressed at X1 Y1, moved to X2 Y2 over a few frames, lifted there
                    float[] d = w.Skip(1).Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    Input.SetMousePosition(new Vector3(d[0], d[1], 0f)); Input.PressMouse(); Engine.Frames(1);
                    for (int i = 1; i <= 5; i++) { Input.SetMousePosition(new Vector3(d[0] + (d[2] - d[0]) * i / 5f, d[1] + (d[3] - d[1]) * i / 5f, 0f)); Engine.Frames(1); }
                    Input.ReleaseMouse(); Engine.Frames(1);
                    break;
                case "tilt":    // the device tilted: Input.acceleration (in g) until the next tilt
                    Input.SetAcceleration(new Vector3(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(w[2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(w[3], System.Globalization.CultureInfo.InvariantCulture)));
                    break;
                case "gui":     // the OnGUI buttons drawn, or a click on the one reading BUTTON
                    if (w.Length > 1) { GUILayout.Press(rest(1)); Engine.Frames(1); }
                    else _out.WriteLine("GUI: " + string.Join(" | ", GUILayout.Drawn));
                    break;
                case "transform":   // the object's Transform as the editor's inspector shows it
                    Transform t = Find(rest(1)).transform;
                    _out.WriteLine(rest(1) + " position=" + t.position + " rotation=" + t.eulerAngles + (t.gameObject.activeInHierarchy ? "" : " (off)"));
                    break;
                case "fire":
                    if (!EventDelegate.Fire(Find(w[1]), w[2], w.Skip(3).Select(Arg).ToArray())) _out.WriteLine("! no method " + w[2] + " on " + w[1]);
                    Engine.Frames(1);
                    break;
                case "type":
                case "submit":
                    if (!UIInput.Type(Find(w[1]), rest(2), w[0] == "submit")) _out.WriteLine("! no input at " + w[1]);
                    Engine.Frames(1);
                    break;
                case "key":
                    Input.PressKey(Key(w[1])); Engine.Frames(1); Input.ReleaseKey(Key(w[1])); Engine.Frames(1);
                    break;
                case "hold":
                    Input.PressKey(Key(w[1])); Engine.Seconds(float.Parse(w[2], System.Globalization.CultureInfo.InvariantCulture)); Input.ReleaseKey(Key(w[1])); Engine.Frames(1);
                    break;
                default: _out.WriteLine("! unknown command: " + w[0]); return true;
            }
            Settle();
            return true;
        }

        /// <summary>
        /// Game time runs faster than the network: while requests are on the way, frames go on in real time
        /// (as on a device) until every answer is in and handled, then a few frames more.
        /// </summary>
        public static void Settle(int _timeoutSeconds = 30)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            while (sw.Elapsed.TotalSeconds < _timeoutSeconds)
            {
                if (WWW.Pending == 0)
                {
                    int answered = WWW.Answered;
                    Engine.Frames(3);
                    if (WWW.Pending == 0 && WWW.Answered == answered) return;   // no answer came in during them, perhaps unhandled
                }
                System.Threading.Thread.Sleep(2);
                Engine.Frames(1);
            }
        }

        /// A typed argument: a whole number is a number (as a scene's int parameter), else text.
        static object Arg(string _word) { int n; return int.TryParse(_word, out n) ? (object)n : _word; }

        static KeyCode Key(string _name) { return (KeyCode)Enum.Parse(typeof(KeyCode), _name, true); }

        /// An object that is off (a scene's button still calls its scripts): by path from a root, or by name.
        static GameObject FindOff(string _path)
        {
            string[] p = _path.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (Transform t in Resources.FindObjectsOfTypeAll<Transform>())
            {
                if (t.name != p[0] || (p.Length > 1 && t.parent != null)) continue;
                Transform found = p.Length > 1 ? t.Find(p[1]) : t;
                if (found != null) return found.gameObject;
            }
            return null;
        }

        static GameObject Find(string _path)
        {
            // "PARENT/NAME~TEXT": the active child named NAME that shows a label reading TEXT (cells in a table's order)
            int tilde = _path.LastIndexOf('~'), slash = _path.LastIndexOf('/');
            if (tilde > slash && slash > 0)
            {
                Transform parent = Find(_path.Substring(0, slash)).transform;
                string name = _path.Substring(slash + 1, tilde - slash - 1), text = _path.Substring(tilde + 1);
                GameObject cell = parent.Cast<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name && g.activeSelf
                    && g.GetComponentsInChildren<UILabel>().Any(l => l.text == text));
                if (cell == null) throw new ArgumentException("no object " + _path);
                return cell;
            }
            // "PARENT/NAME#N": the N-th active child named NAME (list cells made from one prefab share a name), "PARENT/*#N" whatever its name
            int hash = _path.LastIndexOf('#');
            if (hash > slash && slash > 0)
            {
                Transform parent = Find(_path.Substring(0, slash)).transform;
                string name = _path.Substring(slash + 1, hash - slash - 1);
                GameObject nth = parent.Cast<Transform>().Select(t => t.gameObject).Where(g => (g.name == name || name == "*") && g.activeSelf)
                    .Skip(int.Parse(_path.Substring(hash + 1)) - 1).FirstOrDefault();
                if (nth == null) throw new ArgumentException("no object " + _path);
                return nth;
            }
            GameObject go = GameObject.Find(_path) ?? FindOff(_path) ?? ByFields(_path);
            if (go == null) throw new ArgumentException("no object " + _path);
            return go;
        }

        /// A path whose parts are children's names or fields of the scripts on the object before them.
        static GameObject ByFields(string _path)
        {
            string[] parts = _path.Split('/');
            GameObject go = GameObject.Find(parts[0]) ?? FindOff(parts[0]);
            for (int i = 1; i < parts.Length && go != null; i++)
            {
                Transform child = go.transform.Find(parts[i]);
                go = child != null ? child.gameObject : go.GetComponents<MonoBehaviour>()
                    .Select(c => c.GetType().GetField(parts[i])?.GetValue(c))
                    .Select(v => v as GameObject ?? (v as Component)?.gameObject).FirstOrDefault(g => g != null);
            }
            return go;
        }
    }
}
