/*
 * Mirrors an ObservableLightSwitch on a UI button. Init caches the button's Image and the child
 * Icon image, and must run first. ShowLightState then plays the switch sounds and sets the icon
 * sprite and button tint from the switch's enabled state, color index and current intensity.
 */
using UnityEngine;
using UnityEngine.UI;

public class LightAdjustButton : MonoBehaviour
{
	// Member Variables:
	public Sprite _lightOn;
	public Sprite _lightOff;
	public Color _lightOffColor;

	private Image _button;
	private Image _icon;

	private MinMax _buzzVolumes = new MinMax(0.025f,0.1f);

	public void Init()
	{	
		_icon = transform.Find("Icon").GetComponent<Image>();
		_button = GetComponent<Image>();
	}

	public void ShowLightState(ObservableLightSwitch ols)
	{
		if (ols._light.enabled)
		{	// On
			SoundLibrary.instance.PlaySound("LightSwitchOn", 0.1f);
			SoundLibrary.instance.PlaySound(new SoundParams("LightSwitchBuzz", 0.0f, _buzzVolumes.GetLerped(ols._currentIntensity), 1));
			_icon.sprite = _lightOn;
			_button.color = ols._colorsAvailable[ols._colorNdx];
		}
		else
		{	// Off
			SoundLibrary.instance.PlaySound("LightSwitchOff", 0.1f);
			_icon.sprite = _lightOff;
			_button.color = _lightOffColor;
		}

		// Resizes the icon to whichever sprite was just assigned, because the on and off sprites
		// can differ in size.
		_icon.SetNativeSize();
	}
}
