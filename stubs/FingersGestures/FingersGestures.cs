// Stand-in for the Fingers gestures package (DigitalRubyShared): no touch screen here; a tap
// recognizer has Began in the frame in which the host feeds a tap (Host.Tap).
using UnityEngine;

namespace DigitalRubyShared
{
    public enum GestureRecognizerState { Possible, Began }

    public class TapGestureRecognizer
    {
        public GestureRecognizerState State => Host.tapFrame == Time.frameCount ? GestureRecognizerState.Began : GestureRecognizerState.Possible;
    }
}
