using UnityEngine;
using P7.CanvasFlow;

/// <summary>
/// Each override forwards to its base method so CanvasFlow's own lifecycle handling still runs.
/// </summary>
public class ExampleCanvas : CanvasController
{
    protected override void Start()
    {
        base.Start(); //<---- need this to make sure all CanvasControllers are Initialized before any events are sent / received
    }

    protected override void CanvasDidAppear()
    {
        base.CanvasDidAppear();
    }

    protected override void CanvasDidDisappear()
    {
        base.CanvasDidDisappear();
    }

    private void onLevelContinue()
    {
        Debug.Log("onLevelContinue happened:");
        PerformTransitionWithIdentifier("onLevelContinueDismiss");
    }

}
