// Stand-in for Unity's Transform and RectTransform: local values, and world values computed
// through the parent chain with System.Numerics, as the engine computes them.
using System.Collections;
using System.Collections.Generic;
using N = System.Numerics;

namespace UnityEngine
{
    /// <summary>
    /// Transform keeps local position, rotation and scale and a child list. World position and
    /// rotation are recomputed on each read through the parent chain. SetParent with
    /// worldPositionStays recomputes the local values so the world ones stay put.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        N.Matrix4x4 World => N.Matrix4x4.CreateScale(localScale) * N.Matrix4x4.CreateFromQuaternion(localRotation)
            * N.Matrix4x4.CreateTranslation(localPosition) * (parentTransform?.World ?? N.Matrix4x4.Identity);

        N.Quaternion WorldRotation => parentTransform == null ? localRotation : parentTransform.WorldRotation * localRotation;

        public Vector3 position
        {
            get => World.Translation;
            set
            {
                N.Matrix4x4.Invert(parentTransform?.World ?? N.Matrix4x4.Identity, out var inverse);
                localPosition = N.Vector3.Transform(value, inverse);
            }
        }

        public Vector3 eulerAngles
        {
            get => ((Quaternion)WorldRotation).eulerAngles;
            set => localRotation = N.Quaternion.Inverse(parentTransform?.WorldRotation ?? N.Quaternion.Identity) * Quaternion.Euler(value);
        }

        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Transform parent { get => parentTransform; set => SetParent(value, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            var pos = position;
            var rotation = WorldRotation;
            var scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                localRotation = N.Quaternion.Inverse(p?.WorldRotation ?? N.Quaternion.Identity) * rotation;
                var ps = p?.lossyScale ?? Vector3.one;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            Host.ActiveChanged(gameObject, was);
        }

        public void Translate(Vector3 translation) => position += (Vector3)N.Vector3.Transform(translation, WorldRotation);
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

        public Transform GetChild(int index) => children[index];
        public int childCount => children.Count;
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal void Take(Transform old)
        {
            localPosition = old.localPosition;
            localRotation = old.localRotation;
            localScale = old.localScale;
            parentTransform = old.parentTransform;
            if (parentTransform != null)
                parentTransform.children[parentTransform.children.IndexOf(old)] = this;
            children.AddRange(old.children);
            children.ForEach(c => c.parentTransform = this);
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 sizeDelta;

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
            => sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
    }
}
