/*
 * Turns a UI element around its z axis while the pointer is held down. The target angle is the
 * default angle plus how far, in pixels, the pointer has moved since it was pressed, clamped to
 * -90..90. When the pointer is released, the element eases back to its default angle. Init must
 * run first to start the per-frame update.
 */
using MEC;
using UnityEngine;
using UnityEngine.EventSystems;


public class DialRotator : KTBehavior, IPointerDownHandler, IPointerUpHandler
{
    string _tag;
    RectTransform _rt;
    float _lerp = 0.03f, _defaultRotation;
    public Vector3 _startInput;
    public bool _isClicking;

    public void OnPointerUp(PointerEventData pointerEventData)
    {
        _isClicking = false;
    }

    public void OnPointerDown(PointerEventData pointerEventData)
    {
        _isClicking = true;
        _startInput = Input.mousePosition;
    }

    public void Init()
    {
        _rt = GetComponent<RectTransform>();
        _tag = Routines.GetTag(this, "dialrotator");
        Timing.RunCoroutine(TimeUtils.DoUpdate(OnEveryFrame, this), _tag);
        _defaultRotation = _rt.localEulerAngles.z;
    }

    public void OnEveryFrame()
    {
        var targetRotation = _defaultRotation;
        if (_isClicking)
        {
            // The distance is a magnitude, so a drag in any direction turns the dial the same way.
            // For example, a 30-pixel drag from a default of 0 gives a target of 30.
            var diff = (Input.mousePosition - _startInput).magnitude;
            targetRotation = Mathf.Clamp(_defaultRotation + diff, -90, 90);
        }

        // Each frame moves 3% of the way toward the target, so the speed of the turn depends on
        // the frame rate.
        var endEuler = new Vector3(0, 0, Mathf.LerpAngle(_rt.localEulerAngles.z, targetRotation, _lerp)); 

        _rt.localEulerAngles = endEuler;
    }   

}
