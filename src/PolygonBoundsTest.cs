/*
 * Every frame, logs whether the object named G falls inside this object's polygon collider points,
 * which are captured once at start.
 */
using UnityEngine;

public class PolygonBoundsTest : KTBehavior {

    public Vector2[] _points;

    void Start(){
        _points = GetComponent<PolygonCollider2D>().points;
    }
    void Update(){
        print(VectorUtils.ContainsPoint(_points, GameObject.Find("G").transform.position));
    }
}
