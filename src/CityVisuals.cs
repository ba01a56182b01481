/*
 * Grows a random subset of houses from zero scale, with the subset size set by completeness. Each
 * house gets a random width, a height that shrinks as width grows, and a staggered start inside
 * one shared animation stage.
 */
using System.Linq;
using UnityEngine;

public class CityVisuals : MonoBehaviour {
    public float houseScaleFactor = 50f;
    public Transform[] houses;
    public float minHouseWidth;
    public float maxHouseWidth;
    public float minHeight;
    public float maxHeight;

    public AnimationCurve growAnim;

    public void Init(float completeness) {
        // With completeness 0.5 and 10 houses, 5 grow. Truncation means values below 1/houses grow
        // none.
        var activeHouses = (int)(completeness * houses.Length);

        transform.localScale = transform.localScale.X(x => x / transform.parent.localScale.x);

        int i = 0;

        var housesForScale = houses.RandomOrder().Take(activeHouses).Select(h => {
            var randomWidth = Random.Range(0f, 1f);
            // One random value drives both axes. At 0 the house gets min width and max height, at
            // 1 it gets max width and min height, and at 0.5 the height factor is 0.75.
            var targetScale = new Vector3(Mathf.Lerp(minHouseWidth, maxHouseWidth, randomWidth), Mathf.Lerp(minHeight, maxHeight, 1f - randomWidth * randomWidth)) * houseScaleFactor;
            // Start offsets spread over [0, 1/3), so the last house starts about a third of the
            // way into the stage.
            return (h, targetScale, i++ / 3f / activeHouses); }).ToList();

        new UtilityCoroutineBuilder(this, 1f)
            .ContinueWithNew(2f)
            .AddOngoing(f => housesForScale.ForEach(x => x.Item1.localScale = Vector3.Lerp(Vector3.zero, x.Item2, growAnim.Evaluate(3*(f - x.Item3)))))
            .Run();
    }
}
