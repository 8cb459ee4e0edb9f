/*
 * Surrounds the camera's visible area with four static 2D box colliders that are drawn only if
 * _areVisible is set, so physics bodies cannot leave the screen. Each wall sits just outside one
 * edge of the view, positioned relative to this object's origin.
 */
using DG.Tweening;
using UnityEngine;

public class ScreenWalls : KTBehavior
{
    public ScreenWalls()
    {
    }

    private Transform MakeSide(Vector3 scale, Vector3 pos)
    {
        Transform transform = TransformUtils.MakeSquareSprite(this._areVisible, true).transform;
        transform.SetParent(base.transform);
        transform.transform.localScale = scale;
        transform.transform.localPosition = pos;
        transform.gameObject.AddComponent<BoxCollider2D>();
        // A static body with zero gravity keeps the wall fixed while it still blocks other
        // colliders.
        Rigidbody2D rigidbody2D = transform.gameObject.AddComponent<Rigidbody2D>();
        rigidbody2D.gravityScale = 0f;
        rigidbody2D.bodyType = RigidbodyType2D.Static;
        return transform;
    }

    public void Init(Camera cam)
    {
        Bounds bounds = CameraUtils.OrthographicBounds(cam);
        // Each wall's center sits half a thickness past the view edge, so its inner face lies on
        // that edge. With a 10x6 view and thickness 1.5, the top and bottom walls are 10 wide at y
        // = ±3.75.
        this._top = this.MakeSide(new Vector3(bounds.max.x - bounds.min.x, this.thickness, this.thickness), new Vector3(0f, bounds.extents.y + this.thickness * 0.5f, 0f));
        this._bottom = this.MakeSide(new Vector3(bounds.max.x - bounds.min.x, this.thickness, this.thickness), new Vector3(0f, -bounds.extents.y - this.thickness * 0.5f, 0f));
        // Side walls are two thicknesses taller than the view, so they also close the corners
        // beside the top and bottom walls; for the 10x6 view they are 9 tall at x = ±5.75.
        this._right = this.MakeSide(new Vector3(this.thickness, bounds.max.y - bounds.min.y + this.thickness * 2f, this.thickness), new Vector3(bounds.extents.x + this.thickness * 0.5f, 0f, 0f));
        this._left = this.MakeSide(new Vector3(this.thickness, bounds.max.y - bounds.min.y + this.thickness * 2f, this.thickness), new Vector3(-bounds.extents.x - this.thickness * 0.5f, 0f, 0f));
    }

    private Transform[] GetSides()
    {
        return new Transform[]
        {
            this._top,
            this._bottom,
            this._left,
            this._right
        };
    }

    public void Init(float extraSpace = 0f)
    {
        this.Init(Camera.main);
    }

    public bool _areVisible;
    private Transform _top;
    private Transform _bottom;
    private Transform _left;
    private Transform _right;
    private float thickness = 1.5f;
}
