/*
 * Tests of the template's screens, sound and progression components, mostly run on small scenes
 * built through the Built base class, plus one test on the full game scene. Built.Scene registers
 * a builder as scene 99 and loads it. Canvas, Manager and Key are shared helpers for making
 * canvases, adding a GameManager with a ScoreManager, and pressing keys. Transitions are wired
 * with Storyboard.Add and checked through the "canvas:" lines in Output. ProgressionHudTests
 * builds its HUD scene in the constructor and subscribes to every SimpleEvent, so each test can
 * count the events it caused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameEventSystem;
using P7.CanvasFlow;
using Sound;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Builds its own small scene in place of the current one.
public abstract class Built : Play
{
    protected static void Scene(Action builder)
    {
        // Every call uses the same scene number, 99, and loads it right after registering the
        // builder.
        Host.RegisterScene(99, builder);
        Host.LoadScene(99);
    }

    public static T Canvas<T>(string name) where T : CanvasController, new() => Scenes.Make(name, null, false).AddComponent<T>();

    protected static ScoreManager Manager()
    {
        var manager = Scenes.Add<GameManager>("GameManager");
        // Stores the new ScoreManager in the GameManager's refs and also returns it, so tests can
        // set round scores on it.
        return manager.refs.scoreManager = manager.gameObject.AddComponent<ScoreManager>();
    }

    protected static void Key(KeyCode key)
    {
        // A frame follows the key release so that the game's Update runs before the next check.
        Host.KeyUp(key);
        Host.Frame(Step);
    }
}

public class GameSceneTests : GamePlay
{
    public GameSceneTests() : base("{\"showTutorial\":false}") { }

    [Fact]
    public void GameCanvasDebugEventsLeadToTheirCanvases()
    {
        EventManager.Send(SimpleEvent.EXAMPLE_CANVAS_SHOW);
        // A canvas with no transition for an event prints this line instead of changing screens.
        Assert.Contains("canvas: GameCanvas has no transition onExampleCanvasEvent", Output);
        // Adds the transition at runtime, so the next debug event reaches the new canvas.
        Storyboard.Add(Find<GameCanvas>("GameCanvas"), "onLevelCompletedShow", Built.Canvas<CanvasController>("LevelCompleted"));
        EventManager.Send(SimpleEvent.DEBUG_BUTTON_LEVEL_COMPLETED);
        Assert.Contains("canvas: LevelCompleted", Output);
    }
}

public class TemplateScreenTests : Built
{
    [Fact]
    public void SoundSystemPlaysItsEnabledClipsAndTheSoundTrackFollowsGameStartAndEnd()
    {
        Scene(() =>
        {
            var sfx = Scenes.Prefab("Sfx");
            sfx.AddComponent<AudioSource>();
            var sound = Scenes.Add<SoundSystem>("SoundSystem");
            sound.refs.soundEventHandlerPrefab = sfx.AddComponent<SoundEventHandler>();
            // Only the GAME_END clip is enabled, so GAME_START prints nothing from the effects.
            sound.soundConfigurations = new[]
            {
                new SoundSystem.SoundConfig { simpleEvent = SimpleEvent.GAME_END, audioClip = new AudioClip { name = "CityBuilt" }, enabled = true },
                new SoundSystem.SoundConfig { simpleEvent = SimpleEvent.GAME_START, audioClip = new AudioClip { name = "Muted" } }
            };
            var music = Scenes.Add<AudioSource>("Music");
            music.clip = new AudioClip { name = "Theme" };
            music.gameObject.AddComponent<SoundTrackManager>().refs.audioSource = music;
        });
        Host.Frame(Step);
        EventManager.Send(SimpleEvent.GAME_START);
        Assert.Equal("Music: plays Theme", Output.Trim());
        EventManager.Send(SimpleEvent.GAME_END);
        // The lines are sorted so the check does not depend on which line is printed first.
        Assert.Equal(new[] { "Music: plays Theme", "Music: stops Theme", "Sfx(Clone): plays CityBuilt" }, Output.Trim().Split('\n').Order());
    }

    [Fact]
    public void MenuCanvasShowsTheHighScoreAndLeavesOnGameStartOrTutorial()
    {
        Save("{\"highScore\":42,\"showTutorial\":false}");
        MenuCanvas menu = null;
        CanvasController game = null;
        Scene(() =>
        {
            Manager();
            menu = Canvas<MenuCanvas>("Menu");
            menu.refs.scoreLabel = Scenes.Add<Text>("Best", menu.transform);
            game = Canvas<CanvasController>("Game");
            Storyboard.Add(menu, "onGameStart", game);
            Storyboard.Add(game, "back", menu);
            Storyboard.initial = menu;
        });
        const string tutorial = "canvas: Menu has no transition onShowTutorial";
        // The menu label already shows the saved high score once the scene has loaded.
        Assert.Equal("42", menu.refs.scoreLabel.text);
        EventManager.Send(SimpleEvent.SHOW_TUTORIAL);
        // The menu has no tutorial transition, so each tutorial attempt prints one such line.
        Assert.Equal(1, Lines(tutorial));
        EventManager.Send(SimpleEvent.GAME_START);
        Assert.Equal(1, Lines("canvas: Game"));
        // Setting ShowTutorial before going back makes the menu try the tutorial transition again,
        // giving a second line.
        GameManager.instance.ShowTutorial = true;
        game.PerformTransitionWithIdentifier("back");
        Assert.Equal(2, Lines(tutorial));
    }

    [Fact]
    public void TutorialAndLevelFinishedCanvasesLeaveOnTheirEvents()
    {
        Scene(() =>
        {
            var tutorial = Canvas<TutorialCanvas>("Tutorial");
            var finished = Canvas<LevelFinishedCanvas>("LevelFinished");
            Storyboard.Add(tutorial, "onSkipTutorial", finished);
            Storyboard.Add(finished, "onLevelContinueDismiss", Canvas<CanvasController>("Game"));
            Storyboard.initial = tutorial;
        });
        EventManager.Send(SimpleEvent.SKIP_TUTORIAL);
        Assert.Contains("canvas: LevelFinished", Output);
        EventManager.Send(SimpleEvent.LEVEL_CONTINUE);
        Assert.Contains("canvas: Game", Output);
    }

    [Fact]
    public void EndCanvasShowsTheScoresAndTheRightLabelAndResumesTime()
    {
        Save("{\"highScore\":7}");
        var screens = new List<CanvasController>();
        ScoreManager score = null;
        Scene(() =>
        {
            score = Manager();
            // Builds the chain Game → End → End, where each canvas reaches the next through the
            // "end" identifier.
            screens.Add(Storyboard.initial = Canvas<CanvasController>("Game"));
            for (int i = 0; i < 2; i++)
            {
                var end = Canvas<EndCanvas>("End");
                end.refs = new EndCanvas.References
                {
                    scoreLabel = Scenes.Add<Text>("Best", end.transform),
                    normalScoreLabel = Scenes.Make("Normal", end.transform, false),
                    newHighScoreLabel = Scenes.Make("NewHigh", end.transform, false),
                    roundScore = Scenes.Add<Text>("Round", end.transform)
                };
                Storyboard.Add(screens.Last(), "end", end);
                screens.Add(end);
            }
        });
        void Show(int from, string best, bool newHigh, string round)
        {
            // Time is stopped before each transition, so the check on timeScale shows that the end
            // canvas restores it to 1.
            Time.timeScale = 0f;
            screens[from].PerformTransitionWithIdentifier("end");
            Host.Frame(Step);
            var r = ((EndCanvas)screens[from + 1]).refs;
            Assert.Equal((1f, best, newHigh, !newHigh, round), (Time.timeScale, r.scoreLabel.text, r.newHighScoreLabel.activeSelf, r.normalScoreLabel.activeSelf, r.roundScore.text));
        }
        // A round of 5 against a best of 7 is no new high. After 9, the best shows 9, and the
        // later round of 8 is shown with the new-high label.
        score.setRoundScore(5);
        Show(0, "7", false, "5");
        score.setRoundScore(9);
        score.setRoundScore(8);
        Show(1, "9", true, "8");
    }

    [Fact]
    public void EventButtonClickSendsItsEvent()
    {
        var button = Scenes.Add<EventButton>("Continue");
        button.refs.eventToSend = SimpleEvent.LEVEL_CONTINUE;
        bool sent = false;
        EventManager.Connect(SimpleEvent.LEVEL_CONTINUE, () => sent = true);
        button.onClick();
        Assert.True(sent);
    }
}

public class ProgressionHudTests : Built
{
    Progression progression;
    ProgressionUI ui;
    SkillPerkManager perks;
    TweenNewLevel banner;
    GameObject holder;
    readonly List<string> sent = new();

    public ProgressionHudTests()
    {
        Scene(() =>
        {
            Manager();
            ui = Scenes.Add<ProgressionUI>("HUD");
            ui.refs = new ProgressionUI.References
            {
                highScoreLabel = Scenes.Add<Text>("Best", ui.transform),
                levelLabel = Scenes.Add<Text>("Level", ui.transform),
                progressionSlider = Scenes.Add<Image>("Bar", ui.transform),
                gameWonScreen = Scenes.Make("Won", ui.transform)
            };
            progression = Scenes.Add<Progression>("Progression");
            // Three levels of 4 steps each.
            progression.refs = new Progression.References { UI = ui, levels = new[] { 1, 2, 3 }.Select(Level).ToList() };
            // The banner tween moves from -100 to 100 over one second.
            banner = Host.Set(Scenes.Add<TweenNewLevel>("Banner"), ("start", -100f), ("end", 100f), ("duration", 1f));
            var label = Scenes.Make("BannerText", banner.transform, false);
            banner.refs = new TweenNewLevel.References { progression = progression, textLabelObjet = label, newLevelLabel = label.AddComponent<Text>() };
            // Star sparks are expected to end up as children of this holder.
            holder = Scenes.Make("ParticleHolderX");
            Scenes.Add<Camera>("Camera");
            var spark = Scenes.Prefab("Spark");
            perks = Scenes.Add<SkillPerkManager>("Perks");
            perks.refs.perkSlots = Enumerable.Range(0, 4).Select(i => Scenes.Make("Slot", perks.transform, false)).ToList();
            perks.refs.starObjects = Enumerable.Range(0, 5).Select(i => Star(perks.transform, spark)).ToList();
        });
        // Subscribes after the scene is built and records each event's name, so tests can count
        // them with Sent.
        foreach (var e in Enum.GetValues<SimpleEvent>())
            EventManager.Connect(e, () => sent.Add(e.ToString()));
        Host.Frame(Step);
    }

    static LevelData Level(int n)
    {
        var data = ScriptableObject.CreateInstance<LevelData>();
        (data.level, data.stepsInLevel) = (n, 4);
        return data;
    }

    static SkillPerkStar Star(Transform parent, GameObject spark)
    {
        var star = Scenes.Add<SkillPerkStar>("Star", parent);
        var flash = star.gameObject.AddComponent<TweenFlash>();
        flash.refs.img = star.gameObject.AddComponent<Image>();
        star.refs = new SkillPerkStar.References { tweenFlash = flash, activeState = Scenes.Make("On", star.transform, false), particlePrefab = spark };
        return star;
    }

    int Sent(string e) => sent.Count(x => x == e);

    int StarsOn => perks.refs.starObjects.Count(s => s.refs.activeState.activeSelf);

    [Fact]
    public void KeyAStartsTheGameAndFillsTheBarUpToTheNewLevelBanner()
    {
        Key(KeyCode.A);
        Assert.Contains("GAME_START", sent);
        Seconds(1f);
        Assert.InRange(ui.refs.progressionSlider.fillAmount, 0.2f, 0.9f);
        // The first level must be completed within three seconds.
        Until(() => sent.Contains("PROGRESSION_LEVEL_COMPLETED"), 3f);
        Assert.Contains("BannerText: LEVEL 2", Output);
        Assert.Equal("2/50", ui.refs.levelLabel.text);
        // The banner's x position must only rise over the next 40 frames.
        var xs = new[] { banner.transform.localPosition.x }.Concat(Sample(40, () => banner.transform.localPosition.x)).ToList();
        Assert.Equal(xs.OrderBy(x => x), xs);
    }

    [Fact]
    public void SmoothUpdateFillsTheBarOnFromItsFillByTheSteps()
    {
        ui.refs.progressionSlider.fillAmount = 0.25f;
        // Starting at 0.25 fill, one step of a 4-step level adds 1/4, so the bar should reach 0.5.
        ui.updateProgressionSmoothly(1, Level(2), false);
        Seconds(1f);
        Assert.InRange(ui.refs.progressionSlider.fillAmount, 0.49f, 0.51f);
        Assert.Equal("2/50", ui.refs.levelLabel.text);
    }

    [Fact]
    public void ThirdStarStartsABlinkingPerkThatEndsThreeSecondsLater()
    {
        Key(KeyCode.R);
        Key(KeyCode.P);
        Assert.Equal(0, Sent("SKILLPERK_ACTIVATED"));
        Key(KeyCode.R);
        // The third star starts the perk, and the star audio events are numbered 1 to 3.
        Assert.Equal(1, Sent("SKILLPERK_ACTIVATED"));
        Assert.Equal("123", string.Concat(sent.Where(e => e.StartsWith("STAR_AUDIO")).Select(e => e[^1])));
        Assert.Equal((3, 3), (StarsOn, holder.transform.childCount));
        Seconds(0.25f);
        Assert.InRange(perks.refs.starObjects.Max(s => s.refs.tweenFlash.refs.img.color.a), 0f, 0.75f);
        // The stars stay lit at 2.75 s and are off by 3.25 s.
        Seconds(2.5f);
        Assert.Equal(3, StarsOn);
        Seconds(0.5f);
        Assert.Equal(0, StarsOn);
    }

    [Fact]
    public void KeyQShowsTheWinScreenAndStopsTime()
    {
        Assert.False(ui.refs.gameWonScreen.activeSelf);
        Key(KeyCode.Q);
        // Q shows the win screen, sets the label to the last level and stops time.
        Assert.Equal((true, "50/50", 0f), (ui.refs.gameWonScreen.activeSelf, ui.refs.levelLabel.text, Time.timeScale));
    }

    [Fact]
    public void FullBarLevelsUpAndStaysOnTheLastLevel()
    {
        progression.setProgress(0.5f);
        Assert.Equal(1, progression.getCurrentLevel());
        // Each full bar completes a level and sends the event, but the current level stays at 3,
        // the last.
        for (int level = 2; level <= 4; level++)
        {
            progression.setProgress(1f);
            Assert.Equal(level - 1, Sent("PROGRESSION_LEVEL_COMPLETED"));
            Assert.Equal(Math.Min(level, 3), progression.getCurrentLevel());
        }
        Assert.Equal("3/50", ui.refs.levelLabel.text);
    }

    [Fact]
    public void EachPerkNeedsOneMoreStarUpToTheSlotsAndStarsAreIgnoredWhileInvincible()
    {
        for (int round = 1; round <= 3; round++)
        {
            // Each round needs round + 2 stars, capped at the 4 slots: 3, then 4, then 4.
            int limit = Math.Min(round + 2, 4);
            for (int i = 1; i < limit; i++)
                Key(KeyCode.R);
            Assert.Equal(round - 1, Sent("SKILLPERK_ACTIVATED"));
            Key(KeyCode.R);
            Assert.Equal(round, Sent("SKILLPERK_ACTIVATED"));
            // A star added during the perk must not light the next star object.
            Key(KeyCode.R);
            Assert.False(perks.refs.starObjects[limit].refs.activeState.activeSelf);
            EventManager.Send(SimpleEvent.SKILLPERK_DEACTIVATED);
            // After the perk ends, every perk slot must be active again.
            Assert.All(perks.refs.perkSlots, s => Assert.True(s.activeSelf));
        }
    }
}
