// Stand-in for Unity's UnityEngine.RectTransform and RectTransformUtility: anchors, pivot, size and the rect they give (no layout engine).

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        Vector2 anchorMinField = new Vector2(0.5f, 0.5f), anchorMaxField = new Vector2(0.5f, 0.5f);
        Vector2 pivotField = new Vector2(0.5f, 0.5f), sizeDeltaField = new Vector2(100f, 100f), anchoredPositionField;

        public RectTransform() { }

        internal override void CopyLocal(Transform other)
        {
            base.CopyLocal(other);
            if (other is RectTransform r)
            {
                anchorMinField = r.anchorMinField; anchorMaxField = r.anchorMaxField; pivotField = r.pivotField;
                sizeDeltaField = r.sizeDeltaField; anchoredPositionField = r.anchoredPositionField;
            }
            else localPosition = other.localPositionField;
        }

        Vector2 ParentSize => parentField is RectTransform p ? p.rect.size : Vector2.zero;
        Rect ParentRect => parentField is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);
        // Where the anchors put the pivot, in the parent's local space, before anchoredPosition.
        Vector2 AnchorReference
        {
            get
            {
                var pr = ParentRect;
                var a = new Vector2(Mathf.Lerp(anchorMinField.x, anchorMaxField.x, pivotField.x), Mathf.Lerp(anchorMinField.y, anchorMaxField.y, pivotField.y));
                return new Vector2(pr.x + pr.width * a.x, pr.y + pr.height * a.y);
            }
        }

        public override Vector3 localPosition
        {
            get { var r = AnchorReference + anchoredPositionField; return new Vector3(r.x, r.y, localPositionField.z); }
            set { anchoredPositionField = (Vector2)value - AnchorReference; localPositionField = new Vector3(0, 0, value.z); }
        }

        public Vector2 anchorMin { get => anchorMinField; set => anchorMinField = value; }
        public Vector2 anchorMax { get => anchorMaxField; set => anchorMaxField = value; }
        public Vector2 pivot { get => pivotField; set => pivotField = value; }
        public Vector2 sizeDelta { get => sizeDeltaField; set { sizeDeltaField = value; Dimensions(); } }
        public Vector2 anchoredPosition { get => anchoredPositionField; set => anchoredPositionField = value; }

        public Rect rect
        {
            get
            {
                var ps = ParentSize;
                var size = new Vector2(ps.x * (anchorMaxField.x - anchorMinField.x), ps.y * (anchorMaxField.y - anchorMinField.y)) + sizeDeltaField;
                return new Rect(-pivotField.x * size.x, -pivotField.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPositionField - Vector2.Scale(sizeDeltaField, pivotField);
            set
            {
                var d = value - offsetMin;
                sizeDeltaField -= d;
                anchoredPositionField += Vector2.Scale(d, Vector2.one - pivotField);
                Dimensions();
            }
        }
        public Vector2 offsetMax
        {
            get => anchoredPositionField + Vector2.Scale(sizeDeltaField, Vector2.one - pivotField);
            set
            {
                var d = value - offsetMax;
                sizeDeltaField += d;
                anchoredPositionField += Vector2.Scale(d, pivotField);
                Dimensions();
            }
        }

        void GetLocalCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin);
        }
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        void Dimensions()
        {
            // Only the sizeDelta and offset setters call this, so changing anchors or resizing a
            // parent sends no OnRectTransformDimensionsChange here, while Unity sends it whenever
            // a rect's size changes.
            if (gameObject != null) Messages.Send(gameObject, "OnRectTransformDimensionsChange");
        }
    }

    public static class RectTransformUtility
    {
        // Without a camera the world point is already in screen space (a Screen Space - Overlay canvas).
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
    }
}
