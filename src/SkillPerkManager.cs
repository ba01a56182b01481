/*
 * Counts collected stars toward a skill perk, lighting one star object per star and sending a
 * numbered audio event. When the star count reaches perkLimit, the perk-activated event goes out
 * and this manager's own handler marks it invincible, so further stars are ignored. A timed call
 * three seconds later hides the stars and clears that flag. Each perk deactivation raises the star
 * target by one, capped at the number of perk slots.
 */
#define PERK_MODE
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillPerkManager : MonoBehaviour
{

    [System.Serializable]
    public struct References
    {
        public List<GameObject> perkSlots;
        public List<SkillPerkStar> starObjects;
    }
    public References refs;

    const int INITIAL_PERK_LIMIT = 3;

    /// <summary>
    /// Stars needed to activate the perk; it starts at INITIAL_PERK_LIMIT in Start and grows in
    /// setPerkObjectives.
    /// </summary>
    int perkLimit;

    int collectedStars = 0;
    bool invincible;
    
    void Start()
    {
        perkLimit = INITIAL_PERK_LIMIT;
    }
    void OnEnable()
    {
        GameEventSystem.EventManager.Connect(SimpleEvent.STAR_COLLECTED, onStarCollected);
        GameEventSystem.EventManager.Connect(SimpleEvent.SKILLPERK_ACTIVATED, onPerkActivated);
        GameEventSystem.EventManager.Connect(SimpleEvent.SKILLPERK_DEACTIVATED, onPerkDeActivated);
        GameEventSystem.EventManager.Connect(SimpleEvent.INVINCIBLE_MODE_OFF, onInvisibleModeOff);
    }
    void OnDisable()
    {
        GameEventSystem.EventManager.Disconnect(SimpleEvent.STAR_COLLECTED, onStarCollected);
        GameEventSystem.EventManager.Disconnect(SimpleEvent.SKILLPERK_ACTIVATED, onPerkActivated);
        GameEventSystem.EventManager.Disconnect(SimpleEvent.SKILLPERK_DEACTIVATED, onPerkDeActivated);
        GameEventSystem.EventManager.Disconnect(SimpleEvent.INVINCIBLE_MODE_OFF, onInvisibleModeOff);
    }

    void onPerkActivated()
    {
        invincible = true;
    }

    void onPerkDeActivated()
    {
        invincible = false;
        setPerkObjectives();
    }

    void onInvisibleModeOff()
    {
        hideCounterObjects();
        invincible = false;
    }

    void onStarCollected()
    { 
        if (invincible)
            return;


        // collectedStars is also the index of the star object to light, so starObjects needs at
        // least perkLimit entries. With perkLimit 3, the first two stars light objects 0 and 1,
        // and the third finds collectedStars == 2 and activates the perk.
        if (collectedStars == perkLimit - 1) {
            GameEventSystem.EventManager.Send(SimpleEvent.SKILLPERK_ACTIVATED);
            refs.starObjects[collectedStars].activate();
            collectedStars++;
            playStarAudio();
            // Invoke calls the method by its name after 3 s of scaled time, so the string must
            // change if onInvisibleModeOff is renamed.
            Invoke("onInvisibleModeOff", 3f);
        }
        else
        {
            refs.starObjects[collectedStars].activate();
            collectedStars++;
            playStarAudio();
        }

     

    }


    /// <summary>
    /// For example, a limit of 3 with five slots becomes 4 and activates slots 0 to 3, and the star
    /// count restarts at 0.
    /// </summary>
    void setPerkObjectives()
    {
        collectedStars = 0;
        perkLimit += 1;

        if (perkLimit > refs.perkSlots.Count )
        {
            perkLimit = refs.perkSlots.Count;
        }

        for (int x = 0; x < perkLimit; x++)
        {
            refs.perkSlots[x].SetActive(true);
        }
    }

    /// <summary>
    /// Only the active-state objects are hidden; no particles play, unlike in activate.
    /// </summary>
    void hideCounterObjects() {
        collectedStars = 0;

        foreach (SkillPerkStar star in refs.starObjects)
        {
            star.refs.activeState.SetActive(false);
        }
    }

    void showCounterObjects() {
       
        foreach (SkillPerkStar star in refs.starObjects)
        {
            star.activate();
        }
    }


    void playStarAudio()
    {
        // A count above 5 sends no audio event.
        switch (collectedStars) {
            case 1:
                GameEventSystem.EventManager.Send(SimpleEvent.STAR_AUDIO_TRIGGER_1);
                break;
            case 2:
                GameEventSystem.EventManager.Send(SimpleEvent.STAR_AUDIO_TRIGGER_2);
                break;
            case 3:
                GameEventSystem.EventManager.Send(SimpleEvent.STAR_AUDIO_TRIGGER_3);
                break;
            case 4:
                GameEventSystem.EventManager.Send(SimpleEvent.STAR_AUDIO_TRIGGER_4);
                break;
            case 5:
                GameEventSystem.EventManager.Send(SimpleEvent.STAR_AUDIO_TRIGGER_5);
                break;
        }
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.R))
        {
            onStarCollected();

        }
    }

   
}
