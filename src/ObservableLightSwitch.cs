/*
 * A light that cycles through colors. Init runs only once: it parses the hex colors, picks the
 * index matching startColor, finds the intensity range and applies that start entry. Turn advances
 * to the next entry and wraps around. Colors and intensities are paired by index.
 */
using UnityEngine;


public class ObservableLightSwitch : KTBehavior
{
	public Light _light;
	public Color[] _colorsAvailable;
	public int _colorNdx;
	public string[] _hexColors;
	public float[] _intensities;
	[HideInInspector] public float _currentIntensity;

	private bool _initted;
	private float _baseIntensity;
	private MinMax _intensityRange;

	public void Init(string[] hexColors, float[] intensities, string startColor)
	{
		if (_initted)
			return;

		_initted = true;
		_intensities = intensities;
		_hexColors = hexColors;
		_light = transform.Find("light").GetComponent<Light>();
		_baseIntensity = _light.intensity;

		_colorsAvailable = new Color[hexColors.Length];
		for (int i = 0; i < hexColors.Length; i++)
		{
			_colorsAvailable[i] = ColorUtils.HexToRGB(hexColors[i]);
			// If several entries match startColor, the last one wins. If none match, _colorNdx
			// keeps its prior value.
			if (startColor == hexColors[i])
				_colorNdx = i;
		}

		_intensityRange = new MinMax(_intensities[0], _intensities[0]);
		for (int i = 0; i < _intensities.Length; i++)
		{
			float inten = intensities[i];
			if (inten < _intensityRange._min)
			{
				_intensityRange._min = inten;
			} else if (inten > _intensityRange._max)
			{
				_intensityRange._max = inten;
			}
		}

		SetColor(_colorsAvailable[_colorNdx], _intensities[_colorNdx]);
	}

	public string GetCurrentHexColor()
	{
		return _hexColors[_colorNdx];
	}

	private void SetColor(Color c, float inten)
	{
		// Opaque black counts as off. Intensity scales the light's initial intensity, so a base of
		// 2 and an entry of 0.5 give 1.
		_light.enabled = c != new Color(0, 0, 0, 1);
		_light.color = c;
		_light.intensity = _baseIntensity * inten;
	}

	public void Turn()
	{
		_colorNdx++;
		if (_colorNdx == _colorsAvailable.Length)
		{
			_colorNdx = 0;
		}

		_currentIntensity = _intensityRange.PercentIn(_intensities[_colorNdx]);
		SetColor(_colorsAvailable[_colorNdx], _intensities[_colorNdx]);
	}
}
