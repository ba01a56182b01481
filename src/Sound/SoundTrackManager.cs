/*
 * Starts the soundtrack AudioSource when the game-start event fires and stops it when the game-end
 * event fires. It subscribes to both events in Start.
 */
using GameEventSystem;
using UnityEngine;

namespace Sound
{
    public class SoundTrackManager : MonoBehaviour
    {
        public References refs;

        /// <summary>
        /// Subscription happens in Start, so game events raised before this object's Start runs are
        /// not heard.
        /// </summary>
        void Start()
        {
            EventManager.Connect(SimpleEvent.GAME_START, onGameStart);
            EventManager.Connect(SimpleEvent.GAME_END, onGameEnd);
        }

        void onGameEnd()
        {
            refs.audioSource.Stop();
        }

        void onGameStart()
        {
            refs.audioSource.Play();
        }


        [System.Serializable]
        public struct References
        {
            public AudioSource audioSource;
        }
    }
}
