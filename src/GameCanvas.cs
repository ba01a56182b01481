/*
 * Drives the in-game score canvas. While the canvas is visible, it turns game-end, debug
 * level-completed and example-canvas events into named canvas-flow transitions, and it disconnects
 * the same handlers when the canvas disappears. On appearing it resets the score label to "0" and
 * starts the city manager. Each frame, Update copies the round score into the label, and before
 * appearing the canvas sets a target frame rate of 60.
 */
using UnityEngine;
using P7.CanvasFlow;
using GameEventSystem;
using TMPro;

// a canvas controller to be attached to a unity canvas
public class GameCanvas : CanvasController
{
    [System.Serializable]
    public struct References
    {
        public TMP_Text scoreLabel;
        public BitCityManager cityManager;
    }

    public References refs;

    protected override void CanvasDidAppear()
    {
        base.CanvasDidAppear();

        EventManager.Connect(SimpleEvent.GAME_END, onGameEnd);

        // connect to debug button levelcomplete event
        EventManager.Connect(SimpleEvent.DEBUG_BUTTON_LEVEL_COMPLETED, onLevelCompleted);

        // connect to example canvas event
        EventManager.Connect(SimpleEvent.EXAMPLE_CANVAS_SHOW, onExampleEvent);

        refs.scoreLabel.text = "0";
        refs.cityManager.StartGame();
    }

    protected override void CanvasDidDisappear()
    {
        base.CanvasDidDisappear();

        // Each Connect made in CanvasDidAppear is undone here with the same handler, so events
        // raised while this canvas is hidden start no transitions from it.
        EventManager.Disconnect(SimpleEvent.GAME_END, onGameEnd);

        // disconnect from debug button levelcomplete event
        EventManager.Disconnect(SimpleEvent.DEBUG_BUTTON_LEVEL_COMPLETED, onLevelCompleted);

        // disconnect to example canvas event
        EventManager.Disconnect(SimpleEvent.EXAMPLE_CANVAS_SHOW, onExampleEvent);
    }

    private void onGameEnd()
    {
        PerformTransitionWithIdentifier("onGameEnd");
    }

    private void onLevelCompleted()
    {
        PerformTransitionWithIdentifier("onLevelCompletedShow");
    }

    private void onExampleEvent()
    {
        PerformTransitionWithIdentifier("onExampleCanvasEvent");
    }

    private void Update()
    {
        updateScoreLabel();
    }

    void updateScoreLabel()
    {
        if (refs.scoreLabel == null)
            return;

        // The text is compared first so that it is only reassigned when the score changes; for
        // example, a round score of 12 against a label already showing "12" leaves the label
        // untouched.
        if(refs.scoreLabel.text != GameManager.instance.refs.scoreManager.getRoundScore().ToString())
        {
            refs.scoreLabel.text = GameManager.instance.refs.scoreManager.getRoundScore().ToString();
        }
    }

	protected override void CanvasWillAppear() {
		base.CanvasWillAppear();
        Application.targetFrameRate = 60;
	}
}
