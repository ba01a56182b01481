/*
 * Builds one house: Init stretches it to a width, the guide and citizen methods prepare it before
 * a roof arrives, and AttachRoof plays the drop, impact and growth sequence for the chosen
 * quality. AttachRoof uses the citizens object, so TutorialEffectSetup or CitizensArrive must run
 * first; BitCityManager calls one of them before each sweep. A failed quality lands the roof on
 * the basement and flattens the basement, while any other lets citizens in and raises the building
 * to its quality height.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TapticPlugin;
using UnityEngine;
public class BuildableHouse : MonoBehaviour
{
    [SerializeField] Refs refs;
    [SerializeField] float mMaxHeight;
    [System.Serializable]
    struct Refs {
        public Transform roofTarget;
        public Transform scalable;
        public Transform basement;
        public CitizenVisuals citizensEffect;
        public CityVisuals cityEffect;
        public Transform citizenTarget;
        public Windows windows;
        public AnimationCurve growAnim;
        public List<SpriteRenderer> colorableParts;
        public List<SpriteRenderer> guides;
        public Transform door;
    }

    [SerializeField] float maxGuideBrightness = 0.5f;
    
    float mWidth;
    CitizenVisuals citizens;
    /// <summary>
    /// Stretches only the x scale, and divides the door's x scale by the same width so the door
    /// keeps its prefab width. Returns this so CreateHouse can chain calls.
    /// </summary>
    public BuildableHouse Init(float width) {
        mWidth = width;
        transform.localScale = transform.localScale.X(x => x * width);
        refs.colorableParts.ForEach(x => x.color = CityManager.Instance.CurrentCity.buildingColor);
        refs.door.localScale = refs.door.localScale.X(x => x / width);
        return this;
    }

    /// <summary>
    /// Ratio of a given width to the house's current x scale; 1.8 against a house scaled to 2 gives
    /// 0.9, and 1 means an exact match.
    /// </summary>
    public float GetScore(float width) {
        return width / transform.localScale.x;
    }

    public void AttachRoof(Transform roof, BitCityManager.HouseQuality quality) {
        // The window grid follows width and quality height; e.g. width 1.5 gives 3 columns, since
        // 1.5 / 0.42 = 3.57 truncates to 3.
        refs.windows.Init((int) (mWidth / 0.42f), (int) (quality.height * mMaxHeight  * 2.4f), quality.color);
        roof.SetParent(transform, true);
        // Divides by the house's x stretch, so the roof's x scale relative to the house's parent
        // is 0.25 for every width.
        roof.localScale = roof.localScale.X(x => 0.25f / transform.localScale.x);
        if (quality.fail) {
            // A failed roof lands on the basement instead of on the top.
            refs.roofTarget.SetParent(transform, false);
            refs.roofTarget.localPosition = refs.basement.localPosition;
        }
        var startPos = roof.position;
        var startScale = refs.scalable.localScale;
        var glow = roof.GetChild(0)?.GetComponent<SpriteRenderer>();
        // The glow fades as 1 - f², then the roof falls over 0.4 seconds with f³ easing, so at
        // half the time it has covered only 0.125 of the distance.
        var coroutine = new UtilityCoroutineBuilder(this, 0.5f).AddOngoing(glow != null ? (System.Action<float>)(f => glow.color = quality.color.A(1f - f*f)) : null).ContinueWithNew(0.4f).AddOngoing(
            f => roof.transform.position = Vector3.Lerp(startPos, refs.roofTarget.position, f * f * f))
            .AddOnComplete(f => {
                TapticManager.Impact(ImpactFeedback.Heavy);
                BitCityManager.instance.ShakeCamera();
            });
        refs.guides.ForEach(x => x.gameObject.SetActive(false));
        if (quality.fail)
            citizens.Enter(false, quality, 0.9f);
        else
            coroutine.AddOnComplete(f => citizens.Enter(true, quality, 0f));
        if (quality.fail) {
            var baseScale = refs.basement.localScale;
            // The basement flattens only over the last tenth of its step: at f = 0.95 it is half
            // flattened, and at f = 1 fully flat.
            coroutine.AddOngoing(f => refs.basement.localScale = Vector3.Lerp(baseScale, new Vector3(1f, 0f, 1f), Mathf.Max(0f, f - 0.9f) * 10f));
        }
        else
            coroutine.ContinueWithNew(0.15f).AddOnComplete(f => Instantiate(refs.cityEffect, transform).Init(quality.height)).ContinueWithNew(0.7f).ContinueWithNew(0.5f).AddOngoing(f => {
            refs.scalable.transform.localScale = startScale.Y(Mathf.Lerp(startScale.y, mMaxHeight * quality.height, refs.growAnim.Evaluate(f)));
            // Pinning the roof to roofTarget on every frame makes it ride up with the growing
            // body.
            roof.transform.position = refs.roofTarget.position;
        }).AddOnComplete(f => {
            roof.GetComponentInChildren<RoofDetails>()?.Init(transform.localScale.x);
        });
        coroutine.Run();
    }

    /// <summary>
    /// A positive value fades the guides in from transparent to val × maxGuideBrightness over 0.2
    /// seconds, e.g. 0.6 × 0.5 = 0.3; zero or a negative value hides them.
    /// </summary>
    public void SetGuides(float val) {
        if (val > 0f) {
            refs.guides.ForEach(x => {
                x.gameObject.SetActive(true);
                x.color = x.color.A(0f);
            });
            new UtilityCoroutineBuilder(this, 0.2f).AddOngoing(_ => refs.guides.ForEach(x => x.color = x.color.A(Mathf.Lerp(0f, val * maxGuideBrightness, _)))).Run();
        }
        else
            refs.guides.ForEach(x => x.gameObject.SetActive(false));
    }

    public void TutorialEffectSetup() {
        // Cancels the house's x stretch on the effect in the same way as CitizensArrive, but
        // passes zero for both counts.
        citizens = Instantiate(refs.citizensEffect, transform).ApplyAction(x => x.transform.localScale = x.transform.localScale.X(1f/transform.localScale.x)).Init(0, 0, refs.citizenTarget);
    }
    
    public void CitizensArrive() {
        // The counts grow with width; e.g. width 2 gives (1.5 + 1.5) × 3 = 9 and 3 for the second
        // value, while width 1 gives 6 and 2.
        citizens = Instantiate(refs.citizensEffect, transform).ApplyAction(x => x.transform.localScale = x.transform.localScale.X(1f/transform.localScale.x)).Init((int) ((1.5f + 0.75f * mWidth) * 3f), 2 + (mWidth > 1.5f ? 1:0), refs.citizenTarget);
    }
}
