using System.Collections;
using UnityEngine;

namespace Com.NorvoNix
{
    /// <summary>
    /// The game's music (s0 the menu's, s1 the level's) and sound effects (s2 a pillar counted,
    /// s3 a death).
    /// </summary>
    public class SoundMgr : MonoBehaviour
    {
        public static SoundMgr instance;
        public AudioSource s0;
        public AudioSource s1;
        public AudioSource s2;
        public AudioSource s3;

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Plays track 0 (menu music) or 1 (level music) and stops the other.
        /// </summary>
        public void Play(int track)
        {
            if (track == 0)
            {
                s1.Stop();
                s0.Play();
            }
            else
            {
                s0.Stop();
                s1.Play();
            }
        }

        public void Play(float delay, int track)
        {
            StartCoroutine(PlayAfter(delay, track));
        }

        IEnumerator PlayAfter(float delay, int track)
        {
            yield return new WaitForSeconds(delay);
            Play(track);
        }

        public void Mute(bool mute)
        {
            s0.mute = mute;
            s1.mute = mute;
            s2.mute = mute;
            s3.mute = mute;
        }
    }
}
