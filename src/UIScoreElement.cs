/*
 * Hides its own object when AnimationCompleted is called, for use as the end-of-animation
 * callback.
 */
using TMPro;
using UnityEngine;

public class UIScoreElement : MonoBehaviour {
   public void AnimationCompleted() {
      this.gameObject.SetActive(false);
   }
}
