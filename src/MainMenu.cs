/*
 * Drives the main menu canvas. When it appears, it either sends the player to the tutorial, jumps
 * straight into the next unplayed city, or builds one entry per city whose click starts the game.
 * When it disappears, it removes those entries and hides the background, so the next appearance
 * does not duplicate them.
 */
using System.Linq;
using GameEventSystem;
using P7.CanvasFlow;
using TMPro;
using UnityEngine;

public class MainMenu : CanvasController
{
    public Transform levelGroupBase;
    public UICityElement levelGroupPrefab;
    public GameObject bg;

    protected override void CanvasDidAppear()
    {
        SessionTracker.manualOrigin = "menu";
        SessionTracker.screen = "menu";
        // The tutorial check comes first; in that case no city entries or background are shown.
        if (GameManager.instance.ShowTutorial)
        {
            PerformTransitionWithIdentifier("onShowTutorial");
            return;
        }
        // Auto-advance runs only while some city index lies beyond the saved highest level. For
        // example, highestLevel 2 with a maximum index of 5 activates city 3. Once the maximum is
        // reached, the picker list is built instead.
        if (GameManager.saveSystem.GetValue("highestLevel", 0) < CityManager.Instance.cities.Max(x => x.index))
        {
            CityManager.Instance.SetActiveCity(GameManager.saveSystem.GetValue("highestLevel", 0) + 1);
            PerformTransitionWithIdentifier("onGameStart");
            return;
        }
        
        bg.SetActive(true);
        foreach (CityData city in CityManager.Instance.cities)
        {
            var c = Instantiate(levelGroupPrefab, levelGroupBase);
            c.Init(city, () =>
            {
                PerformTransitionWithIdentifier("onGameStart");
            });
        }
    }


    protected override void CanvasDidDisappear()
    {
        // Only children that contain a UICityElement are destroyed; any other children of the base
        // stay in place.
        foreach (Transform t in levelGroupBase)
            if (t.GetComponentInChildren<UICityElement>() != null)
                Destroy(t.gameObject);
        bg.SetActive(false);
    }
}
