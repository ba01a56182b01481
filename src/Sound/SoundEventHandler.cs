/*
 * Plays one clip as a one-shot on this object's AudioSource whenever onEvent is called. setup must
 * run first, to fetch that source and store the clip.
 */
using UnityEngine;

namespace Sound
{
    public class SoundEventHandler : MonoBehaviour
    {
        public References refs;
        AudioClip mAudioClip;

        public void setup(AudioClip audioClip)
        {
            refs.audioSource = GetComponent<AudioSource>();
            mAudioClip = audioClip;
        }

        public void onEvent()
        {
            // If no AudioSource is attached, setup leaves this null and events are ignored without
            // sound.
            if (refs.audioSource != null)
            {
                refs.audioSource.PlayOneShot(mAudioClip);
            }
        }

        [System.Serializable]
        public struct References
        {
            public AudioSource audioSource;
        }
    }
}
