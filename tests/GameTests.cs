/*
 * Gameplay tests that load the full game scene on a prepared save file and play through it by
 * tapping, then check the printed output, scene objects, saved files and analytics events. Screens
 * finds and clicks menu and end-card controls. CityPlay adds helpers that build a whole city, wait
 * for the end card, and confirm that the ad comes before the next canvas. TutorialTests, CityTests
 * and BuiltCitiesTests differ only in the save they pass to the base constructor: none, tutorial
 * off, or tutorial off with highest level 3.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameEventSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// What the player sees and clicks: the main menu's city elements and the end card's buttons.
/// </summary>
public static class Screens
{
    /// <summary>
    /// The exact line printed when OnGameOver finds no ad. Tests look for it in Output to confirm
    /// the ad comes before the following canvas.
    /// </summary>
    public const string AdLine = "ad (OnGameOver): no interstitial ad available";

    /// <summary>
    /// Returns only the elements under the Cities object, in hierarchy order.
    /// </summary>
    public static List<UICityElement> CityElements() => GameObject.Find("Cities").GetComponentsInChildren<UICityElement>().ToList();

    /// <summary>
    /// Single throws if no element, or more than one, shows that name.
    /// </summary>
    public static void ClickCity(string name) => CityElements().Single(e => e.nameField.text == name).GetComponent<Button>().onClick.Invoke();

    public static void Click(string button) => GameObject.Find(button).GetComponent<Button>().onClick.Invoke();

    public static GameOverCanvas EndCard => GameObject.Find("GameOverCanvas").GetComponent<GameOverCanvas>();

    /// <summary>
    /// Creates a new SaveSystem on every call to read the int stored under the key.
    /// </summary>
    public static int Saved(string key) => new SaveSystem().GetValue<int>(key);
}

public abstract class CityPlay : GamePlay
{
    protected CityPlay(string save) : base(save) { }

    /// <summary>
    /// Builds one roof per rating and waits for the end card that follows.
    /// </summary>
    protected void PlayCity(params string[] ratings)
    {
        // Counts the end cards shown before building, so the wait below needs a new card and not
        // one left over from an earlier city.
        int cards = EndCards;
        foreach (var rating in ratings)
            Build(rating);
        Until(() => EndCards > cards);
    }

    protected void PlayCity(int houses, string rating) => PlayCity(Enumerable.Repeat(rating, houses).ToArray());

    /// <summary>
    /// Counts output lines that equal the canvas line exactly; a longer line that merely contains
    /// it is not counted.
    /// </summary>
    int EndCards => Lines("canvas: GameOverCanvas");

    /// <summary>
    /// Clicks the end card's button and asserts that this click showed the ad before the canvas
    /// that follows.
    /// </summary>
    protected void ClickAfterAd(string button, string canvas)
    {
        // Searching from the output length taken before the click ignores ad lines printed by
        // earlier clicks.
        int from = Output.Length;
        Screens.Click(button);
        int ad = Output.IndexOf(Screens.AdLine, from);
        // The canvas line is searched for from the ad line onward, so it must come after the ad.
        Assert.True(ad >= 0 && Output.IndexOf("canvas: " + canvas, ad) > ad, "the canvas follows the ad");
    }

    /// <summary>
    /// Clicks Next or Restart and asserts that the ad is followed by the named city's match.
    /// </summary>
    protected void ClickAdThenMatch(string button, string city)
    {
        ClickAfterAd(button, "GameCanvas");
        Assert.Equal(city, CityManager.Instance.CurrentCity.name);
        Assert.Equal(city, Find<TMPro.TMP_Text>("Sign").text);
        // The scene's house list must match the city's own house count.
        Assert.Equal(CityManager.Instance.CurrentCity.houses, Get<List<BuildableHouse>>(City, "houses").Count);
        // The round score must start again at zero for the new match.
        Assert.Equal(0, GameManager.instance.refs.scoreManager.getRoundScore());
    }
}

public class TutorialTests : CityPlay
{
    /// <summary>
    /// A null save means no save file is written, as on a first launch.
    /// </summary>
    public TutorialTests() : base(null) { }

    [Fact]
    public void FirstLaunchPlaysTheTutorialCityWithAnExtraUnscoredHouseThenTurnsTheTutorialOff()
    {
        var city = CityManager.Instance.CurrentCity;
        Assert.Equal("Harbor", city.name);
        // The scene has one more house than the city lists; the rating on that extra house is not
        // scored.
        Assert.Equal(city.houses + 1, Get<List<BuildableHouse>>(City, "houses").Count);

        // Five seconds give the tap prompt time to appear before the first tap.
        Seconds(5f);
        Assert.Contains("Prompt: TAP TO BUILD", Output);
        Assert.NotNull(GameObject.Find("PromptText(Clone)"));
        Build("PERFECT!");
        Until(() => Output.Contains("Rating: PERFECT!"));
        Assert.Equal(0, GameManager.instance.refs.scoreManager.getRoundScore());
        // The prompt object must be gone within one second of the rating.
        Until(() => GameObject.Find("PromptText(Clone)") == null, 1f);
        // The tutorial flag is still on after the unscored house and is turned off only once the
        // whole city is finished.
        Assert.True(GameManager.saveSystem.GetValue("showTutorial", true));

        PlayCity(city.houses, "PERFECT!");
        // All houses PERFECT give the full 200 of 200.
        Assert.Equal("200/200", Screens.EndCard.refs.roundScore.text);
        Assert.False(new SaveSystem().GetValue("showTutorial", true));
    }
}

public class CityTests : CityPlay
{
    /// <summary>
    /// The tutorial is off, so the game scene opens straight on the first city's match.
    /// </summary>
    public CityTests() : base("{\"showTutorial\":false}") { }

    [Fact]
    public void PlayingACityShowsEachRoofsBuildThenSavesSkylineHighScoreAndLevelAndEndsOnTheEndCard()
    {
        var houses = Get<List<BuildableHouse>>(City, "houses").Select(h => h.transform).ToList();
        var progress = Find<Image>("ProgressBar");
        Build("GOOD");
        int citizens = Named(houses[0], "Citizen(Clone)").Count;
        Assert.NotEmpty(Named(houses[0], "Window(Clone)"));
        Seconds(1.5f);
        // A GOOD roof makes three sparkles, while the MISS below makes only one.
        Assert.Equal(3, Named(houses[0], "Sparkles(Clone)").Count);
        Seconds(2.5f);
        // 60 percent of the citizens get a PlusOne, rounded down by the int cast: 5 citizens give
        // 3.
        Assert.Equal((int)(citizens * 0.6f), Named(houses[0], "PlusOne(Clone)").Count);
        var towers = Named(houses[0], "Tower");
        // Three towers must have grown, and two must still be at zero scale.
        Assert.Equal((3, 2), (towers.Count(t => t.localScale.y > 0f), towers.Count(t => Vector3.SqrMagnitude(t.localScale) == 0f)));
        Assert.True(Named(houses[0], "Chimney").Single().gameObject.activeSelf);
        Assert.Equal(0.5f, progress.fillAmount);

        Build("MISS");
        Seconds(1.5f);
        Assert.Single(Named(houses[1], "Sparkles(Clone)"));
        // A MISS roof adds no citizens and no plus-ones.
        Assert.Empty(Named(houses[1], "Citizen(Clone)").Concat(Named(houses[1], "PlusOne(Clone)")));

        // Two PERFECT roofs finish the four-house city, and the expected total is 110.
        PlayCity("PERFECT!", "PERFECT!");
        Assert.Contains("Score: 110", Output);
        Assert.Contains("Rating: CITY BUILT!", Output);
        Assert.Equal(1f, progress.fillAmount);
        // The finished city's skyline is written to the path that SkylinePath gives for the city's
        // name.
        var png = File.ReadAllBytes(BitCityManager.SkylinePath("Harbor"));
        Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, png.Take(8));
        Assert.Equal((4 + 2) * 4 * 30, BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)));
        Assert.Equal(250, BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20)));
        // The high score is stored as plain text in a file named after the city, with _hi
        // appended.
        Assert.Equal("110", File.ReadAllText(Path.Combine(dataFolder, "Harbor_hi")));
        // Finishing the first city raises highestLevel to 1.
        Assert.Equal(1, Screens.Saved("highestLevel"));
        Assert.NotNull(GameObject.Find("GameOverCanvas"));
        Assert.Null(GameObject.Find("GameCanvas"));
    }

    [Fact]
    public void EndCardShowsScoreOfBestAndCityThenRestartReplaysItAndNextPlaysTheNextCity()
    {
        // These four roofs total 70 of the city's 200.
        PlayCity("GREAT!", "GOOD", "GREAT!", "MISS");
        Assert.Equal("70/200", Screens.EndCard.refs.roundScore.text);
        Assert.Equal("Harbor", Screens.EndCard.refs.levelLabel.text);
        // Hidden here, where the save has no highest level yet; the replay test, where
        // highestLevel is 3, expects it shown.
        Assert.False(Screens.EndCard.refs.menuButton.activeSelf);

        // Restart replays the same city, and after it Next moves on to the following one.
        ClickAdThenMatch("Restart", "Harbor");
        PlayCity(4, "GOOD");
        ClickAdThenMatch("Next", "Hilltop");
    }

    [Fact]
    public void CityHighScoresAreReadFromTheirFilesAndRewrittenOnlyWhenBeaten()
    {
        var path = BitCityManager.HighScorePath("Harbor");
        File.WriteAllText(path, "150");
        // A second CityManager is built through its non-public constructor so that high scores are
        // read from disk again; only Harbor has a file.
        var loaded = (CityManager)Activator.CreateInstance(typeof(CityManager), true);
        Assert.Equal(new[] { 150, 0, 0 }, loaded.cities.Select(c => c.highScore));

        // The stored 150 stays in both the file and memory after four GREAT roofs, so a lower
        // score rewrites neither.
        CityManager.Instance.CurrentCity.highScore = 150;
        PlayCity(4, "GREAT!");
        Assert.Equal("150", File.ReadAllText(path));
        Assert.Equal(150, CityManager.Instance.CurrentCity.highScore);
    }
}

public class BuiltCitiesTests : CityPlay
{
    public BuiltCitiesTests() : base("{\"showTutorial\":false,\"highestLevel\":3}") { }

    [Fact]
    public void MatchAnalyticsReportTheStartTheCompletionAndTheShareOfEachRoofRating()
    {
        var events = new List<OnAnalyticsEvent>();
        // Connected before the click, so the match_start event is recorded too.
        EventManager.Connect<OnAnalyticsEvent>(events.Add);
        Screens.ClickCity("Harbor");
        PlayCity("PERFECT!", "GREAT!", "PERFECT!", "MISS");

        var start = Assert.Single(events, e => e.type == "match_start").data;
        Assert.Equal(1, start["level"]);
        Assert.Equal("menu", start["origin"]);
        var complete = Assert.Single(events, e => e.type == "match_complete").data;
        // 130 of the city's 200 gives the 0.65 score ratio checked below.
        Assert.Equal(130, complete["score"]);
        // Roof types are listed once each, in the order first played: PERFECT, GREAT, PERFECT,
        // MISS gives perfect,great,miss.
        Assert.Equal("perfect,great,miss", complete["roofTypes"]);
        Assert.Equal(0.65, (float)complete["scoreRatio"], 4);
        var ratios = Assert.Single(events, e => e.type == "roof_ratios").data;
        // Two of the four roofs are PERFECT, giving a share of 0.5; the one GREAT gives 0.25.
        Assert.Equal(0.5, (float)ratios["perfect"], 4);
        Assert.Equal(0.25, (float)ratios["great"], 4);
        Assert.Equal(1.0, ratios.Values.Sum(v => (float)v), 4);
    }

    [Fact]
    public void ReplayingAnEarlierCityKeepsTheHighestLevelAndTheMenuButtonLeadsToTheCityList()
    {
        Screens.ClickCity("Hilltop");
        PlayCity(5, "PERFECT!");
        // Replaying the second city leaves the saved highest level at 3.
        Assert.Equal(3, Screens.Saved("highestLevel"));
        Assert.Equal("250/250", Screens.EndCard.refs.roundScore.text);
        Assert.True(Screens.EndCard.refs.menuButton.activeSelf);

        ClickAfterAd("Menu", "MainMenu");
        Assert.Equal(3, Screens.CityElements().Count);
    }

    [Fact]
    public void RoofQualityTakesTheTightestBandAboveTheFitErrorAndThrowsWithoutACatchAll()
    {
        var city = City;
        var bands = new (float width, string name)[]
        {
            (1f, "PERFECT!"), (0.951f, "PERFECT!"), (1.049f, "PERFECT!"), (0.949f, "GREAT!"), (1.119f, "GREAT!"),
            (1.121f, "GOOD"), (0.751f, "GOOD"), (0.749f, "MISS"), (2f, "MISS")
        };
        var qualities = city.qualities.ToList();
        // The bands are checked with the qualities in listed and reversed order, so the result
        // cannot depend on list order.
        foreach (var order in new[] { qualities, Enumerable.Reverse(qualities).ToList() })
        {
            Host.Set(city, ("refs.qualities", order));
            foreach (var (width, name) in bands)
                Assert.Equal(name, city.GetRoofQuality(width).name);
        }

        // Removes the catch-all quality with infinite percentage. 1.2 then still rates GOOD, but
        // 1.3 fits no band and must throw.
        Host.Set(city, ("refs.qualities", qualities.Where(q => !float.IsInfinity(q.percentage)).ToList()));
        Assert.Equal("GOOD", city.GetRoofQuality(1.2f).name);
        Assert.Throws<InvalidOperationException>(() => city.GetRoofQuality(1.3f));
    }

    [Fact]
    public void NextCityFollowsTheListAndWrapsFromTheLastToTheFirst()
    {
        var cities = CityManager.Instance;
        // Levels count from 1 here: level 1 moves on to Hilltop, and level 3, the last of three
        // cities, wraps back to Harbor.
        cities.SetActiveCity(1);
        cities.SetNextCity();
        Assert.Equal("Hilltop", cities.CurrentCity.name);
        cities.SetActiveCity(3);
        cities.SetNextCity();
        Assert.Equal("Harbor", cities.CurrentCity.name);
    }

    [Fact]
    public void ShowAdRunsItsCallbackOnceAndRemovesItsAdHandlers()
    {
        // The card is a fresh object outside the scene's canvases.
        var card = new GameObject("Card").AddComponent<GameOverCanvas>();
        int calls = 0;
        // With no ad available, the callback runs at once.
        card.ShowAd(() => calls++);
        Assert.Equal(1, calls);
        Assert.Contains(Screens.AdLine, Output);

        // Firing the ad events afterwards must not call the callback again, which shows that its
        // handlers were removed.
        IronSourceEvents.onInterstitialAdClosedEvent?.Invoke();
        IronSourceEvents.onInterstitialAdShowFailedEvent?.Invoke(new IronSourceError("late"));
        Assert.Equal(1, calls);
    }
}
