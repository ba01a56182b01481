using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TweenFlash : MonoBehaviour
{
    [System.Serializable]
    public struct References
    {
        public Image        img;
    }
    public References refs;

    Tween currentTween;

    public void playBlinkEffect() {
        // Fades out over 0.5 s, looping 5 times; autokill is off, so the next blink or reset
        // kills the tween before it makes its own.
        currentTween?.Kill();
        currentTween = refs.img.DOFade(0f, 0.5f).SetLoops(5).SetAutoKill(false).OnComplete(ResetFlash);
    }

    void ResetFlash() {
        // Restores full opacity after the blink loops end.
        currentTween.Kill();
        currentTween = refs.img.DOFade(1f, 0.5f).SetAutoKill(false);
     }

}
