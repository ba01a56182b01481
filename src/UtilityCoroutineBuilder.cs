/*
 * Builds a frame-driven tween that runs as a Unity coroutine on a host MonoBehaviour. Callers
 * register per-frame actions, completion and cancel actions, end and cancel conditions, and an
 * optional easing function, then call Run. Each frame, the elapsed fraction of the duration is
 * eased and passed to every callback. ContinueWithNew and ContinueWithInfinite link a new step
 * back to this one and start it from this step's completion. Run on any link walks back to the
 * head of the chain and starts from there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UtilityCoroutineBuilder
{
    /// <summary>
    /// Each callback list stays null until something is added, and the coroutine loop treats null
    /// as empty.
    /// </summary>
    private List<Action<float>> ongoing;
    private List<Action<float>> onComplete;
    private List<Action<float>> onCancel;

    private List<Func<float, bool>> endConditions;
    private List<Func<float, bool>> cancelConditions;

    private Func<float, float> lerpModifier;

    private UtilityCoroutineBuilder runBeforeThis;

    public UtilityCoroutineBuilder AddOngoing(params Action<float>[] actions) => AddOngoing((IEnumerable<Action<float>>)actions);
    /// <summary>
    /// Creates the list on first use and drops null delegates, so the loop never calls a null one.
    /// It returns this so calls can be chained; the other Add methods follow the same pattern.
    /// </summary>
    public UtilityCoroutineBuilder AddOngoing(IEnumerable<Action<float>> actions)
    {
        (ongoing ?? (ongoing = new List<Action<float>>())).AddRange(actions.Where(x => x != null));
        return this;
    }

    public UtilityCoroutineBuilder AddOnComplete(params Action<float>[] actions) => AddOnComplete((IEnumerable<Action<float>>)actions);
    public UtilityCoroutineBuilder AddOnComplete(IEnumerable<Action<float>> actions)
    {
        (onComplete ?? (onComplete = new List<Action<float>>())).AddRange(actions.Where(x => x != null));
        return this;
    }

    public UtilityCoroutineBuilder AddOnCancel(params Action<float>[] actions) => AddOnCancel((IEnumerable<Action<float>>)actions);
    public UtilityCoroutineBuilder AddOnCancel(IEnumerable<Action<float>> actions)
    {
        (onCancel ?? (onCancel = new List<Action<float>>())).AddRange(actions.Where(x => x != null));
        return this;
    }

    public UtilityCoroutineBuilder AddEndConditions(params Func<float, bool>[] conditions) => AddEndConditions((IEnumerable<Func<float, bool>>)conditions);
    public UtilityCoroutineBuilder AddEndConditions(IEnumerable<Func<float, bool>> conditions)
    {
        (endConditions ?? (endConditions = new List<Func<float, bool>>())).AddRange(conditions.Where(x => x != null));
        return this;
    }

    public UtilityCoroutineBuilder AddCancelConditions(params Func<float, bool>[] conditions) => AddCancelConditions((IEnumerable<Func<float, bool>>)conditions);
    public UtilityCoroutineBuilder AddCancelConditions(IEnumerable<Func<float, bool>> conditions)
    {
        (cancelConditions ?? (cancelConditions = new List<Func<float, bool>>())).AddRange(conditions.Where(x => x != null));
        return this;
    }

    /// <summary>
    /// Only one modifier is kept, so a later call replaces an earlier one. If none is set,
    /// RunActual installs the identity function.
    /// </summary>
    public UtilityCoroutineBuilder AddLerpModifier(Func<float, float> modifier)
    {
        lerpModifier = modifier;
        return this;
    }

    /// <summary>
    /// Null means there is no duration. The lerp value then stays 0, and the run ends only through
    /// an end or cancel condition.
    /// </summary>
    private readonly float? duration; 
    private readonly MonoBehaviour host;

    public UtilityCoroutineBuilder(MonoBehaviour host, float duration) 
    {
        this.duration = duration;
        this.host = host;
    }

    public UtilityCoroutineBuilder(MonoBehaviour host) 
    {
        this.duration = null;
        this.host = host;
    }

    public UtilityCoroutineBuilder ContinueWithNew(float dur)
    {
        var next = new UtilityCoroutineBuilder(host, dur)
        {
            runBeforeThis = this
        };
        // The new step starts only when this step completes. If this step is cancelled, the chain
        // stops here.
        AddOnComplete(f => next.RunActual());
        return next;
    }

    public UtilityCoroutineBuilder ContinueWithInfinite()
    {
        var next = new UtilityCoroutineBuilder(host)
        {
            runBeforeThis = this
        };
        AddOnComplete(f => next.RunActual());
        return next;
    }

    /// <summary>
    /// Starts only this step. The start time is taken here, so a chained step's duration counts
    /// from the moment its predecessor completed.
    /// </summary>
    private void RunActual()
    {
        if (lerpModifier == null)
            lerpModifier = x => x;
        host.StartCoroutine(CoroutineIEnumerator(Time.time, duration));
    }
    
    public void Run()
    {
        // Hands off to the head of the chain, so the steps run in order whichever link the caller
        // holds.
        if (runBeforeThis != null)
            runBeforeThis.Run();
        else
            RunActual();
    }

    private IEnumerator CoroutineIEnumerator(float start, float? dur)
    {
        // The first evaluation is deferred by one frame, so no callback runs in the same frame Run
        // was called.
        yield return null;
        while (true)
        {
            // Elapsed fraction clamped to [0,1]. For example, a duration of 2 with 0.5 seconds
            // elapsed gives 0.25, and anything past 2 seconds gives 1.
            float lerpAmount = dur != null 
                ? Mathf.Clamp01((Time.time - start) / dur.Value) 
                : 0;
            float modifiedLerp = lerpModifier(lerpAmount);
            ongoing?.ForEach(x => x(modifiedLerp));
            // Ongoing actions run before the checks, so they also see the final value. Cancel is
            // tested first, so it wins when cancel and end conditions both hold in the same frame.
            if (cancelConditions != null && cancelConditions.Any(x => x(modifiedLerp)))
            {
                onCancel?.ForEach(x => x(modifiedLerp));
                yield break;
            }
            else if (lerpAmount >= 1 || (endConditions != null && endConditions.Any(x => x(modifiedLerp))))
            {
                onComplete?.ForEach(x => x(modifiedLerp));
                yield break;
            }
            else
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Pairs a started Coroutine with its host, so it can be stopped through Stop or yielded on
    /// directly through the implicit conversion.
    /// </summary>
    public class LerpCoroutine
    {
        readonly Coroutine coroutine;
        readonly MonoBehaviour host;

        public void Stop() => host.StopCoroutine(coroutine);

        public static implicit operator Coroutine(LerpCoroutine lc) => lc.coroutine;

        public LerpCoroutine(MonoBehaviour host, Coroutine coroutine)
        {
            this.coroutine = coroutine;
            this.host = host;
        }
    }
}
