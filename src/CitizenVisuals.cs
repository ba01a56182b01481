/*
 * Spawns a grid of citizen figures, raises the group into place, and later plays an entry in which
 * citizens run to a target or flee from it. Init must run before Enter, because Enter reads the
 * citizen list and walk target that Init stores. Enter sorts the citizens, gives each a start
 * offset, and moves them all from one shared timed callback. Each citizen is destroyed once its
 * curve reaches 1, and the whole object is destroyed after a final stage. Particle effects are
 * optional: they spawn at the walk target, shrink out and destroy themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CitizenVisuals : MonoBehaviour
{
    public GameObject characterPrefab;
    public Transform charactersParent;
    public float spacing;
    public float entryDuration = 1f;
    public AnimationCurve runAnimation;
    List<Transform> citizens;
    private Transform walkTarget;
    [SerializeField]
    private GameObject plusOne;
    /// <summary>
    /// Rows sit 30% farther apart vertically than columns do horizontally.
    /// </summary>
    private float ySpacing => 1.3f * spacing;

    public CitizenVisuals Init(int xRows, int yRows, Transform target)
    {
        walkTarget = target;
        // Each offset centres the grid on the parent. With xRows 3 and spacing 1, grid x values 0,
        // 1 and 2 give offsets -1, 0 and 1. The y term also subtracts one extra row.
        citizens = Utils.Grid(xRows, yRows)
            .Select(pos => Instantiate(characterPrefab, charactersParent).transform.ApplyAction(t => t.position += new Vector3(pos.x * spacing - xRows / 2f * spacing + .5f * spacing, (pos.y - 1f) * ySpacing - yRows / 2f * ySpacing + .5f * ySpacing))).ToList();

        var assemblyPosition = transform.localPosition;
        // The object is lowered by 3 units, and that lowered spot is the start; the run curve then
        // carries it back up to the original position.
        var startPosition = transform.localPosition -= Vector3.up * 3;
        new UtilityCoroutineBuilder(this, 1f)
            .AddOngoing(r => transform.localPosition = Vector3.Lerp(startPosition, assemblyPosition, runAnimation.Evaluate(r)))
            .Run();

        return this;
    }

    public void Enter(bool success, BitCityManager.HouseQuality quality, float particleDelay = 0f)
    {
        var perceivedSize = success ? quality.height : 1f;
        // With 12 citizens and a height of 0.5, 6 citizens enter and each gets a further 0.5 / 6 ≈
        // 0.083 of offset. If the product truncates to 0 the delay is infinite, but no citizens
        // are taken, so nothing moves.
        var delay = .5f / (int)(citizens.Count * perceivedSize);
        int index = 0;

        // On success, citizens farther from the local origin sort first, and a jitter of up to
        // 0.02 breaks ties. On failure the distance term is zeroed, so the order is effectively
        // random. The index++ runs in sorted order, so each tuple holds the transform, its start
        // position and its sorted-rank offset.
        var orderedCitizens = citizens.OrderByDescending(x => Vector3.SqrMagnitude(x.localPosition) * (success ? 1f : 0f) + UnityEngine.Random.Range(0f, .02f)).Take((int)(citizens.Count * perceivedSize)).Select(x => (x, x.localPosition, index++ * delay)).ToList(); // quadratic y+x sorting order 

        var targetPoint = Utils.Z(walkTarget.position - transform.position, 2);

        void OrderedCitizenMove(float r) => orderedCitizens.ForEach(c =>
        {
            // A destroyed Unity object compares equal to null, so citizens already removed in an
            // earlier frame are skipped.
            if (c.Item1 == null) { return; }

            // A larger offset makes the curve input rise sooner. With offset 0 the input goes from
            // -1 at r=0 to 1 at r=1. With offset 0.25 it reaches 1 at r=0.75, so later-ranked
            // citizens finish first.
            var evaluationPoint = runAnimation.Evaluate(2 * (r - .5f + c.Item3));

            // On failure the destination mirrors the target through the start point at twice the
            // distance, so the citizen runs away.
            c.Item1.localPosition = Vector3.Lerp(c.Item2, success ? targetPoint : c.Item2 + (c.Item2 - targetPoint) * 2, evaluationPoint);

            if (evaluationPoint < 1) { return; }

            Destroy(c.Item1.gameObject);

            // A plus-one popup appears for every quality except a failed one. It is offset from
            // the citizen by up rotated through a random -80 to 80, keeps its world position under
            // this object, and lasts 3 seconds.
            if (!quality.fail)
            {
                GameObject plusOneObject = Instantiate(plusOne, c.Item1.position + (Vector3)Utils.Rotate(Vector2.up, UnityEngine.Random.Range(-80f, 80f)), Quaternion.identity);
                plusOneObject.transform.SetParent(transform, true);
                Destroy(plusOneObject, 3f);
            }

        });

        void Cleanup(float f) => Destroy(gameObject);
        void SingleParticleSystem(float f) => SpawnParticles(quality, ParticleDuration(quality) - particleDelay);

        // The stages last 0.7, then entryDuration (cut to 65% on failure) while citizens move,
        // then 8. The object destroys itself when the last stage completes.
        new UtilityCoroutineBuilder(this, .7f)
            .ContinueWithNew(entryDuration * (success ? 1f : .65f))
            .AddOngoing(OrderedCitizenMove)
            .ContinueWithNew(8)
            .AddOnComplete(Cleanup)
            .Run();

        if (quality.entryParticles == null)
        {
            return;
        }

        // A delayed spawn shortens the particle lifetime by the same delay, so both cases end at
        // the same moment.
        if (particleDelay > 0)
        {
            new UtilityCoroutineBuilder(this, particleDelay)
                .AddOnComplete(SingleParticleSystem)
                .Run();
        }
        else
        {
            SpawnParticles(quality, ParticleDuration(quality));
        }
    }

    /// <summary>
    /// With entryDuration 1, gold gives 2.8, a fail gives 4 and anything else gives 2. Gold is
    /// checked before fail.
    /// </summary>
    float ParticleDuration(BitCityManager.HouseQuality quality) => entryDuration * 2f + (quality.gold ? .8f : quality.fail ? 2 : 0);

    private void SpawnParticles(BitCityManager.HouseQuality quality, float lifetime)
    {
        // A fail yields the single slot 0. Otherwise 0..2 shifted by -1 gives slots -1, 0 and 1,
        // which are three systems 0.82 units apart around the target.
        Utils.IEnumForEach(Enumerable.Range(0, quality.fail ? 1 : 3).Select(x => x - (quality.fail ? 0 : 1)), x =>
        {
            var particles = Instantiate(quality.entryParticles, walkTarget.position + (float)x * Vector3.left * .82f, Quaternion.identity);
            particles.transform.SetParent(walkTarget, true);
            if (quality.fail)
            {
                particles.transform.localScale *= 3f;
            }
            // MainModule is a handle to the particle system, so changing the local copy speeds up
            // the real simulation by 1.4×.
            Utils.IEnumForEach(particles.GetComponentsInChildren<ParticleSystem>(), p => { var main = p.main; main.simulationSpeed *= 1.4f; });

            var originalScale = particles.transform.localScale;

            void UntilParticleDoesntCoverCitizensAnymore(float f) => Destroy(particles);
            void FadeParticleSystem(float f) => particles.transform.localScale = Vector3.Lerp(originalScale, Vector3.zero, f);

            // Each system stays at full scale until 0.2 before its lifetime ends, shrinks to zero
            // over that last 0.2, and is then destroyed.
            new UtilityCoroutineBuilder(this, lifetime - .2f)
                .ContinueWithNew(.2f)
                .AddOngoing(FadeParticleSystem)
                .AddOnComplete(UntilParticleDoesntCoverCitizensAnymore)
                .Run();
        });
    }
}
