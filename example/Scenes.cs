/*
 * Builds the objects of the game's two scenes in code and registers each builder with Host by
 * scene index: BuildLoading for index 0, which Program loads first, and BuildGame for index 1, the
 * index the loading scene's refs name. Make, Add and Prefab are the building blocks. Make gives a
 * named GameObject under an optional parent, Add gives the same with one component, and Prefab
 * passes a new object to Host.Prefab. BuildGame first makes the managers and services, then the
 * cameras and crane, then the prefabs for houses, roofs and menu entries, and then the three
 * canvases. It ends by wiring these together with Host.Set and the storyboard.
 */
using System;
using System.Collections.Generic;
using P7.CanvasFlow;
using Sound;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds what the game's two scenes hold in the editor: scene 0 loads scene 1, the game. Art is
/// left blank.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// These indices must agree with Host.LoadScene(0) in Program and with sceneIndexToLoad in
    /// BuildLoading.
    /// </summary>
    public static void Register()
    {
        Host.RegisterScene(0, BuildLoading);
        Host.RegisterScene(1, BuildGame);
    }

    /// <summary>
    /// SetParent with false keeps the transform's local values rather than its world ones, and a
    /// null parent leaves the object at the root. Passing active false builds it inactive, as with
    /// the loading screen and the chimney.
    /// </summary>
    public static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    public static T Add<T>(string name, Transform parent = null) where T : Component, new() => Make(name, parent).AddComponent<T>();

    public static GameObject Prefab(string name) => Host.Prefab(Make(name));

    /// <summary>
    /// This is a getter, so each use gets its own new curve running from (0, 0) to (1, 1), and no
    /// two components share one instance.
    /// </summary>
    public static AnimationCurve Linear => new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

    static void BuildLoading()
    {
        var loading = Add<Loading>("Loading");
        // The screen is built inactive under Loading. Status sits on Loading itself, outside the
        // screen, while Slider and Progress sit inside it.
        var screen = Make("LoadingScreen", loading.transform, false);
        loading.refs = new Loading.References
        {
            sceneIndexToLoad = 1,
            loadingText = Add<Text>("Status", loading.transform),
            loadingScreen = screen,
            slider = Add<Slider>("Slider", screen.transform),
            fillText = Add<Text>("Progress", screen.transform)
        };
    }

    static void BuildGame()
    {
        var manager = Make("GameManager");
        // refs is a field of struct type, so this assignment changes the component's own refs. If
        // refs were a property, C# would reject assigning to a member of its returned copy.
        manager.AddComponent<GameManager>().refs.scoreManager = manager.AddComponent<ScoreManager>();

        var sfx = Prefab("Sfx");
        sfx.AddComponent<AudioSource>();
        var soundSystem = Add<SoundSystem>("SoundSystem");
        soundSystem.refs.soundEventHandlerPrefab = sfx.AddComponent<SoundEventHandler>();
        // There is one configuration, which ties SimpleEvent.GAME_END to a clip named CityBuilt;
        // AudioSource prints the clip's name when it plays.
        soundSystem.soundConfigurations = new[] { new SoundSystem.SoundConfig { simpleEvent = SimpleEvent.GAME_END, audioClip = new AudioClip { name = "CityBuilt" }, enabled = true } };
        Add<AnalyticsService>("Analytics");

        var mainCamera = Add<Camera>("MainCamera");
        var skylineCamera = Add<Camera>("SkylineCamera");
        var city = Add<BitCityManager>("City");
        var crane = Make("Crane", city.transform);
        var roofMaker = Add<RoofMaker>("RoofMaker", crane.transform);
        var wedge = Add<MeshFilter>("Wedge", roofMaker.transform);
        // Host.Set is given pairs of a dotted name, such as refs.ArmL, and the value for it. The
        // crane hierarchy is City, then Crane, then RoofMaker, which holds ArmL, ArmR and Wedge.
        Host.Set(roofMaker,
            ("refs.ArmL", Make("ArmL", roofMaker.transform).transform),
            ("refs.ArmR", Make("ArmR", roofMaker.transform).transform),
            ("refs.manager", city),
            ("refs.fakeWedgeMesh", wedge),
            ("refs.fakeWedgeRenderer", wedge.gameObject.AddComponent<MeshRenderer>()),
            ("fakeWedgeMaterial", new Material()));

        // One roof prefab and one sparkle prefab are shared by all four house qualities below.
        var roof = RoofPrefab();
        var sparkles = Prefab("Sparkles");
        sparkles.AddComponent<ParticleSystem>();
        var rating = Prefab("RatingText");
        Add<TMP_Text>("Rating", rating.transform);
        var prompt = Prefab("PromptText");
        Add<TMP_Text>("Prompt", prompt.transform);

        var gameCanvas = Add<GameCanvas>("GameCanvas");
        gameCanvas.refs = new GameCanvas.References { scoreLabel = Add<TMP_Text>("Score", gameCanvas.transform), cityManager = city };

        // The quality percentages rise 0.05, 0.12, 0.25 and end at PositiveInfinity, which no
        // finite value exceeds. Heights fall from 1 to 0.3, only PERFECT! has gold, and only MISS
        // has fail, with its score left at 0.
        Host.Set(city,
            ("refs.RoofMaker", roofMaker),
            ("refs.housePrefab", HousePrefab().gameObject),
            ("refs.qualities", new List<BitCityManager.HouseQuality>
            {
                new BitCityManager.HouseQuality { percentage = 0.05f, name = "PERFECT!", color = new Color(1f, 0.85f, 0.2f), height = 1f, score = 50, gold = true, entryParticles = sparkles, roofPrefab = roof },
                new BitCityManager.HouseQuality { percentage = 0.12f, name = "GREAT!", color = new Color(0.5f, 0.8f, 1f), height = 0.8f, score = 30, entryParticles = sparkles, roofPrefab = roof },
                new BitCityManager.HouseQuality { percentage = 0.25f, name = "GOOD", color = Color.white, height = 0.6f, score = 10, entryParticles = sparkles, roofPrefab = roof },
                new BitCityManager.HouseQuality { percentage = float.PositiveInfinity, name = "MISS", color = new Color(0.5f, 0.5f, 0.5f), height = 0.3f, fail = true, entryParticles = sparkles, roofPrefab = roof }
            }),
            ("refs.houseSlider", Make("Houses", city.transform).transform),
            ("refs.progressBar", Add<Image>("ProgressBar", gameCanvas.transform)),
            ("refs.ratingTextPrefab", rating),
            ("refs.permanentTextPrefab", prompt),
            ("refs.ratingTextParent", Make("Ratings", city.transform).transform),
            ("refs.craneMove", Linear),
            ("refs.snapShotCamera", Host.Set(skylineCamera.gameObject.AddComponent<SnapShotCamera>(), ("refs.camera", skylineCamera))),
            ("refs.bg", Add<SpriteRenderer>("Background", city.transform)),
            ("refs.craneTransform", crane.transform),
            ("refs.cameraTransform", mainCamera.transform),
            ("refs.bushes", new List<SpriteRenderer> { Add<SpriteRenderer>("Bush", city.transform), Add<SpriteRenderer>("Bush", city.transform) }),
            ("refs.ground", Add<SpriteRenderer>("Ground", city.transform)),
            ("refs.sign", Add<TMP_Text>("Sign", city.transform)));

        var menu = Add<MainMenu>("MainMenu");
        menu.levelGroupBase = Make("Cities", menu.transform).transform;
        menu.bg = Make("MenuBackground", menu.transform, false);
        menu.levelGroupPrefab = CityElementPrefab();

        var gameOver = Add<GameOverCanvas>("GameOverCanvas");
        gameOver.refs = new GameOverCanvas.References
        {
            roundScore = Add<TMP_Text>("Result", gameOver.transform),
            levelLabel = Add<TMP_Text>("City", gameOver.transform),
            menuButton = MakeButton("Menu", gameOver.transform, gameOver.Menu)
        };
        // Only the Menu button is kept in refs; Next and Restart are reached through their click
        // listeners alone. Program.Click picks a button by object name or child text, so these
        // names are also the words typed on standard input.
        MakeButton("Next", gameOver.transform, gameOver.Next);
        MakeButton("Restart", gameOver.transform, gameOver.Restart);

        // All three canvases start inactive, and Storyboard.initial marks the menu as the first
        // one shown. Storyboard.Destination takes the first matching (from, identifier) entry, and
        // both onShowTutorial and onGameStart lead from the menu to the game canvas.
        foreach (var canvas in new CanvasController[] { menu, gameCanvas, gameOver })
            canvas.gameObject.SetActive(false);
        Storyboard.Add(menu, "onShowTutorial", gameCanvas);
        Storyboard.Add(menu, "onGameStart", gameCanvas);
        Storyboard.Add(gameCanvas, "onGameEnd", gameOver);
        Storyboard.Add(gameOver, "onNextLevel", gameCanvas);
        Storyboard.Add(gameOver, "onRestart", gameCanvas);
        Storyboard.Add(gameOver, "toMenu", menu);
        Storyboard.initial = menu;
    }

    static GameObject MakeButton(string name, Transform parent, Action onClick)
    {
        var button = Add<Button>(name, parent);
        button.onClick.AddListener(onClick);
        return button.gameObject;
    }

    static GameObject RoofPrefab()
    {
        var roof = Prefab("Roof");
        roof.AddComponent<SpriteRenderer>().size = new Vector2(0.5f, 0.25f);
        Add<SpriteRenderer>("Glow", roof.transform);
        var details = Add<RoofDetails>("Details", roof.transform);
        // The chimney is built inactive and is the only entry in details.
        Host.Set(details, ("details", new List<Transform> { Make("Chimney", details.transform, false).transform }), ("duration", 0.5f), ("popAnim", Linear));
        return roof;
    }

    static BuildableHouse HousePrefab()
    {
        var house = Prefab("House").AddComponent<BuildableHouse>();
        // The house sits one unit below its parent. RoofTarget is at y = 1 inside Scalable, and
        // Basement is at y = -0.5, so the roof target is 1.5 above the basement while Scalable
        // keeps unit scale.
        house.transform.localPosition = new Vector3(0f, -1f);
        var scalable = Make("Scalable", house.transform).transform;
        var roofTarget = Make("RoofTarget", scalable).transform;
        roofTarget.localPosition = new Vector3(0f, 1f);
        var basement = Make("Basement", house.transform).transform;
        basement.localPosition = new Vector3(0f, -0.5f);

        var windows = Add<Windows>("Windows", scalable);
        var window = Prefab("Window");
        Add<SpriteRenderer>("Pane", window.transform);
        Host.Set(windows, ("windowParent", Make("Panes", windows.transform).transform), ("windowPrefab", window), ("delay", 0.2f),
            ("duration", 0.3f), ("durationRange", 1f), ("popupAnim", Linear), ("windowScale", 1f), ("citizenScale", 1f));

        var citizens = Prefab("Citizens").AddComponent<CitizenVisuals>();
        citizens.characterPrefab = Prefab("Citizen");
        citizens.characterPrefab.AddComponent<SpriteRenderer>();
        citizens.charactersParent = Make("Crowd", citizens.transform).transform;
        citizens.spacing = 0.3f;
        citizens.runAnimation = Linear;
        Host.Set(citizens, ("plusOne", Prefab("PlusOne")));

        var skyline = Prefab("Skyline").AddComponent<CityVisuals>();
        skyline.houses = new Transform[5];
        // There are five towers, each starting at zero scale; the width range 0.006 to 0.012 and
        // the height range 0.01 to 0.03 are set after them.
        for (int i = 0; i < skyline.houses.Length; i++)
        {
            skyline.houses[i] = Add<SpriteRenderer>("Tower", skyline.transform).transform;
            skyline.houses[i].localScale = Vector3.zero;
        }
        skyline.minHouseWidth = 0.006f;
        skyline.maxHouseWidth = 0.012f;
        skyline.minHeight = 0.01f;
        skyline.maxHeight = 0.03f;
        skyline.growAnim = Linear;

        return Host.Set(house,
            ("refs.roofTarget", roofTarget),
            ("refs.scalable", scalable),
            ("refs.basement", basement),
            ("refs.citizensEffect", citizens),
            ("refs.cityEffect", skyline),
            ("refs.citizenTarget", Make("Entrance", house.transform).transform),
            ("refs.windows", windows),
            ("refs.growAnim", Linear),
            ("refs.colorableParts", new List<SpriteRenderer> { Add<SpriteRenderer>("Body", scalable) }),
            ("refs.guides", new List<SpriteRenderer> { Add<SpriteRenderer>("GuideL", house.transform), Add<SpriteRenderer>("GuideR", house.transform) }),
            ("refs.door", Make("Door", house.transform).transform),
            ("mMaxHeight", 1.5f));
    }

    static UICityElement CityElementPrefab()
    {
        var element = Prefab("CityElement").AddComponent<UICityElement>();
        // The Button sits on the element's own object, so Program.Click matches it by that
        // object's name or by the text of its Name and Best children.
        element.gameObject.AddComponent<Button>();
        element.nameField = Add<TMP_Text>("Name", element.transform);
        element.score = Add<TMP_Text>("Best", element.transform);
        element.image = Add<RawImage>("Skyline", element.transform);
        // The skyline RawImage starts disabled, with the Placeholder Image stored beside it as
        // defaultImage.
        element.image.enabled = false;
        element.defaultImage = Add<Image>("Placeholder", element.transform);
        return element;
    }
}
