/*
 * One star in the perk counter: activating it shows its lit state and spawns a particle effect,
 * and every star blinks when a perk is activated. Each time the component is enabled, OnEnable
 * looks up the main camera and, by name, the holder object that the particles are placed under.
 */
using Random = UnityEngine.Random;
using System;
using UnityEngine;

public class SkillPerkStar : MonoBehaviour
{
    [System.Serializable]
    public struct References
    {
        public Camera camera;
        public GameObject activeState;
        public GameObject particlePrefab;
        public GameObject particleHolder;

        public TweenFlash tweenFlash;
    }
    public References refs;

    void OnEnable()
    {
        refs.camera = Camera.main;
        refs.particleHolder = GameObject.Find("ParticleHolderX");
        GameEventSystem.EventManager.Connect( SimpleEvent.SKILLPERK_ACTIVATED, perkActivated);
        GameEventSystem.EventManager.Connect(SimpleEvent.SKILLPERK_DEACTIVATED, perkDeactivated);
    }

    void OnDisable()
    {
        GameEventSystem.EventManager.Disconnect(SimpleEvent.SKILLPERK_ACTIVATED, perkActivated);
        GameEventSystem.EventManager.Disconnect(SimpleEvent.SKILLPERK_DEACTIVATED, perkDeactivated);
    }

    void perkActivated() {
        refs.tweenFlash.playBlinkEffect();
    }

    void perkDeactivated() {
        
    }

    public void activate()
    {
        refs.activeState.SetActive(true);
        playParticles();
    }


    public void playParticles() {
        // The particle spawns at the star's world position as a child of the holder, so it needs
        // the holder found in OnEnable.
        Instantiate(refs.particlePrefab, transform.position, Quaternion.identity, refs.particleHolder.transform);
    }


}
