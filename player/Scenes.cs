using System;
using System.Linq;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The scene table: each scene of the game with the root components its scene would hold.
    /// Types are named, and looked up in the game's assemblies, so a scene lists its roots whether or not
    /// every class is in the build yet; a missing one is reported when the scene loads.
    /// </summary>
    public static class Scenes
    {
        public const string First = "Launcher";

        static readonly (string scene, string[] roots)[] table =
        {
            ("Launcher", new[] { "Torvaria.ResourcesDownloader" }),
            ("Login", new[] { "Torvaria.LoginSelectUI" }),
            ("Lobby", new[] { "Torvaria.LobbySceneLauncher", "Torvaria.LobbySceneLogic" }),
        };

        public static void Register()
        {
            foreach (var (scene, roots) in table)
                SceneTable.Register(scene, () =>
                {
                    foreach (string r in roots)
                    {
                        Type t = Find(r);
                        if (t == null) Console.Error.WriteLine("! scene " + scene + ": class " + r + " is not in the build");
                        else SceneTable.CreateRoot(t.Name, t);
                    }
                });
        }

        static Type Find(string _name)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(_name)).FirstOrDefault(t => t != null)
                ?? Type.GetType(_name + ", Torvaria");
        }
    }
}
