/*
 * Spawns one child copy of the citizen prefab under this transform for each cell that Utils.Grid
 * yields for the given counts.
 */
using System.Linq;
using UnityEngine;

public class WindowCitizens : MonoBehaviour
{
    [SerializeField]
    private Transform citizen;
    public void Init(SpriteRenderer renderer, int xCount, int yCount, float duration)
    {
        Utils.Grid(xCount, yCount).Select(pos => Instantiate(citizen, transform).ApplyAction(t => { })).ToList();
    }
}
