using P7.CanvasFlow;
using GameEventSystem;
using UnityEngine;

public class TutorialCanvas : CanvasController
{
    protected override void Start()
    {
        base.Start(); //<---- need this to make sure all CanvasControllers are Initialized before any events are sent / received
    }

    protected override void CanvasDidAppear()
    {
        base.CanvasDidAppear();
        // SKIP_TUTORIAL is handled only while this canvas is shown and is disconnected again when
        // it disappears.
        EventManager.Connect(SimpleEvent.SKIP_TUTORIAL, onSkipTutorial);

    }

    protected override void CanvasDidDisappear()
    {
        base.CanvasDidDisappear();

        EventManager.Disconnect(SimpleEvent.SKIP_TUTORIAL, onSkipTutorial);

    }

    private void onSkipTutorial()
    {
        Debug.Log("onSkipTutorial happened:");
        PerformTransitionWithIdentifier("onSkipTutorial");
    }
}
