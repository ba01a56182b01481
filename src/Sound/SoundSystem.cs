/*
 * In Awake, creates one child SoundEventHandler for each enabled sound configuration and gives it
 * the configuration's clip. It then connects the handler to that configuration's game event, so
 * the clip plays whenever the event fires. Disabled entries get no handler and no subscription.
 */
using UnityEngine;

namespace Sound
{
    public class SoundSystem : MonoBehaviour
    {
        public References refs;


        private void Awake()
        {
            foreach (SoundConfig soundConfiguration in soundConfigurations)
            {
                if (soundConfiguration.enabled)
                {
                    SoundEventHandler soundEventHandler = Instantiate(refs.soundEventHandlerPrefab);
                    // Passing true keeps the instance's world transform while it is reparented
                    // under this object.
                    soundEventHandler.transform.SetParent(transform, true);
                    soundEventHandler.setup(soundConfiguration.audioClip);

                    GameEventSystem.EventManager.Connect(soundConfiguration.simpleEvent, soundEventHandler.onEvent);
                }
            }
        }


        [System.Serializable]
        public struct References
        {
            public SoundEventHandler soundEventHandlerPrefab;
        }

        public SoundConfig[] soundConfigurations;

        [System.Serializable]
        public struct SoundConfig
        {
            public SimpleEvent simpleEvent;
            public AudioClip audioClip;
            public bool enabled;
        }
    }
}
