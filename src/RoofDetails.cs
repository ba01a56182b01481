/*
 * Pops roof details up vertically from zero height to their original height over a set duration.
 * Before that, it divides each detail's x scale by the given scale.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RoofDetails : MonoBehaviour
{
    [SerializeField] private List<Transform> details;
    [SerializeField] private float duration;
    [SerializeField] private AnimationCurve popAnim;

    public void Init(float scale)
    {
        details.ForEach(d => d.transform.localScale = d.transform.localScale.X(x => x / scale));
        var detailsToScale = details.Select(d => (d, d.transform.localScale.y)).ToList();

        detailsToScale.ForEach(d => { d.Item1.localScale = d.Item1.localScale.Y(0); d.Item1.gameObject.SetActive(true); });

        new UtilityCoroutineBuilder(this, duration)
            .AddOngoing(f => detailsToScale.ForEach(d => d.Item1.localScale = d.Item1.localScale.Y(Mathf.Lerp(0f, d.Item2, popAnim.Evaluate(f)))))
            .Run();
    }
}
