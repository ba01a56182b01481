/*
 * Tracks which entry of the configured level list is current, turns a 0..1 progress value into
 * level completions, and counts progression steps while a skill perk is active so it can end the
 * perk. Keys A, P and Q send the start, star and end events, and while started, Update feeds a
 * rising value into setProgress. When the fill reaches 1, setProgress advances the level and
 * broadcasts level completion, and this class's own handler for that event resets the fed value to
 * 0. initializeProgression needs at least one entry in levels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Progression : MonoBehaviour
{

    const int PERK_STEPS_LIMIT                      = 4;
    const bool USE_CONSTANT_PROGRESSION             = true;

    [System.Serializable]
    public struct References
    {
        public ProgressionUI    UI;
        public List<LevelData>    levels;

    }   
    public References refs;

    int         currentStep                         = 0;
    public int  currentLevel                        = 0;
    float       progressPerc                        = 0;
    float    stepsInLevel;

    bool        perkActivated                       = false;

    int         perkStepsCompleted                  = 0;

    bool        started                             = false;

    float       fakeDebugProgress                   = 0.0f;








    void Start()
    {
        initializeProgression();

    }


    void Update()
    {
        if (Input.GetKeyUp(KeyCode.A))
        {
            GameEventSystem.EventManager.Send(SimpleEvent.GAME_START);
            started = true;
        }


        // Each frame adds 0.005, so the fill passes 1 after roughly 200 frames; feeding stops once
        // the last entry in levels is current.
        if (started && currentLevel < refs.levels.Count - 1) {

            fakeDebugProgress += 0.005f;
            setProgress(fakeDebugProgress);
        }
        

        if (Input.GetKeyUp(KeyCode.P))
        {
            GameEventSystem.EventManager.Send(SimpleEvent.STAR_COLLECTED);
        }
        if(Input.GetKeyUp(KeyCode.Q))
        {
            GameEventSystem.EventManager.Send(SimpleEvent.END_REACHED);
            started = false;
        }
         
    }

    private void initializeProgression() {
        progressPerc = 0;
        currentStep  = 0;
        currentLevel = 0;
        perkStepsCompleted = 0;
        stepsInLevel = refs.levels[0].stepsInLevel;
    }

    public void setProgress(float value)
    {
        refs.UI.refs.progressionSlider.fillAmount = value;
     
        // Image.fillAmount is clamped to 0..1, so any fed value of 1 or more lands exactly on 1
        // and counts as a completed level.
        if (refs.UI.refs.progressionSlider.fillAmount == 1)
        {
            currentStep = 0;
            currentLevel += 1;
            GameEventSystem.EventManager.Send(SimpleEvent.PROGRESSION_LEVEL_COMPLETED);

            if (currentLevel < refs.levels.Count)
            {
                refs.UI.updateProgressionContinuously(currentStep, refs.levels[currentLevel]);
            }
            
            progressPerc = 0;
        }
    }

    void OnEnable() {
        GameEventSystem.EventManager.Connect(SimpleEvent.PROGRESSION_STEP_COMPLETED, progressionStepCompleted);
        GameEventSystem.EventManager.Connect(SimpleEvent.PROGRESSION_LEVEL_COMPLETED, progressionLevelCompleted);
        GameEventSystem.EventManager.Connect(SimpleEvent.SKILLPERK_ACTIVATED, onPerkActivated);
    }

    void OnDisable() {
        GameEventSystem.EventManager.Disconnect(SimpleEvent.PROGRESSION_STEP_COMPLETED, progressionStepCompleted);
        GameEventSystem.EventManager.Disconnect(SimpleEvent.PROGRESSION_LEVEL_COMPLETED, progressionLevelCompleted);
        GameEventSystem.EventManager.Disconnect(SimpleEvent.SKILLPERK_ACTIVATED, onPerkActivated);
    }

    void onPerkActivated() {
        perkActivated = true;
    }

    /// <summary>
    /// Once currentLevel has moved past the end of levels, the last entry's number is returned
    /// instead.
    /// </summary>
    public int getCurrentLevel() {
        if (currentLevel < refs.levels.Count)
        {
            return refs.levels[currentLevel].level;
        } else
        {
            return refs.levels[currentLevel - 1].level;
        }
    }

    /// <summary>
    /// Counting starts on the first step after activation: steps one to four raise the counter to
    /// PERK_STEPS_LIMIT, and the fifth sends SKILLPERK_DEACTIVATED and clears both the counter and
    /// the flag. Steps taken while no perk is active are ignored.
    /// </summary>
    void progressionStepCompleted() {
        if (perkActivated)
        {
            if (perkStepsCompleted == PERK_STEPS_LIMIT)
            {
                GameEventSystem.EventManager.Send(SimpleEvent.SKILLPERK_DEACTIVATED);
                perkStepsCompleted = 0;
                perkActivated      = false;
            } else {
                perkStepsCompleted++;
            }
        }
    }

    void progressionLevelCompleted() {
        
        fakeDebugProgress = 0.0f;
    }

    /// <summary>
    /// Sets the bar to the current step's share of the current level; this is skipped once the
    /// index is past the list.
    /// </summary>
    void updateProgression()
    {
        if (currentLevel <= refs.levels.Count - 1) {
            refs.UI.updateProgressionByStep(currentStep, refs.levels[currentLevel]);
        }
    
        
    }

}
