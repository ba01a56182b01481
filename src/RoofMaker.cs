/*
 * Runs the roof-building minigame. Two mirrored arms swing from 0 to 180 degrees and back, again
 * and again, while a translucent wedge mesh previews the roof that the current angle would make. A
 * tap cancels the swing; the angle at that moment is turned into a width, scored, and built as a
 * roof sprite attached to the target house. The score is sent to the manager after a delay. Awake
 * must run before Sweep, because it creates the mesh that UpdateFakeWedge rewrites each frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RoofMaker : MonoBehaviour {
    [SerializeField] private Refs refs;
    [SerializeField] private Material fakeWedgeMaterial;
    Mesh fakeWedge;

    public float mArmLength = 1.0f;

    public float mRoofHeight = 0.3f;
    /// <summary>
    /// The swing time per half-cycle comes from whichever city is active when it is read.
    /// </summary>
    private static float sweepDuration => CityManager.Instance.CurrentCity.sweepDuration;

    public Action<float> ResetArmsOngoing()
    {
        var startAngle = refs.ArmL.transform.eulerAngles.z;
        // Returns a callback that eases both arms from the left arm's current z angle back to 0.
        return f => SetArmsRotation(Mathf.Lerp(startAngle, 0, lerpLimit(f)));
    }


    void Awake() {
        fakeWedge = new Mesh();
        fakeWedge.MarkDynamic();
        refs.fakeWedgeMesh.mesh = fakeWedge;
        refs.fakeWedgeRenderer.material = fakeWedgeMaterial;
        // The preview object cancels its parent's x scale on all three axes.
        refs.fakeWedgeMesh.transform.localScale = Vector3.one / refs.fakeWedgeMesh.transform.parent.localScale.x;
    }

    public void Sweep(BuildableHouse target, bool scorable = true, bool tutorial = false){

        UpdateFakeWedge(lerpLimit(0));

        refs.fakeWedgeRenderer.enabled = true;
        // The first stage swings 0 to 180 and the second swings back, with the preview using 1 - f
        // so it follows the arms. A tap in either stage scores the current swing value. If no tap
        // comes, completion calls Sweep again, so the loop runs until a tap.
        new UtilityCoroutineBuilder(this, sweepDuration)
            .AddLerpModifier(lerpLimit)
            .AddOngoing(f => SetArmsRotation(Mathf.Lerp(0, 180, f)), UpdateFakeWedge)
            .AddOnCancel(f => ScoreBuild(f, target, scorable))
            .AddCancelConditions(TapBegun)
            .ContinueWithNew(sweepDuration)
            .AddLerpModifier(lerpLimit)
            .AddOngoing(f => SetArmsRotation(Mathf.Lerp(180, 0, f)), f => UpdateFakeWedge(1f - f))
            .AddOnCancel(f => ScoreBuild(1f - f, target, scorable))
            .AddCancelConditions(TapBegun)
            .AddOnComplete(f => Sweep(target, scorable, tutorial))
            .Run();
    }

    void UpdateFakeWedge(float f) {
        // f times 180 gives the arm angle in degrees, and flip picks the sign for the upper half
        // (below 90).
        CreateWedge(f * 180, f < 0.5f, fakeWedge);

        fakeWedgeMaterial.color = new Color(.5f, .5f, .5f, .35f);
        // The preview's height follows the arm tips: cos(0°) × armLength is +armLength at f=0, and
        // it is -armLength at f=1. It is shifted 3 units along -z.
        refs.fakeWedgeMesh.transform.position = transform.position + Vector3.up * Mathf.Cos(f * 180 * Mathf.Deg2Rad) * mArmLength - Vector3.forward * 3;
    }

    private static bool TapBegun(float f)
    {
        return GameManager.instance.tapGesture.State == DigitalRubyShared.GestureRecognizerState.Began;
    }

    private static float lerpLimit(float f)
    {
        // Maps 0..1 to 0.025..0.975, so the arms stop 4.5 degrees short of 0 and 180; 0.5 stays
        // 0.5.
        return 0.95f * f + 0.025f;
    }

    void ScoreBuild(float angle, BuildableHouse target, bool scorable)
    {
        // The preview is hidden at once, and the roof is built at once; only the score report
        // waits one stage.
        refs.fakeWedgeRenderer.enabled = false;
        var score = Build(angle, target);
        new UtilityCoroutineBuilder(this, 1)
            .AddOnComplete(f => refs.manager.Score(score, scorable))
            .Run();
    }

    BitCityManager.HouseQuality GetScore(float f, BuildableHouse target)
    {
        // The tip spread is 2 × sin(angle) × armLength. With armLength 1, f=0.5 gives 2 and f=0.25
        // gives about 1.41.
        return refs.manager.GetRoofQuality(target.GetScore(Mathf.Sin(f * 180 * Mathf.Deg2Rad) * 2 * mArmLength));
    }

    BitCityManager.HouseQuality Build(float f, BuildableHouse target) {
        var score = GetScore(f, target);
        target.AttachRoof(CreateWedgeObject(f * 180, score).transform, score);
        return score;
    }

    private GameObject CreateWedgeObject(float f, BitCityManager.HouseQuality color)
    {
        // Here f is already in degrees. The roof is placed at the arm-tip height used by the
        // preview, then scaled by 0.5, and its sprite width and first child's x scale are
        // multiplied by 8 × ArmX.
        return Instantiate(color.roofPrefab, transform.position + Vector3.up * Mathf.Cos(f * Mathf.Deg2Rad) * mArmLength - Vector3.forward * 3, Quaternion.identity).transform
            .ApplyAction(t =>
            {
                t.localScale = new Vector3(0.5f, 0.5f);
                var logo = t.GetChild(0);
                if (logo == null) { return; }
                logo.ApplyAction(c=>c.transform.localScale = c.transform.localScale.X(x => x * 8 * ArmX(f))*2);
            })
            .GetComponent<SpriteRenderer>()
            .ApplyAction(s => s.size = (Vector2)((Vector3)s.size).X(x => x * 8 * ArmX(f)))
            .gameObject;
    }

    void CreateWedge(float f, bool flip, Mesh mesh) {
        // Builds a quad whose bottom corners sit at ±ArmX and whose top corners are inset by the
        // slope ArmX × roofHeight / ArmY. Min and Max stop the top corners crossing the centre.
        // With angle 45°, length 1 and height 0.3, the bottom is ±0.707 and the top is ±0.407.
        mesh.SetVertices(new List<Vector3> { new Vector3(-ArmX(f), 0), new Vector3(Mathf.Min(-(ArmX(f) * mRoofHeight / ArmY(f) * (flip ? -1 : 1) + ArmX(f)), 0), mRoofHeight), new Vector3(ArmX(f), 0), new Vector3(Mathf.Max((ArmX(f) * mRoofHeight / ArmY(f) * (flip ? -1 : 1) + ArmX(f)), 0), mRoofHeight) });
        // The two triangles 0-1-2 and 2-1-3 share the 1-2 diagonal to form the quad.
        mesh.SetIndices(new int[] { 0, 1, 2, 2, 1, 3 }, MeshTopology.Triangles, 0);
    }

    float ArmX(float f) {
        return Mathf.Sin(f * Mathf.Deg2Rad) * mArmLength;
    }

    float ArmY(float f) {
        return Mathf.Cos(f * Mathf.Deg2Rad) * mArmLength;
    }

    void SetArmsRotation(float angle) {
        var vector = new Vector3(0, 0, angle);
        refs.ArmL.transform.eulerAngles = vector;
        // The right arm gets the negated angle, so the two arms open as mirror images.
        refs.ArmR.transform.eulerAngles = -vector;
    }

    [Serializable]
    private struct Refs
    {
        public Transform ArmL;
        public Transform ArmR;
        public BitCityManager manager;
        public MeshFilter fakeWedgeMesh;
        public MeshRenderer fakeWedgeRenderer;
    }

}
