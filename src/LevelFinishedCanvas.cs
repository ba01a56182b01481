using P7.CanvasFlow;
using GameEventSystem;
using UnityEngine;

public class LevelFinishedCanvas : CanvasController
{
    protected override void Start()
    {
        base.Start(); //<---- need this to make sure all CanvasControllers are Initialized before any events are sent / received
    }

    protected override void CanvasDidAppear()
    {
        base.CanvasDidAppear();

        // LEVEL_CONTINUE is handled only while this canvas is shown; the Disconnect on disappear
        // stops it firing afterwards.
        EventManager.Connect(SimpleEvent.LEVEL_CONTINUE, onLevelContinue);

    }

    protected override void CanvasDidDisappear()
    {
        base.CanvasDidDisappear();

        EventManager.Disconnect(SimpleEvent.LEVEL_CONTINUE, onLevelContinue);


    }

    private void onLevelContinue()
    {
        Debug.Log("onLevelContinue happened:");
        PerformTransitionWithIdentifier("onLevelContinueDismiss");
    }

}
