using P7.CanvasFlow;
using GameEventSystem;
using UnityEngine.UI;
using UnityEngine;

// a canvas controller to be attached to a unity canvas
public class MenuCanvas : CanvasController
{
    [System.Serializable]
    public struct References
    {
        public Text scoreLabel;
    }

    public References refs;

    protected override void Awake()
    {
        base.Awake();
        refs.scoreLabel.text = GameManager.instance != null ? GameManager.instance.refs.scoreManager.getHighScore().ToString() : "???";
    }

    protected override void Start()
    {
        base.Start(); //<---- need this to make sure all CanvasControllers are Initialized before any events are sent / received
    }


    protected override void CanvasDidAppear()
    {
        base.CanvasDidAppear();

        // connect to gamestart event
        EventManager.Connect(SimpleEvent.GAME_START, onGameStart);

        // With the tutorial flag set the menu moves to it at once; otherwise it waits for
        // SHOW_TUTORIAL.
        if (GameManager.instance.ShowTutorial)
        {
            onShowTutorial();
        }
        else
        {
            // connect to showtutorial event
            EventManager.Connect(SimpleEvent.SHOW_TUTORIAL, onShowTutorial);
        }
    }

    protected override void CanvasDidDisappear()
    {
        base.CanvasDidDisappear();

        // disconnect to gamestart event
        EventManager.Disconnect(SimpleEvent.GAME_START, onGameStart);
 
        // disconnect to showtutorial event
        EventManager.Disconnect(SimpleEvent.SHOW_TUTORIAL, onShowTutorial); 
    }

    private void onGameStart()
    {
        PerformTransitionWithIdentifier("onGameStart");
    }

    private void onShowTutorial()
    {
        PerformTransitionWithIdentifier("onShowTutorial");
    }

}
