using UnityEngine;

/// <summary>
/// Shifts each child layer away from its starting spot by how far a point is from the screen's
/// centre. The layer vectors grow with the child index, so the last child moves the most: with
/// _maxOffset (1, 0.5) and four layers, the first moves at most (0.25, 0.125) each way.
/// </summary>
public class ParallaxStack : MonoBehaviour
{
    public Vector2 _maxOffset = new Vector2(1f, 0.5f);

    Transform[] _layers;
    Vector3[] _startPositions;
    Vector2[] _layerVectors;

    /// <summary>
    /// The starting spots are read on the first call only, so a second Init doesn't take a
    /// shifted spot as the start; the layer vectors are rebuilt every time.
    /// </summary>
    public void Init()
    {
        if (_layers == null)
        {
            _layers = new Transform[transform.childCount];
            _startPositions = new Vector3[_layers.Length];
            for (int i = 0; i < _layers.Length; i++)
            {
                _layers[i] = transform.GetChild(i);
                _startPositions[i] = _layers[i].localPosition;
            }
        }
        _layerVectors = new Vector2[_layers.Length];
        for (int i = 0; i < _layers.Length; i++)
        {
            _layerVectors[i] = _maxOffset * ((i + 1f) / _layers.Length);
        }
    }

    /// <summary>
    /// Scales every layer vector by mult, x and y apart.
    /// </summary>
    public void ModifyLayerVectors(Vector2 mult)
    {
        for (int i = 0; i < _layerVectors.Length; i++)
        {
            _layerVectors[i] = Vector2.Scale(_layerVectors[i], mult);
        }
    }

    /// <summary>
    /// screenPercent runs from (0, 0) at the bottom left to (1, 1) at the top right; at the centre
    /// every layer is back at its start, and layers move against the point.
    /// </summary>
    public void UpdateStack(Vector2 screenPercent)
    {
        Vector2 fromCentre = (screenPercent - new Vector2(0.5f, 0.5f)) * 2f;
        for (int i = 0; i < _layers.Length; i++)
        {
            Vector2 shift = -Vector2.Scale(_layerVectors[i], fromCentre);
            _layers[i].localPosition = _startPositions[i] + (Vector3)shift;
        }
    }
}
