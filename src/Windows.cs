/*
 * Builds a grid of window objects under windowParent and tints each one. After delay, it animates
 * the y scale of each window's first child through popupAnim, in random order and with staggered
 * start offsets. Positions are divided by the parent's scale to offset that scale.
 */
using System;
using System.Linq;
using UnityEngine;

public class Windows : MonoBehaviour
{
    [SerializeField] private Transform   windowParent;
    [SerializeField] private GameObject  windowPrefab;
    [SerializeField] private float       delay;
    [SerializeField] private float       duration;
    [SerializeField] private float       durationRange;
    [SerializeField] private AnimationCurve  popupAnim;
    [SerializeField] private float       windowScale;
    [SerializeField] private float       citizenScale;

    public void Init(int cols, int rows, Color color)
    {
        var       windowCount       = cols * rows;
        var       lerpMul           = duration / durationRange;
        var size              = windowParent.localScale;
        // Each shuffled first child is paired with an offset by position in the shuffled order,
        // and Zip stops at the shorter sequence. With windowCount 4, durationRange 2 and duration
        // 1, the offsets are 0, 0.125, 0.25 and 0.375, and lerpMul is 0.5.
        var       windows           = Utils.OffsettedNormalGrid(cols, rows - 1)
            .Select(v => new Vector2(v.x * (1f - 1f / (cols + 1)) / size.x * 0.5f, v.y / size.y * 0.48f * ((rows - 2f) / rows)))
            .Select(v => Instantiate(windowPrefab, windowParent).ApplyAction(w =>
            {
                w.transform.localPosition = v;
                w.transform.localScale = w.transform.localScale.X(x => x / cols * 0.9f).Y(y => y / rows * 1.15f) * windowScale;
                w.transform.GetChild(0).GetComponentInChildren<SpriteRenderer>().color = color;
            }))
            .Select(x => x.transform.GetChild(0))
            .RandomOrder()
            .Zip(Enumerable.Range(0, windowCount).Select(x => (x * (durationRange - duration) / windowCount / durationRange)), (w, x) => (w, x))
            .ToList();

        // The x scale is fixed at 1, and z becomes 0 because the two-argument Vector3 constructor
        // is used, before multiplying by citizenScale.
        new UtilityCoroutineBuilder(this, delay)
            .ContinueWithNew(durationRange)
            .AddOngoing((f) =>
            {
                // Curve input is (f - offset) / lerpMul, so it goes negative before a window's
                // turn; popupAnim must hold a sensible value below 0.
                windows.ForEach(x => x.w.transform.localScale = new Vector3(1f, popupAnim.Evaluate((f - x.x) / lerpMul)) * citizenScale);
            })
            .Run();
    }
}
