// Stand-in for the Unity engine: Transform and RectTransform (hierarchy and plain positions;
// world position is the parents' positions added up, scaled; rotation is kept as angles).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Vector3 localEuler;
        internal Vector3 scale = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public Transform root { get { var t = this; while (t.parentTransform != null) t = t.parentTransform; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => parentTransform != null ? parentTransform.children.IndexOf(this) : Siblings().IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null) return;
            var list = parentTransform.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        private List<Transform> Siblings() => Life.Objects.Where(g => g.transform.parentTransform == null && g.sceneData == root.gameObject.sceneData).Select(g => g.transform).ToList();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this || (p != null && p.IsChildOf(this))) { Debug.LogError("SetParent: " + name + " can't be its own ancestor"); return; }
            var world = position;
            var oldScene = root.gameObject.sceneData;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            if (p != null) p.children.Add(this);
            else gameObject.sceneData = oldScene;
            if (worldPositionStays) position = world;
            Life.SyncTree(gameObject);
        }
        public void DetachChildren() { foreach (var c in children.ToArray()) c.SetParent(null); }
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentTransform) if (t == p) return true; return false; }

        /// <summary>A direct child by name; "a/b" walks down the path.</summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string n) => Find(n);
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Vector3 position
        {
            get => parentTransform == null ? localPos : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPos);
            set
            {
                if (parentTransform == null) { localPos = value; return; }
                var s = parentTransform.lossyScale;
                var d = value - parentTransform.position;
                localPos = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }
        public Vector3 localScale { get => scale; set => scale = value; }
        public Vector3 lossyScale => parentTransform == null ? scale : Vector3.Scale(parentTransform.lossyScale, scale);
        public Vector3 localEulerAngles { get => localEuler; set => localEuler = value; }
        public Vector3 eulerAngles { get => parentTransform == null ? localEuler : parentTransform.eulerAngles + localEuler; set => localEuler = parentTransform == null ? value : value - parentTransform.eulerAngles; }
        public Quaternion localRotation { get => Quaternion.Euler(localEuler); set => localEuler = value.eulerAngles; }
        public Quaternion rotation { get => Quaternion.Euler(eulerAngles); set => eulerAngles = value.eulerAngles; }
        public Vector3 right => Vector3.right;
        public Vector3 up => Vector3.up;
        public Vector3 forward => Vector3.forward;

        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
        public void Translate(Vector3 translation) => position += translation;
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
        public void Rotate(Vector3 eulers) => localEuler += eulers;
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void LookAt(Transform target) { }
        public void LookAt(Vector3 worldPosition) { }
        public Vector3 TransformPoint(Vector3 p) => position + Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale; var d = p - position;
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }
        public Vector3 TransformDirection(Vector3 d) => d;
        public Vector3 InverseTransformDirection(Vector3 d) => d;
    }

    /// <summary>Every GameObject's transform is a RectTransform; anchoredPosition is localPosition's x and y.</summary>
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        public Vector2 anchoredPosition { get => new Vector2(localPos.x, localPos.y); set => localPos = new Vector3(value.x, value.y, localPos.z); }
        public Vector3 anchoredPosition3D { get => localPos; set => localPos = value; }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 offsetMin { get => anchoredPosition - Vector2.Scale(sizeDelta, pivot); set { var d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); } }
        public Vector2 offsetMax { get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); } }
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);

        public void SetSizeWithCurrentAnchors(Axis axis, float size) =>
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size) =>
            SetSizeWithCurrentAnchors(edge == Edge.Left || edge == Edge.Right ? Axis.Horizontal : Axis.Vertical, size);
        public void ForceUpdateRectTransforms() { }
        public void GetWorldCorners(Vector3[] corners) => GetLocalCorners(corners, position);
        public void GetLocalCorners(Vector3[] corners) => GetLocalCorners(corners, Vector3.zero);
        private void GetLocalCorners(Vector3[] corners, Vector3 at)
        {
            var r = rect;
            corners[0] = at + new Vector3(r.xMin, r.yMin); corners[1] = at + new Vector3(r.xMin, r.yMax);
            corners[2] = at + new Vector3(r.xMax, r.yMax); corners[3] = at + new Vector3(r.xMax, r.yMin);
        }
    }
}
