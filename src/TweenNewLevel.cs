/*
 * Announces a new level when Progression broadcasts level completion: the object scales up from
 * zero, the label shows "LEVEL n" from Progression, and after startDelay the object slides along x
 * from start to end. Two seconds after the event, a coroutine clears the label and puts the label
 * object back at y -720. The slide is a chain of three DOTween tweens held in currentTween, each
 * one started by the previous tween's completion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class TweenNewLevel : MonoBehaviour
{
    [System.Serializable]
    public struct References
    {
        public Progression progression;
        public GameObject textLabelObjet;
        public Text newLevelLabel;
    }
    public References refs;

    Vector3 initialPosition;

    [SerializeField] float      duration;
    [SerializeField] float       startDelay;
    [SerializeField] protected Ease ease;
    [SerializeField] protected Ease fadeEase;
    [SerializeField] float       fadeDuration;
    [SerializeField] float       startPosition       = 0.0f;


    Tween currentTween;
    Tween effectTween;

    // Start is called before the first frame update
    void Start()
    {
        refs.newLevelLabel.text = "";
    }

    // Update is called once per frame
    void Update()
    {
        

    }

    private void startDelayed()
    {
        startWithParams(startPosition);
    }


    void OnEnable() {
        GameEventSystem.EventManager.Connect(SimpleEvent.PROGRESSION_LEVEL_COMPLETED, progressionLevelCompleted);
    }

    void OnDisable() {
        if (currentTween != null) {
            currentTween.Kill();
            currentTween = null;
        }
        GameEventSystem.EventManager.Disconnect(SimpleEvent.PROGRESSION_LEVEL_COMPLETED, progressionLevelCompleted);
    }

    void progressionLevelCompleted()
    {
        // Scale is set to zero first so the one-second DOScale always grows from nothing.
        transform.localScale = new Vector3(0f, 0f, 0f);
        effectTween = transform.DOScale(1f, 1f).SetEase(fadeEase);
      
        refs.textLabelObjet.SetActive(true);

        refs.newLevelLabel.text = "LEVEL " + refs.progression.getCurrentLevel();
        // Invoke runs the method by name on scaled time; startDelayed passes the serialized
        // startPosition as the starting fraction.
        Invoke("startDelayed", startDelay);
        StartCoroutine(resetPosition());
        

    }
    IEnumerator resetPosition() {
        yield return new WaitForSeconds(2f);
        refs.newLevelLabel.text = "";
        Vector3 initialPos = new Vector3(0f, -720f, 0f);
        refs.textLabelObjet.transform.localPosition = initialPos;
    }


    public void startWithParams(float tweenStartPosition)
    {
          if (currentTween != null) {
            currentTween.Kill();
        }


        // tweenStartPosition picks a point between start and end and scales duration by the
        // fraction left; 0 gives the full run.
        float start = Mathf.Lerp(this.start, end, tweenStartPosition);
        // For example, with start 0, end 100 and fraction 0.25, value begins at 25 and reaches 100
        // over three quarters of duration; only the x of localPosition changes.
        float value = start;

        currentTween = DOTween.To(() => value, x => value = x, end, duration * (1 - tweenStartPosition))
        .OnUpdate(() => transform.localPosition = new Vector3(value, transform.localPosition.y, transform.localPosition.z))
            .OnComplete(tweenCompleted)
        .SetEase(ease);
    }


    /// <summary>
    /// A 0.001 s tween from start to start snaps x back to start before the next slide begins.
    /// </summary>
    void tweenCompleted()
    {
        float start = this.start;
        float value = start;

        currentTween = DOTween.To(() => value, x => value = x, start, 0.001f)
        .OnUpdate(() => transform.localPosition = new Vector3(value, transform.localPosition.y, transform.localPosition.z))
            .OnComplete(tweenCompletedStartAgain)
        .SetEase(ease);
    }

    /// <summary>
    /// Repeats the full slide once with no completion callback, so the chain stops at end after
    /// this tween.
    /// </summary>
    void tweenCompletedStartAgain()
    {
        float start = this.start;
        float value = start;

        currentTween = DOTween.To(() => value, x => value = x, end, duration)
        .OnUpdate(() => transform.localPosition = new Vector3(value, transform.localPosition.y, transform.localPosition.z))
        .SetEase(ease);
    }

    [SerializeField] float start;
    [SerializeField] float end;
}
