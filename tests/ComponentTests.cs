/*
 * xUnit tests for single game components and helper methods, each run on objects added directly
 * with Scenes or on a small scene that Built.Scene assembles and loads. Tests advance time with
 * Host.Frame or the Seconds and Sample helpers at the fixed Play.Step, then check the components'
 * public fields and children. The components covered are a sprite toggle, the game-over score
 * view, random sprite spawning, a Spine animation controller, an image fade coroutine, window
 * citizens, a score element and the coroutine builder, along with the Utils extension methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Derives from Built so that each test can replace the current scene with one it assembles itself.
/// </summary>
public class ComponentTests : Built
{
    [Fact]
    public void SpriteToggleSwitchesTheImageSprite()
    {
        Sprite off = new Sprite(), on = new Sprite();
        // Set only inside the builder lambda, so it holds a value only after Scene has loaded the
        // built scene.
        UISpriteToggle toggle = null;
        Scene(() =>
        {
            toggle = Scenes.Add<Image>("Toggle").gameObject.AddComponent<UISpriteToggle>();
            (toggle.offSprite, toggle.onSprite) = (off, on);
        });
        // Before any call the image must already show the off sprite, so the toggle starts in its
        // off state once the scene is loaded.
        var image = toggle.GetComponent<Image>();
        Assert.Same(off, image.sprite);
        toggle.Toggle();
        Assert.Same(on, image.sprite);
        toggle.Toggle();
        Assert.Same(off, image.sprite);
        // Calling SetState(true) twice checks that setting the current state again keeps the on
        // sprite instead of flipping it back.
        toggle.SetState(true);
        toggle.SetState(true);
        Assert.Same(on, image.sprite);
    }

    [Fact]
    public void GameOverViewShowsTheScoreWithOnlyItsLabel()
    {
        // Added without a Scene call, so setScore is called with no frame run first.
        var view = Scenes.Add<GameOverView>("GameOver");
        var label = Scenes.Add<Text>("Score", view.transform);
        GameObject plain = Scenes.Make("Plain", view.transform), record = Scenes.Make("Record", view.transform);
        view.refs = new GameOverView.References { scoreValueLabel = label, scoreGameObject = plain, highScoreGameObject = record };
        // With the high-score flag set, the record object is shown and the plain one is hidden;
        // with the flag false it is the reverse. The label shows the score as text either way.
        view.setScore(12, true);
        Assert.Equal(("12", true, false), (label.text, record.activeSelf, plain.activeSelf));
        view.setScore(5, false);
        Assert.Equal(("5", false, true), (label.text, record.activeSelf, plain.activeSelf));
    }

    [Fact]
    public void RandomSpawnAddsUpToMaxCountSpritesOnTheUILayer()
    {
        var sprites = new[] { new Sprite(), new Sprite() };
        var spawns = new List<RandomSpawn>();
        Scene(() =>
        {
            var leaf = Scenes.Prefab("Leaf");
            leaf.AddComponent<SpriteRenderer>();
            // Twenty spawners give enough samples that differing child counts show the count is
            // random, while the largest count still stays within MaxCount of 3.
            for (int i = 0; i < 20; i++)
            {
                var spawn = Scenes.Add<RandomSpawn>("Spawn");
                (spawn.Prefab, spawn.Sprites, spawn.MaxCount, spawn.MaskOrder, spawn.MaxRange, spawn.MaxSize) = (leaf, sprites, 3, 4, 1f, 1f);
                spawns.Add(spawn);
            }
        });
        Host.Frame(Step);
        var counts = spawns.Select(s => s.transform.childCount).ToList();
        Assert.InRange(counts.Max(), 1, 3);
        // At least two spawners must end with different numbers of children.
        Assert.True(counts.Distinct().Count() > 1);
        foreach (Transform leaf in spawns.SelectMany(s => s.transform.Cast<Transform>()))
        {
            var renderer = leaf.GetComponent<SpriteRenderer>();
            // Name, layer and sorting order are compared as one tuple, so a mismatch in any of
            // them fails the check.
            Assert.Equal(("Leaf(Clone)", 5, 3), (leaf.name, leaf.gameObject.layer, renderer.sortingOrder));
            // Scale must be uniform, with x equal to y, and its value must lie between 1 and 3.
            Assert.Equal(leaf.localScale.x, leaf.localScale.y);
            Assert.InRange(leaf.localScale.x, 1f, 3f);
            Assert.Contains(renderer.sprite, sprites);
        }
    }

    [Fact]
    public void AnimsControllerCachesTrackZeroAndSetsTrackAnimations()
    {
        var data = new SkeletonData();
        data.animations.AddRange(new[] { "idle", "run", "jump" }.Select(n => new Animation(n)));
        var state = new AnimationState(data);
        // Track 0 is set to idle before the controller exists, so the controller has to read that
        // animation from the state rather than set it itself.
        state.SetAnimation(0, "idle", true);
        AnimsController anims = null;
        Scene(() =>
        {
            var skeleton = Scenes.Add<SkeletonAnimation>("Hero");
            (skeleton.skeleton, skeleton.AnimationState) = (new Skeleton { data = data }, state);
            anims = skeleton.gameObject.AddComponent<AnimsController>();
            anims.skeletonAnimation = skeleton;
        });
        Host.Frame(Step);
        Assert.Equal("idle", anims.currentAnimation.name);
        anims.SetAnimation("run", true);
        anims.SetAnimAtTrack(1, "jump", false);
        // SetAnimation changes track 0 and SetAnimAtTrack changes the given track, so each track
        // ends up with its own animation.
        Assert.Equal(("run", "jump"), (state.GetCurrent(0).Animation.name, state.GetCurrent(1).Animation.name));
    }

    [Fact]
    public void ShowImageCoroutineEnablesTheImageFadesItInHoldsItAndFadesItOut()
    {
        Image image = null;
        Scene(() => image = Scenes.Add<Image>("Flash"));
        // Disabled before the coroutine starts, so the next assertion shows that the coroutine's
        // first step, which runs inside StartCoroutine, enables the image.
        image.enabled = false;
        image.gameObject.AddComponent<MonoBehaviour>().StartCoroutine(image.ShowImageCoroutine(1f));
        Assert.True(image.enabled);
        // 70 frames at 1/60 s cover about 1.17 s. The first 12 samples must rise, sample 30 must
        // be near full alpha, every sample from 48 on must fall, and the last must be near zero.
        var alphas = Sample(70, () => image.color.a);
        Assert.Equal(alphas.Take(12).OrderBy(a => a), alphas.Take(12));
        Assert.InRange(alphas[30], 0.9f, 1f);
        Assert.Equal(alphas.Skip(48).OrderByDescending(a => a), alphas.Skip(48));
        Assert.InRange(alphas.Last(), 0f, 0.1f);
    }

    [Fact]
    public void WindowCitizensInitAddsACitizenForEachCell()
    {
        WindowCitizens citizens = null;
        // Host.Set writes the citizen field by name, using the prefab's transform as its value.
        Scene(() => citizens = Host.Set(Scenes.Add<WindowCitizens>("Windows"), ("citizen", Scenes.Prefab("Citizen").transform)));
        // A 2 by 3 grid has six cells, and each cell is expected to add one child.
        citizens.Init(null, 2, 3, 1f);
        Assert.Equal(6, citizens.transform.childCount);
    }

    [Fact]
    public void ScoreElementHidesItsObjectWhenItsAnimationCompletes()
    {
        var element = Scenes.Add<UIScoreElement>("Score");
        element.AnimationCompleted();
        Assert.False(element.gameObject.activeSelf);
    }

    [Fact]
    public void CoroutineBuilderRunsChainsOverDurationsAndEndsOrCancelsOnConditions()
    {
        MonoBehaviour host = null;
        Scene(() => host = Scenes.Add<MonoBehaviour>("Runner"));
        var first = new List<float>();
        var second = new List<float>();
        var log = new List<string>();
        bool end = false, cancel = false;
        // The first stage runs for 1 s and reports squared progress. The 0.5 s follower starts
        // only after that stage finishes.
        new UtilityCoroutineBuilder(host, 1f).AddOngoing(first.Add).AddLerpModifier(x => x * x)
            .ContinueWithNew(0.5f).AddOngoing(second.Add).AddOnComplete(f => log.Add("chain " + f)).Run();
        // Given no duration, this builder keeps running until its end condition holds.
        new UtilityCoroutineBuilder(host).AddEndConditions(_ => end).AddOnComplete(_ => log.Add("ended")).Run();
        var cancelled = new UtilityCoroutineBuilder(host).AddEndConditions(_ => end).AddCancelConditions(_ => cancel)
            .AddOnComplete(_ => log.Add("completed")).AddOnCancel(_ => log.Add("cancelled"));
        // The follower is chained to the builder that gets cancelled, and the final log has no
        // follower entry, so a cancel does not start the chain.
        cancelled.ContinueWithNew(0.1f).AddOngoing(_ => log.Add("follower"));
        cancelled.Run();
        Seconds(0.5f);
        // At 0.5 s the squared progress is about 0.5 × 0.5 = 0.25.
        Assert.InRange(first.Last(), 0.2f, 0.3f);
        Assert.Empty(second);
        Seconds(1.2f);
        // After 1.7 s in all, the first stage has reported exactly 1 and the follower has started
        // from a value near zero.
        Assert.Equal(1f, first.Last());
        Assert.Equal(second.OrderBy(f => f), second);
        Assert.True(second.First() < 0.1f);
        // Both flags become true in the same frame, yet the expected log holds "cancelled" and not
        // "completed", so the cancel condition wins over the end condition.
        end = cancel = true;
        Seconds(0.5f);
        Assert.Equal(new[] { "chain 1", "ended", "cancelled" }, log);
    }

    [Fact]
    public void UtilsRotateGridsMatchInAndShuffle()
    {
        // Formats each point with the invariant culture and at most two decimals, so the expected
        // strings do not depend on the machine's locale.
        string Grid(IEnumerable<Vector2> grid) => string.Join(" ", grid.Select(p => FormattableString.Invariant($"{p.x:0.##},{p.y:0.##}")));
        // Rotating (1, 2) by 90 gives (-2, 1), so a positive angle turns the vector
        // counterclockwise.
        Assert.Equal("-2,1", Grid(new[] { new Vector2(1f, 2f).Rotate(90f) }));
        // OffsettedGrid(2, 3) gives cells one unit apart, centred on the origin and listed column
        // by column.
        Assert.Equal("-0.5,-1 -0.5,0 -0.5,1 0.5,-1 0.5,0 0.5,1", Grid(Utils.OffsettedGrid(2, 3)));
        // OffsettedNormalGrid(4, 2) spans -1 to 1 on both axes, so its four columns sit at steps
        // of two thirds.
        Assert.Equal("-1,-1 -1,1 -0.33,-1 -0.33,1 0.33,-1 0.33,1 1,-1 1,1", Grid(Utils.OffsettedNormalGrid(4, 2)));
        Assert.Equal("b", 2.Match((1, "a"), (2, "b")));
        Assert.Equal("big", 5.Match<int, string>((x => x < 3, "small"), (x => x > 3, "big")));
        // The tuple form of In includes the start of the range and excludes its end: 4 is in (0,
        // 5) but 5 is not.
        Assert.Equal((true, false, true, false), (3.In(1, 2, 3), 4.In(1, 2, 3), 4.In((0, 5)), 5.In((0, 5))));
        var items = Enumerable.Range(0, 20).ToList();
        var shuffled = items.RandomOrder().ToList();
        // A 20-item shuffle is expected to change the order; sorting it back with Order then shows
        // that no item was lost or repeated.
        Assert.NotEqual(items, shuffled);
        Assert.Equal(items, shuffled.Order());
    }
}
