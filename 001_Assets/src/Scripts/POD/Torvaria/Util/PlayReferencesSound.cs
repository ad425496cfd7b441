/*
 * Plays the GUI sound for the selected GUIACType through the ReferencesSound singleton. This
 * happens at Start when autoPlay is set, on a direct Play call, or on an OnPlaySound message.
 */
using UnityEngine;

namespace Torvaria
{
    public class PlayReferencesSound : MonoBehaviour
    {
        public GUIACType type;
        public bool autoPlay;

        // Use this for initialization
        void Start()
        {
            if (autoPlay)
            {
                Play();
            }
        }

        public void Play()
        {
            ReferencesSound.Inst.Play(type);
        }

        /// <summary>
        /// Reachable through SendMessage with the name OnPlaySound.
        /// </summary>
        void OnPlaySound()
        {
            Play();
        }
    }
}
