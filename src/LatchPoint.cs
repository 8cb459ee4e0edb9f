/*
 * Holds a latch point's serialized fields: a read-only flag, the latched value starting at -1, a
 * tutorial flag, two sprite renderers, and their normal, error and tutorial colors.
 */
using DG.Tweening;
using UnityEngine;

public class LatchPoint : KTBehavior
{
    public bool _isReadOnly;
    public int _valueLatched = -1;
    public bool _disabledForTutorial;
    public SpriteRenderer _fill;
    public SpriteRenderer _box;
    public Color _errorColor = new Color(1f, 0f, 0f, 0.5f);
    public Color _tutorialFillColor = new Color(0f, 1f, 0.5f, 0.5f);
    public Color _tutorialBoxColor = new Color(0f, 1f, 0.5f, 1f);
    public Color _fillColor;
    public Color _boxColor;
}
