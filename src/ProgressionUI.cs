/*
 * Drives the progression bar image and the "level/MAX_LEVELS" label using two per-frame fill modes
 * that tick on real time rather than scaled time. GAME_START clears the bar and turns both modes
 * on. END_REACHED shows the won screen, sets the label to the maximum and freezes the game with
 * timeScale 0. Progression pushes step and level data through the public update methods, which set
 * the label and either jump the fill or set a target for the smooth mode.
 */
#define PERK_MODE

using System;
using UnityEngine;
using UnityEngine.UI;

public class ProgressionUI : MonoBehaviour
{
    [System.Serializable]
    public struct References
    {
        public Text highScoreLabel;
        public Text levelLabel;
        public Image progressionSlider;
        public GameObject gameWonScreen;
    }
    public References refs;

    const string MAX_LEVELS = "50";
    /// <summary>
    /// Seconds of real time between smooth-mode ticks.
    /// </summary>
    float updateInterval     = 0.01f;                //How long you want the update interval to be.

    /// <summary>
    /// Shared by both fill modes: whichever mode ticks stores the current time, which also delays
    /// the other mode's next tick.
    /// </summary>
    double lastInterval;                           //Time at last update.

    bool isSmoothUpdate = false;
    bool isLinearUpdate = true;
    float smoothStartValue    = 0.0f;
    float smoothEndValue      = 0.0f;

    float linearUpdateInterval  = 0.01f;
    float linearSpeed; 
    float fullFallSpeed        = 0.0034f;
    float slowedFallSpeed      = 0.00016190475f;
    float fillSpeed            = 0.2f;
    int nextLvl;
    bool fullSpeed              = false;
    float incrementSpeed;
    int steps;

    bool started = false;


    void Start()
    {
        initializeUI();
    }

    private void initializeUI() {
        refs.levelLabel.text = "1/" + MAX_LEVELS;
        refs.highScoreLabel.text = "";
        // Reads the stored high score through GameManager.instance, which must already exist when
        // this Start runs.
        refs.highScoreLabel.text = GameManager.instance.refs.scoreManager.getHighScore().ToString();
        fullSpeed = false;
        started = false;
        refs.gameWonScreen.SetActive(false);
    }

    void OnEnable()
    {
        GameEventSystem.EventManager.Connect(SimpleEvent.GAME_START, onGameStart);
        GameEventSystem.EventManager.Connect(SimpleEvent.END_REACHED, onEndReached);
    }

    void OnDisable()
    {
        GameEventSystem.EventManager.Disconnect(SimpleEvent.GAME_START, onGameStart);
        GameEventSystem.EventManager.Disconnect(SimpleEvent.END_REACHED, onEndReached);
    }


    /// <summary>
    /// fullSpeed is set true here, so the linear mode skips its ramp and adds incrementSpeed at
    /// whatever value it holds.
    /// </summary>
    void onGameStart()
    {
        refs.progressionSlider.fillAmount = 0f;

        lastInterval = Time.realtimeSinceStartup;
        started = true;
        fullSpeed = true;
        isSmoothUpdate = true;
    }

    void onEndReached() {
        refs.levelLabel.text = MAX_LEVELS + "/" + MAX_LEVELS;
        refs.gameWonScreen.SetActive(true);
        Time.timeScale = 0f;

        isSmoothUpdate = false;
        started = false;
    }

    void Update()
    {
        if (isSmoothUpdate) {
            sliderSmoothUpdate();
        }


        if (isLinearUpdate) {
            sliderLinearUpdate();
        }


     }

    /// <summary>
    /// Every 0.01 s of real time this adds 0.01 until the target is reached; landing exactly on 1
    /// wraps the bar to 0, moves the label to nextLvl + 1 and ends smooth mode. Filling from 0.2 to
    /// a target of 0.4 takes about 20 ticks.
    /// </summary>
    void sliderSmoothUpdate()
    {
        float time           = Time.realtimeSinceStartup;
        
        if (time > lastInterval + updateInterval)
        {
           
            if (refs.progressionSlider.fillAmount < smoothEndValue)
            {
                refs.progressionSlider.fillAmount  += 0.01f;
                if (refs.progressionSlider.fillAmount == 1)
                {
                    refs.progressionSlider.fillAmount   = 0.0f;
                    refs.levelLabel.text        = (nextLvl + 1).ToString() + "/" + MAX_LEVELS;
                    isSmoothUpdate              = false;
                }
            }
            lastInterval            = time;
        }
    }


    public void updateProgressionByStep(int currentStep, LevelData data)
    {
        steps                               = data.stepsInLevel;
        // For example, step 3 of 12 gives perc 25 and a fill of 0.25.
        float perc                          = ((float)currentStep / data.stepsInLevel) * 100;

        refs.progressionSlider.fillAmount   = perc / 100;
        refs.levelLabel.text                = data.level.ToString() + "/" + MAX_LEVELS;
    }

    public void updateProgressionSmoothly(int currentStep, LevelData data, bool reset)
    {
        steps                               = data.stepsInLevel;
        isSmoothUpdate                      = true;
        smoothStartValue                    = refs.progressionSlider.fillAmount;          
       
        float value                         = ((float)currentStep / data.stepsInLevel) * 100;
       
        // Start value is already 0..1 while the step value is 0..100, so only the step value is
        // divided by 100.
        smoothEndValue                      = smoothStartValue + value/100;
        refs.levelLabel.text                = data.level.ToString() + "/" + MAX_LEVELS;
        // Stored for the wrap in the fill modes, which then show the level after this one.
        nextLvl                             = data.level;
    }

    /// <summary>
    /// Only the label changes here; the fill is left to the per-frame modes.
    /// </summary>
    public void  updateProgressionContinuously(int currentStep, LevelData data)
    {
        refs.levelLabel.text                = data.level.ToString() + "/" + MAX_LEVELS;
    }

 



    /// <summary>
    /// Runs only between GAME_START and END_REACHED. Every linearUpdateInterval of real time it
    /// adds incrementSpeed to the fill while the fill is below 1. When the fill lands exactly on 1,
    /// it wraps to 0 and the label shows nextLvl + 1.
    /// </summary>
    void sliderLinearUpdate()
    {
        if (!started) {
            return;
        }

        float time = Time.realtimeSinceStartup;
   
        if (time > lastInterval + linearUpdateInterval)
        {
            if (refs.progressionSlider.fillAmount < 1)
            {
                if (! fullSpeed) {
                    // Starting from 0, a single tick adds 2.0, which already exceeds
                    // fullFallSpeed, so the following tick sets fullSpeed and the ramp ends.
                    if (incrementSpeed < fullFallSpeed) {
                        incrementSpeed                  += 2.0f;
                    } else {
                        fullSpeed                       = true;
                    }                    
                }

                refs.progressionSlider.fillAmount       += incrementSpeed;

                if (refs.progressionSlider.fillAmount == 1)
                {
                    refs.progressionSlider.fillAmount   = 0.0f;
                    refs.levelLabel.text                = (nextLvl + 1).ToString() + "/" + MAX_LEVELS;
                     
                }
            }
            lastInterval = time;
        }
    }
}
