using UnityEngine;

public class pTestBootstrap : KTBehavior {
	public ParallaxStack _parallaxStack;
	public Bounds b;
	public GameObject _frog;
	// Use this for initialization
	void Start () {
		_parallaxStack = GetComponent<ParallaxStack>();
		_parallaxStack.Init();
		// The bounds are read once here, so a later camera move or resize is not reflected.
		b = CameraUtils.OrthographicBounds(Camera.main);
	}
	
	// Update is called once per frame
	public void Update () {
		_parallaxStack.UpdateStack(VectorUtils.WorldObjPosToScreenPercent(_frog.transform.position, b));
	}
}
