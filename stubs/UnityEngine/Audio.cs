// Stand-in for Unity's audio: no sound device here, so each call prints the object and the clip,
// to show what would be heard.
using System;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play() => Console.WriteLine($"{name}: plays {clip?.name}");
        public void Stop() => Console.WriteLine($"{name}: stops {clip?.name}");
        public void PlayOneShot(AudioClip oneShot) => Console.WriteLine($"{name}: plays {oneShot?.name}");
    }
}
