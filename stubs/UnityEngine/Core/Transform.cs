// Stand-in for Unity's UnityEngine.Transform: hierarchy and local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPositionField;
        Quaternion localRotationField = Quaternion.identity;
        Vector3 localScaleField = Vector3.one;

        protected internal Transform() { }

        internal virtual void CopyFrom(Transform other)
        {
            parentField = other.parentField;
            if (parentField != null) parentField.children[parentField.children.IndexOf(other)] = this;
            children.AddRange(other.children);
            foreach (var c in children) c.parentField = this;
            CopyLocal(other);
        }

        // Copies the local position, rotation and scale (and a RectTransform's layout values).
        internal virtual void CopyLocal(Transform other)
        {
            localPositionField = other.localPositionField;
            localRotationField = other.localRotationField;
            localScaleField = other.localScaleField;
        }

        public virtual Vector3 localPosition { get => localPositionField; set => localPositionField = value; }
        public Quaternion localRotation { get => localRotationField; set => localRotationField = value.Normalized(); }
        public Vector3 localScale { get => localScaleField; set => localScaleField = value; }
        public Vector3 localEulerAngles { get => localRotationField.eulerAngles; set => localRotationField = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentField == null ? localPosition : parentField.TransformPoint(localPosition);
            set => localPosition = parentField == null ? value : parentField.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentField == null ? localRotationField : parentField.rotation * localRotationField;
            set => localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentField == null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField);

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p)
        {
            var w = localPosition + localRotationField * Vector3.Scale(localScaleField, p);
            return parentField == null ? w : parentField.TransformPoint(w);
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var l = parentField == null ? p : parentField.InverseTransformPoint(p);
            return Vector3.Scale(Inv(localScaleField), Quaternion.Inverse(localRotationField) * (l - localPosition));
        }
        static Vector3 Inv(Vector3 s) => new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z);

        public void Translate(Vector3 translation) => position += TransformDirection(translation);
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRotationField * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);

        // Hierarchy
        public Transform parent { get => parentField; set => SetParent(value, true); }
        internal Transform root { get { var t = this; while (t.parentField != null) t = t.parentField; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentField) return;
            for (var a = p; a != null; a = a.parentField) if (a == this) return; // would make a cycle
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            parentField?.children.Remove(this);
            parentField = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                localScale = p == null ? ws : Vector3.Scale(ws, Inv(p.lossyScale));
            }
            if (gameObject != null) Engine.RefreshActive(gameObject);
        }

        // Find a direct child by name, or follow an "a/b" path of child names.
        public Transform Find(string n)
        {
            if (n == null) return null;
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part == "") continue;
                if (part == "..") { t = t.parentField; if (t == null) return null; continue; }
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public int GetSiblingIndex() => parentField == null ? Engine.RootIndex(this) : parentField.children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            // A root object's sibling index is left unchanged here, while Unity reorders root
            // objects within their scene.
            if (parentField == null) return;
            var list = parentField.children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        /// <summary>
        /// Enumerates a copy of the child list, so reparenting children mid-loop still visits every
        /// child present at the start; Unity's enumerator reads children by index as it goes, so
        /// such changes can make it skip children.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

    }
}
