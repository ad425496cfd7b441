/*
 * Scene singleton that loads GUI sound clips from Resources under Sounds/GUI and plays them with
 * NGUITools.PlaySound. Each GUIACType value lazily gets a GUI_FXS in a fixed array. Every Base_FXS
 * registers in a static list so that scene loads can drop cached clips. Playback goes through the
 * static playFunc delegate, which Awake sets to PlayImmediately, so Awake must run before any
 * Play.
 */
using UnityEngine;
using System.Collections;
using Fensanix;

namespace Torvaria
{
    public class ReferencesSound : MonoBehaviour
    {
        #region Declear
        public interface IReleasable
        {
            void Release();
        }
        #endregion

        #region Inner Class
        public class Base_FXS : IReleasable
        {
            public Base_FXS(string _path, string _file)
            {
                // The full Resources path, e.g. a file named Click under GUI becomes
                // Sounds/GUI/Click.
                Path = "Sounds/" + _path + "/" + _file;
                // Every instance is added to the shared static list and never removed, so
                // OnLevelWasLoaded reaches all of them.
                items.Add(this);
            }

            #region Delegates
            internal static Util.BaseDelegateParams playFunc = null;

            #endregion

            #region Public Functions
            public void Play()
            {
                // With effect sounds turned off in settings, nothing plays; Get is not affected by
                // this setting.
                if (!References.Inst.settingData.IsEffectSound)
                {
                    return;
                }

                Play(this);
            }

            public AudioClip Get()
            {
                // Delegates for the same static method compare equal, so while playFunc is
                // PlayImmediately the cache is bypassed and the clip is loaded on every call.
                if (playFunc == new Util.BaseDelegateParams(PlayImmediately))
                {
                    return Resources.Load<AudioClip>(Path);
                }
                else
                {
                    if (Cached == null)
                    {
                        Cached = Resources.Load<AudioClip>(Path);
                    }

                    return Cached;
                }
            }

            public void Release()
            {
                Cached = null;
            }
            #endregion

            #region Properties
            internal AudioClip Cached { get; set; }
            internal string Path { get; set; }
            #endregion

            #region Private Functions
            /// <summary>
            /// Relies on playFunc having been set, which only ReferencesSound.Awake does.
            /// </summary>
            private static void Play(Base_FXS _bs)
            {
                playFunc.Invoke(_bs);
            }

            internal static void PlayImmediately(object[] _params)
            {
                Base_FXS bs = _params[0] as Base_FXS;

                AudioClip as2 = Resources.Load<AudioClip>(bs.Path);

                NGUITools.PlaySound(as2);
            }

            /// <summary>
            /// Loads the clip on first use and reuses it until Release clears it.
            /// </summary>
            internal static void PlayCached(object[] _params)
            {
                Base_FXS bs = _params[0] as Base_FXS;

                if (bs.Cached == null)
                {
                    bs.Cached = Resources.Load<AudioClip>(bs.Path);
                }

                NGUITools.PlaySound(bs.Cached);
            }
            #endregion
        }

        public class GUI_FXS : Base_FXS
        {
            public GUI_FXS(string _file)
                : base("GUI", _file)
            {
            }
        }
        #endregion

        #region Declare
        GUI_FXS[] guiFXS;
        #endregion

        #region Singletone
        private static ReferencesSound instReferencesSound = null;
        /// <summary>
        /// Static, so the registered sound objects are shared across scene loads and instances.
        /// </summary>
        private static ArrayList items = new ArrayList();

        public static ReferencesSound Inst
        {
            get
            {
                return instReferencesSound;
            }
        }
        #endregion

        #region Entry Point
        void Awake()
        {
            // The condition handed to the check is that no instance is registered yet.
            Util.CheckCondition(instReferencesSound == null);

            instReferencesSound = this;

            Base_FXS.playFunc = Base_FXS.PlayImmediately;
            // Slots are indexed by the GUIACType integer value; an index outside 0 to 25 throws.
            guiFXS = new GUI_FXS[26];
        }
        #endregion

        #region Public Functions
        public void Play(GUIACType _type)
        {
            Play((int)_type);
        }

        public void Play(int _index)
        {
            if (guiFXS[_index] == null)
            {
                // The file name is the enum member's name, so each member needs a clip with the
                // same name under Sounds/GUI.
                guiFXS[_index] = new GUI_FXS(((GUIACType)_index).ToString());
            }

            guiFXS[_index].Play();
        }

        public AudioClip Get(GUIACType _type)
        {
            return Get((int)_type);
        }

        public AudioClip Get(int _index)
        {
            if (guiFXS[_index] == null)
            {
                guiFXS[_index] = new GUI_FXS(((GUIACType)_index).ToString());
            }
            return guiFXS[_index].Get();
        }

        #endregion

        #region Event

        /// <summary>
        /// Unity calls this after a scene loads; clearing every cached clip makes the next play
        /// load it again.
        /// </summary>
        void OnLevelWasLoaded(int _index)
        {
            foreach (IReleasable releasable in items)
            {
                releasable.Release();
            }
        }
        #endregion
    }
}
