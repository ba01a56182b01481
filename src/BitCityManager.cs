/*
 * Runs one city-building match: it lays out a row of houses on a sliding strip, brings each one in
 * turn under the crane, waits for a roof to be scored, and ends with a skyline snapshot, saves and
 * analytics. StartGame resets state and picks the tutorial or normal setup. Each branch then
 * chains timed UtilityCoroutineBuilder steps that end in WaitBuildFinishEffects, which advances
 * currentHouse and either continues or calls Finish. Score is public: it adds points, shows a
 * rating label and fires OnScore, which releases the one-shot waits that Scroll and
 * TutorialScroll1 set up. The tutorial adds an extra first house, so the end-of-row checks add one
 * while the tutorial flag is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using GameEventSystem;
using TapticPlugin;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class BitCityManager : MonoBehaviour
{
    [SerializeField] Refs refs;
    [SerializeField] float houseSpacing = 4f;
    /// <summary>
    /// Number of houses that get fading guides, and the divisor for guide strength in Scroll.
    /// </summary>
    [SerializeField] int guidedHouses = 5;
    /// <summary>
    /// Houses in creation order, which is also the order they are visited; the index matches
    /// currentHouse.
    /// </summary>
    readonly List<BuildableHouse> houses = new List<BuildableHouse>();
    /// <summary>
    /// One roof rating tier; GetRoofQuality picks the tier with the smallest percentage that still
    /// exceeds the width deviation.
    /// </summary>
    [Serializable] public class HouseQuality {
        public float percentage;
        public string name;
        public Color color;
        public float height;
        public int score;
        public bool fail;
        public GameObject entryParticles;
        public bool gold;
        public GameObject roofPrefab;
    }
    [Serializable]
    public struct Refs {
        public RoofMaker RoofMaker;
        public GameObject housePrefab;
        public List<HouseQuality> qualities;
        public Transform houseSlider;
        public Image progressBar;
        public GameObject ratingTextPrefab;
        public GameObject permanentTextPrefab;
        public Transform ratingTextParent;
        public AnimationCurve craneMove;
        public SnapShotCamera snapShotCamera;
        public SpriteRenderer bg;
        public Transform craneTransform;
        public Transform cameraTransform;
        public GameObject scoreElement;
        public List<SpriteRenderer> bushes;
        public SpriteRenderer ground;
        public TMP_Text sign;
    }
    public const float fiveStarPercentage = 0.9f;
    public IEnumerable<HouseQuality> qualities => refs.qualities;
    /// <summary>
    /// Set in StartGame so other objects can reach the manager, e.g. BuildableHouse calls
    /// ShakeCamera through it.
    /// </summary>
    public static BitCityManager instance;
    /// <summary>
    /// Every scorable quality in build order, with duplicates kept so the match-end analytics can
    /// count each tier.
    /// </summary>
    private readonly List<HouseQuality> builtRoofs = new List<HouseQuality>();
    
    float matchTime;
    int score;
    int currentHouse;
    /// <summary>
    /// Read live from the current city, so it does not include the extra tutorial house.
    /// </summary>
    static int houseCount => CityManager.Instance.CurrentCity.houses;
    /// <summary>
    /// Counts down once per house in Scroll and is refilled to guidedHouses in Reset.
    /// </summary>
    int guidedHousesLeft;
    /// <summary>
    /// Fired at the end of Score; the handlers added by GetOnScoreBool and NextHouseQuality remove
    /// themselves after their first call.
    /// </summary>
    Action<HouseQuality> OnScore;
    /// <summary>
    /// Places house index at x = (index + 1) * houseSpacing, so with spacing 4 the first house sits
    /// at 4. It is then parented to the slider with its world position kept, so it moves with the
    /// strip.
    /// </summary>
    void CreateHouse(int index, float width) => houses.Add(Instantiate(refs.housePrefab, new Vector3((index + 1) * houseSpacing, refs.housePrefab.transform.position.y), Quaternion.identity).GetComponent<BuildableHouse>().Init(width).ApplyAction(b => b.transform.SetParent(refs.houseSlider, true)));
    /// <summary>
    /// Reset must run first, because it stops running coroutines and clears the old houses before
    /// the new row is built.
    /// </summary>
    public void StartGame() {
        Reset();
        instance = this;
        SessionTracker.screen = "game";
        matchTime = 0f;
        if (GameManager.instance.ShowTutorial) {
            SessionTracker.manualOrigin = "tutorial";
        }
        var analyticsEvent = new AnalyticsEventBuilder();
        analyticsEvent.setTypeString("match_start");
        analyticsEvent.addData("reason", SessionTracker.startReason);
        analyticsEvent.addData("sessionTime", SessionTracker.sessionTime);
        analyticsEvent.addData("level", CityManager.Instance.CurrentCity.index);
        analyticsEvent.addData("origin", SessionTracker.manualOrigin);
        EventManager.Send<OnAnalyticsEvent>(analyticsEvent.build());
        if (GameManager.instance.ShowTutorial) {
            TutorialStart();
        }
        else {
            NormalStart();
        }
    }

    void Update() {
        matchTime += UnityEngine.Time.deltaTime;
    }

    void NormalStart() {
        int index = 0;
        var city = CityManager.Instance.CurrentCity;
        // Widths start at minHouseWidth and rise in equal steps, stopping one step short of
        // maxHouseWidth; e.g. min 1, max 2 and 4 houses give 1, 1.25, 1.5 and 1.75 in random
        // order.
        float widthStep = (city.maxHouseWidth - city.minHouseWidth) / city.houses;
        Enumerable.Range(0, city.houses).Select(x => city.minHouseWidth + x * widthStep).RandomOrder().IEnumForEach(x => CreateHouse(index++, x));
        refs.bg.GetComponentsInChildren<SpriteRenderer>().IEnumForEach(x => x.sprite = city.bg);
        refs.ground.sprite = city.ground;
        refs.bushes.ForEach(x => x.sprite = city.bush);
        ScrollIn();
    }

    void TutorialStart() {
        if (refs.scoreElement != null)
            refs.scoreElement.SetActive(false);
        SessionTracker.screen = "tutorial";
        int index = 0;
        var city = CityManager.Instance.SetFirstCity();
        float widthStep = (city.maxHouseWidth - city.minHouseWidth) / city.houses;
        // The tutorial house takes the midpoint width, e.g. 1.5 for min 1 and max 2, and goes in
        // front of the shuffled row, so city.houses + 1 houses are created.
        float tutorialWidth = (city.maxHouseWidth + city.minHouseWidth)/ 2f;
        new List<float> {tutorialWidth}.Concat(Enumerable.Range(0, city.houses).Select(x => city.minHouseWidth + x * widthStep).RandomOrder()).IEnumForEach(x => CreateHouse(index++, x));
        refs.bg.GetComponentsInChildren<SpriteRenderer>().IEnumForEach(x => x.sprite = city.bg);
        refs.ground.sprite = city.ground;
        refs.bushes.ForEach(x => x.sprite = city.bush);
        TutorialScroll1();
    }

    /// <summary>
    /// Subscribes a one-shot handler and returns a getter that turns true after the next Score
    /// call; it serves as the end condition of an infinite wait.
    /// </summary>
    Func<bool> GetOnScoreBool() {
        bool result = false;
        void Handle(HouseQuality quality) {
            result = true;
            OnScore -= Handle;
        }
        OnScore += Handle;
        return () => result;
    }

    /// <summary>
    /// Same one-shot pattern, but the getter returns the quality passed to the next Score, or null
    /// until then.
    /// </summary>
    Func<HouseQuality> NextHouseQuality() {
        HouseQuality result = null;
        void Handle(HouseQuality quality) {
            result = quality;
            OnScore -= Handle;
        }
        OnScore += Handle;
        return () => result;
    }
    /// <summary>
    /// Deviation is the distance of width from 1; e.g. tiers 0.03, 0.1 and 0.3 with width 0.95 give
    /// a deviation of 0.05 and the 0.1 tier. If no tier exceeds the deviation, First throws.
    /// </summary>
    public HouseQuality GetRoofQuality(float width) {
        return refs.qualities.OrderBy(x => x.percentage).First(x => Mathf.Abs((width) - 1f) < x.percentage);
    }
    
    /// <summary>
    /// Points and builtRoofs change only when scorable is true, but the label and OnScore fire
    /// either way, so the waiting sequence still moves on.
    /// </summary>
    public void Score(HouseQuality quality, bool scorable) {
        if (scorable) {
            score += quality.score;
            GameManager.instance.refs.scoreManager.setRoundScore(score);
            builtRoofs.Add(quality);
        }
        new UtilityCoroutineBuilder(this, 0.2f).AddOnComplete(f => {
            // After the 0.2-second delay, the label is raised by twice the tier height, shaken,
            // and destroyed after 4.5 seconds.
            var go = Instantiate(refs.ratingTextPrefab, refs.ratingTextParent);
            go.transform.Translate(Vector3.up * 2f * quality.height);
            go.GetComponentInChildren<TMP_Text>().text = quality.name;
            go.transform.DOShakePosition(0.7f, Vector3.one.Z(0f) * 0.2f, 10, 120f);
            Destroy(go, 4.5f);
        }).Run();
        // Invoked last, after the score is updated, so the one-shot handlers see the new state.
        OnScore?.Invoke(quality);
    }

    public void ShakeCamera() {
        refs.cameraTransform.DOShakePosition(0.3f, new Vector3(1f, 1f, 0f) * 0.5f, 30, 120f);
    }
    
    public void ShakeCamera(float duration, float strength) {
        refs.cameraTransform.DOShakePosition(duration, new Vector3(1f, 1f, 0f) * strength, 30, 120f);
    }
    void ScrollIn() {
        // Slides the crane from local x -5 to 0 over 1.5 seconds, then starts the first house.
        new UtilityCoroutineBuilder(this, 1.5f).AddOngoing(f => refs.craneTransform.localPosition = Vector3.Lerp(new Vector3(-5f, 0f), Vector3.zero, f)).AddOnComplete(f => Scroll()).Run();
    }

    /// <summary>
    /// Tutorial form of Scroll for house 0: it uses full-strength guides and a "TAP TO BUILD"
    /// label, and hands off to Scroll once the roof is scored.
    /// </summary>
    void TutorialScroll1() {
        houses[currentHouse].TutorialEffectSetup();
        var buildDone = GetOnScoreBool();
        var nextQuality = NextHouseQuality();
        GameObject text = null;
        // The one-shot waits are created before the slide starts, so a Score arriving at any later
        // point is caught.
        new UtilityCoroutineBuilder(this, 0.7f).AddOngoing(MoveHouseSlider, refs.RoofMaker.ResetArmsOngoing(), f => refs.progressBar.fillAmount = Mathf.Lerp(currentHouse / (float) houseCount, (currentHouse + 1) / (float) houseCount, f)).AddOnComplete(f => refs.RoofMaker.Sweep(houses[currentHouse], false, true), f => houses[currentHouse].SetGuides(1f), f => 
        {
            text = Instantiate(refs.permanentTextPrefab, refs.ratingTextParent);
            text.transform.Translate(Vector3.up * -1.5f);
            text.GetComponentInChildren<TMP_Text>().text = "TAP TO BUILD";
        }).ContinueWithInfinite().AddEndConditions(f => buildDone()).AddOnComplete(f =>
        {
            if(text)
                Destroy(text);
            // Gold roofs get a longer pause, 2.5 instead of 1.8 seconds; the quality read here is
            // the one the last Score passed.
            WaitBuildFinishEffects(nextQuality().gold ? 2.5f : 1.8f, ()=> {
                // Shows the score element again after TutorialStart hid it. WaitBuildFinishEffects
                // has already moved currentHouse to 1, so Scroll continues with the first shuffled
                // house.
                if (refs.scoreElement != null)
                    refs.scoreElement.SetActive(true);
                SessionTracker.screen = "game";
                Scroll();
            });
        }).Run();
    }

    /// <summary>
    /// Repeats for each house: slide the next house in, fill the progress bar, start the crane
    /// sweep, wait for Score, then pause and run again through WaitBuildFinishEffects.
    /// </summary>
    void Scroll() {
        houses[currentHouse].CitizensArrive();
        var buildDone = GetOnScoreBool();
        var nextQuality = NextHouseQuality();
        // The progress bar fills from currentHouse / houseCount to the next fraction; e.g. house 2
        // of 5 fills from 0.4 to 0.6.
        new UtilityCoroutineBuilder(this, 0.7f).AddOngoing(MoveHouseSlider, refs.RoofMaker.ResetArmsOngoing(), f => refs.progressBar.fillAmount = Mathf.Lerp(currentHouse / (float) houseCount, (currentHouse + 1) / (float) houseCount, f)).AddOnComplete(f => 
        { 
            // Stops the sweep once past the last house, using the same bound as
            // WaitBuildFinishEffects.
            if(currentHouse >= houseCount + (GameManager.instance.ShowTutorial ? 1 : 0)) return;
            // Guide strength falls in even steps; with guidedHouses 5 it is 1, 0.8, 0.6, 0.4, 0.2,
            // and after that 0 or below, which SetGuides treats as hidden.
            houses[currentHouse].SetGuides(guidedHousesLeft-- / (float) guidedHouses);
            refs.RoofMaker.Sweep(houses[currentHouse], true, false);}).ContinueWithInfinite().AddEndConditions(f => buildDone()).AddOnComplete(f => WaitBuildFinishEffects(nextQuality().gold ? 2.5f : 1.8f, Scroll)).Run();
    }

    /// <summary>
    /// currentHouse is advanced here, after the pause, so it still points at the finished house
    /// while its effects play.
    /// </summary>
    void WaitBuildFinishEffects(float duration, Action continuation) {
        new UtilityCoroutineBuilder(this, duration).AddOnComplete(f => { 
            currentHouse++;
            if (currentHouse < houseCount + (GameManager.instance.ShowTutorial ? 1 : 0)) {
                continuation?.Invoke();
            }
            else
                Finish();
        }).Run();
    }

    /// <summary>
    /// Slides past the last house and shows "CITY BUILT!" after 0.5 seconds. After 4 more seconds
    /// it takes the snapshot and runs the end-of-match callbacks in the order they are registered
    /// below.
    /// </summary>
    void Finish() {
        new UtilityCoroutineBuilder(this, 0.7f).AddOngoing(MoveHouseSlider).ContinueWithNew(0.5f).AddOnComplete(f => {
            var go = Instantiate(refs.ratingTextPrefab, refs.ratingTextParent);
            go.transform.Translate(Vector3.up * 3f);
            go.GetComponentInChildren<TMP_Text>().text = "CITY BUILT!";
            Destroy(go, 10f);
        }).ContinueWithNew(4f).AddOnComplete(f => {
            // Snapshot offset and width scale with house count and spacing; e.g. 5 houses at
            // spacing 4 give -10 and 840.
            refs.snapShotCamera.Snap(-(houseCount * 0.5f * houseSpacing),
            (int)((houseCount + 2) * houseSpacing * 30f), 250, SkylinePath(CityManager.Instance.CurrentCity.name));
        }, f => {
            // Stores the larger of the saved level and the current city index, so replaying an
            // earlier city never lowers it.
            GameManager.saveSystem.SetValue(highestLevelKey, Mathf.Max(GameManager.saveSystem.GetValue<int>(highestLevelKey), CityManager.Instance.CurrentCity.index));
        }, f => {
            // Clearing the tutorial flag here makes the next match take NormalStart.
            GameManager.instance.ShowTutorial = false;},
             f => {
                 SessionTracker.matchCount++;
             },
             f => {
                 EventManager.Send(SimpleEvent.GAME_END);
             },
             f => {
                 UpdateHighScore();
             },
             f => {
                 SendMatchEndAnalytics();
             }
        ).Run();
    }

    public const string highestLevelKey = "highestLevel";
    void SendMatchEndAnalytics() {
        var analyticsEvent = new AnalyticsEventBuilder();
        analyticsEvent.setTypeString("match_complete");
        analyticsEvent.addData("reason", "completed");
        analyticsEvent.addData("sessionTime", SessionTracker.sessionTime);
        analyticsEvent.addData("level", CityManager.Instance.CurrentCity.index);
        analyticsEvent.addData("matchTime", matchTime);
        analyticsEvent.addData("score", score);
        // Lists each tier name once, with "!" and spaces removed and in lower case, joined by
        // commas.
        analyticsEvent.addData("roofTypes", builtRoofs.GroupBy(x => x).Select(x => x.Key.name.Replace("!","").Replace(" ","").ToLower()).Aggregate((a, b) => a + "," + b));
        // Score as a fraction of the best possible; e.g. 5 houses, a best tier of 100 and a score
        // of 350 give 0.7.
        analyticsEvent.addData("scoreRatio", (float) score / (CityManager.Instance.CurrentCity.houses * qualities.Max(x => x.score)));
        EventManager.Send<OnAnalyticsEvent>(analyticsEvent.build());
        var analyticsEvent2 = new AnalyticsEventBuilder();
        analyticsEvent2.setTypeString("roof_ratios");
        // One entry per tier giving its share of built roofs; e.g. 3 of 5 gives 0.6.
        var l = builtRoofs.GroupBy(x => x).Select(x => (x.Key.name, x.Count()));
        var i = builtRoofs.Count;
        foreach (var tuple in l) {
            analyticsEvent2.addData(tuple.Item1.Replace("!", "").Replace(" ", "").ToLower(), tuple.Item2 / (float) i);
        }
        EventManager.Send<OnAnalyticsEvent>(analyticsEvent2.build());
    }
    /// <summary>
    /// Slides the strip left by one spacing, eased by craneMove; with spacing 4, going from house 1
    /// to house 2 moves x from -4 toward -8.
    /// </summary>
    void MoveHouseSlider(float r) => refs.houseSlider.position = refs.houseSlider.transform.position.X(-Mathf.Lerp(currentHouse, currentHouse + 1, refs.craneMove.Evaluate(r)) * houseSpacing);
    
    /// <summary>
    /// Puts per-match state back to its start. currentHouse and guidedHousesLeft must be reset
    /// here, because Scroll and WaitBuildFinishEffects only ever step them.
    /// </summary>
    void Reset() {
        StopAllCoroutines();
        refs.progressBar.fillAmount = 0f;
        refs.houseSlider.transform.position = refs.houseSlider.transform.position.X(0f);
        Utils.ClearGameobjects(houses);
        builtRoofs.Clear();
        GameManager.instance.refs.scoreManager.setRoundScore(0);
        currentHouse = 0;
        score = 0;
        guidedHousesLeft = guidedHouses;
        refs.sign.text = CityManager.Instance.CurrentCity.name;
    }

    public static string HighScorePath(string cityName) {
        return Application.persistentDataPath + "/" + cityName +  "_hi";
    }
    
    public static string SkylinePath(string cityName) {
        return Application.persistentDataPath + "/" + cityName +  "_skyline.png";
    }
    
    /// <summary>
    /// Writes only when the score beats the city's stored high score. It writes to the same path
    /// that HighScorePath builds and updates the in-memory value to match.
    /// </summary>
    void UpdateHighScore() {
        if(score <= CityManager.Instance.CurrentCity.highScore)
            return;
        File.WriteAllText(Application.persistentDataPath + "/" + CityManager.Instance.CurrentCity.name +  "_hi", score.ToString());
        CityManager.Instance.CurrentCity.highScore = score;
    }
}
