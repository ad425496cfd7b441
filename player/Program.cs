using System;
using System.IO;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The Unity player's part: settings, the scene table, the first scene, then typed commands from standard input.
    ///   dotnet run --project player -- [--server http://127.0.0.1:PORT] [--data DIR] [--save DIR] [--development] [--scene NAME]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] _args)
        {
            string data = Arg(_args, "--data", Path.Combine(AppContext.BaseDirectory));
            string save = Arg(_args, "--save", Path.Combine(Path.GetTempPath(), "torvaria-save"));
            Application.dataPath = Path.GetFullPath(data);
            Application.persistentDataPath = save;
            Debug.isDebugBuild = Array.IndexOf(_args, "--development") >= 0;   // Unity's "Development Build": the developers' cheats and log window
            Resources.rootFolder = Path.Combine(Application.dataPath, "Resources");
            Placeholders.MaxDepth = 8;   // list cells made from placeholder cells sit one level deeper than a scene's widgets
            Scenes.Register();
            Application.LoadLevel(Arg(_args, "--scene", Scenes.First));   // a test scene played on its own, as the editor's play button
            Engine.Frames(2);
            Commands.Settle();

            TextWriter o = Console.Out;
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try { if (!Commands.Run(line, o)) break; }
                catch (Exception e) { o.WriteLine("! " + e.Message); Console.Error.WriteLine("! " + e); }
                if (Application.quitRequested) { o.WriteLine("(the game quit)"); break; }
            }
            Application.Quit();
            return 0;
        }

        static string Arg(string[] _args, string _name, string _default)
        {
            int i = Array.IndexOf(_args, _name);
            return i >= 0 && i + 1 < _args.Length ? _args[i + 1] : _default;
        }
    }
}
