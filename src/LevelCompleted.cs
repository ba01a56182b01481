/*
 * Canvas controller for the completed-level screen; it adds nothing beyond the base start logic.
 */
using P7.CanvasFlow;

public class LevelCompleted : CanvasController
{
    protected override void Start()
    {
        base.Start();
    }
}
