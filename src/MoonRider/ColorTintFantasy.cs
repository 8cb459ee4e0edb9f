/*
 * Lerps the renderer material's `_Color` from `_start` to `_finish` as the `FantasyEffect`
 * progresses.
 */
using UnityEngine;

namespace MoonRider {
public class ColorTintFantasy : FantasyEffect {
	public Color _start;
	public Color _finish;
	public Material _material;
	public ColorTintFantasy() {

	}

	public override void Init() {
		// `Renderer.material` gives this renderer its own material instance, so the tint leaves
		// the shared material unchanged.
		_material = GetComponent<Renderer>().material;
	}

	public override void UpdateEffect() {
		base.UpdateEffect();
		var percent = GetPercentThroughEffect(true);
		_material.SetColor("_Color", Color.Lerp(_start, _finish, percent));
	}
}
}
