/*
 * Holds a body static at its start until Space is pressed, then launches it at _jumpForce and
 * draws the predicted arc in _line. Releasing Space destroys the path points, makes the body
 * static again and restores the start position and rotation.
 */
using UnityEngine;
using System.Collections.Generic;

public class jumper : MonoBehaviour
{
    public GameObject _target;
    public GameObject _pathPoint;

    public Vector2 _jumpForce;
    private Vector3 _originalPos;
    private Rigidbody2D _body;

    public Transform _gridParent;
    public LineRenderer _line;

    List<Transform> _jumperPath;
    int _step;

    void Start()
    {
        _jumperPath = new List<Transform>();
        _originalPos = transform.position;
        _body = GetComponent<Rigidbody2D>();
        _body.bodyType = RigidbodyType2D.Static;
    }

    void ClearJumperPath()
    {
        for (int i = _jumperPath.Count-1; i >= 0; i--)
        {
            Destroy(_jumperPath[i].gameObject);
        }
        _jumperPath = new List<Transform>();
    }

    void MakePoint(Vector3 pos, Color c, string name)
    {
        Transform t = Instantiate(_pathPoint).transform;
        _jumperPath.Add(t);
        t.position = pos;
        t.GetComponent<SpriteRenderer>().color = c;
        t.name = name;
        t.SetParent(_gridParent);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            _body.bodyType = RigidbodyType2D.Dynamic;
            _body.velocity = _jumpForce;

            // Flight time back to launch height is 2·vy/|g|, and with negative gravity heightGoal
            // / gravity gives it. Example: vy 5 and gravity −9.81 give −10 / −9.81 ≈ 1.02 s, and a
            // vx of 3 ends the arc about 3.06 units to the right.
            float heightGoal = _jumpForce.y * -2;
            float gravity = Physics.gravity.y * _body.gravityScale;
            float time = heightGoal / gravity;
            float x = time * _jumpForce.x;

            Vector3 end = transform.position;
            end.x += x;

            float v = 0.5f * gravity;
            int steps = 100;
            Vector3[] points = new Vector3[steps];
            _line.positionCount = steps;
            // Samples 100 points for t in [0, 1). x is lerped toward end, and y is y0 + vy·s +
            // ½g·s² at s = time·t, measured from the original height. The last sample falls just
            // short of landing.
            for (int i = 0; i < steps; i++)
            {
                float t = (float) i / (float) steps;
                float xx = time * t;
                float yy = (v * Mathf.Pow(xx, 2) + (_jumpForce.y * xx) + _originalPos.y);
                points[i] = new Vector3(Mathf.Lerp(transform.position.x, end.x, t), yy, transform.position.z);
            }
            _line.SetPositions(points);
        }
        else if (!Input.GetKey(KeyCode.Space))
        {
            // The reset runs only on the frame Space is released.
            if (Input.GetKeyUp(KeyCode.Space))
            {
                ClearJumperPath();
                _body.bodyType = RigidbodyType2D.Static;
                transform.position = _originalPos;
                transform.eulerAngles = Vector3.zero;
            }
        }
    }
}
