/*
 * At `Start`, finds the object named `LitObj` and records its sprite's pixel size and material.
 * Each frame after that, it writes this object's world x and y, plus `_pixelSize` twice, into that
 * material's `_LightPos`.
 */
using UnityEngine;
using MEC;

public class UpdateBuildingShader : KTBehavior {
	public float _pixelSize = 90f;

	Material _mat;
	GameObject _litObj;
	public Vector2 _spritePixels;
	Vector2 _moonObjExtents;

	string _tag;

	// Use this for initialization
	public void Start () {
		_litObj = GameObject.Find("LitObj");
		var s = _litObj.GetComponent<SpriteRenderer>().bounds;
		var xx = _litObj.GetComponent<SpriteRenderer>();
		_spritePixels = new Vector2(xx.sprite.rect.width, xx.sprite.rect.height);
		// `SpriteRenderer.material` returns this renderer's own instance, so `_LightPos` changes
		// only `LitObj`.
		_mat = _litObj.GetComponent<SpriteRenderer>().material;

		_tag = Routines.GetTag(this, "upbs");
		Timing.RunCoroutine(TimeUtils.DoUpdate(OnEveryFrame, this), _tag);
	}
	
	// Update is called once per frame
	public void OnEveryFrame() {
		var lightPos = new Vector4(transform.position.x, transform.position.y, _pixelSize, _pixelSize);
		_mat.SetVector("_LightPos", lightPos);
	}
}
