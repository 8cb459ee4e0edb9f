/*
 * Runs the close inspection of the focused shop product. AdjustUIForState switches the mode on or
 * off and shows its buttons; on entry it also works out where the item should sit and its pan
 * bounds. OnEveryFrame then eases the item toward that pose each frame and lets mouse drags pan it
 * with momentum. CloserLookButtonHit only advances the rotation and zoom indices that OnEveryFrame
 * reads. Dragging the item out of bounds and releasing it tweens it back to the centre, and the
 * easing pauses until the tween ends.
 */
namespace Shop {
	using System.Collections.Generic;
	using DG.Tweening;
	using MEC;
	using UnityEngine;

	public class ShopCloserLookView : SingletonKTBehavior<ShopCloserLookView> {
		private string _rotationTag;
		private Vector3 _prevMouse;
		private Vector3 _panMomentum;
		private Vector3 _panOffset;
		private float[] _scales;
		private Vector3[] _rotations;
		private int _scaleNdx;
		private int _rotationNdx;
		private string _returnTag;
		private bool _canReturn;
		private bool _isReturningBoxToMiddle;
		private bool _startedDragging; // fix bug where you would switch screens while dragging, and the item just stayed there as you dragged still.
		private Bounds _cameraPanBounds;
		private Vector3 _originalScale;
		private bool _showing;
		private Transform _shopPos;
		private Vector3 _inFrontOfCamera;
		private Transform _item;
		private readonly ViewingMode _myMode = ViewingMode.CLOSER_LOOK;

		public void Init() {
			_shopPos = GameObject.Find("World/Room/door_FocusPoint").transform;
			_rotationTag = Routines.GetTag(this, "shvirft");
			_returnTag = Routines.GetTag(this, "shret");
		}

		public void AdjustUIForState(ViewingMode newMode, string newState) {
			// The return tag is shared by the CanReturnIn wait and the return-to-middle tween.
			// Clearing the flag here keeps OnEveryFrame from staying paused if that tween never
			// completes.
			Routines.Kill(_returnTag);
			_isReturningBoxToMiddle = false;

			if (_showing && newMode != _myMode) {
				print("SHOP CLOSER LOOK will now show.");
				_showing = false;
			}
			else if (!_showing && newMode == _myMode) {
				print("SHOP CLOSER LOOK is finished showing.");
				_showing = true;
			}
			else if (ShopModel.instance._inShopTutorial && _showing && newMode == _myMode) {
				// keeps buttons from disappearing if you close a modal
				_showing = true;
				print("SHOP CLOSER LOOK: On for tutorial.");
			}
			else {
				return;
			}

			// Buttons fade in over 0.3 s but vanish at once when hiding.
			float time = _showing ? 0.3f : 0f;
			ShopView.instance._hider_backButtonCloserLook.Show(_showing, time);
			ShopView.instance._hider_lookRotate.Show(_showing, time);
			ShopView.instance._hider_lookZoom.Show(_showing, time);

			if (ShopModel.instance._focusedProduct == null) {
				return;
			}

			_item = ShopModel.instance._focusedProduct.transform;

			FurnitureBoxManager sbm = _item.GetComponent<FurnitureBoxManager>();

			if (sbm != null) {
				sbm.LookingCloselyAt(_showing);
			}

			if (!_showing) {
				return;
			}

			// The first renderer seeds the bounds, so the item needs at least one MeshRenderer
			// among its children. The loop then grows the bounds to cover all of them.
			MeshRenderer[] renderers = _item.GetComponentsInChildren<MeshRenderer>();
			Bounds itemBounds = renderers[0].bounds;

			foreach (MeshRenderer mf in renderers) {
				itemBounds.Encapsulate(mf.bounds);
			}

			float itemWidth_world = itemBounds.extents.y * 2f * 1.5f;
			Camera cam = ShopView.instance._mainCamera;
			Ray tl = ShopView.instance._mainCamera.ScreenPointToRay(new Vector3(0, 0, 0));
			Ray br = ShopView.instance._mainCamera.ScreenPointToRay(new Vector3(cam.pixelWidth, cam.pixelHeight, 0));
			Vector3 tl_point = tl.GetPoint(1);
			Vector3 br_point = br.GetPoint(1);
			// here's how all the boxes are scaled:   http://stackoverflow.com/questions/14785515/scaling-worldspace-gui-to-always-fit-the-screenspace-canvas-components
			float screenHeight_worldUnitsAtOneMeter = Vector3.Distance(new Vector3(0, tl_point.y, tl_point.z), new Vector3(0, br_point.y, br_point.z));
			// View height grows linearly with distance. With the camera at the focus point,
			// placing the item unitScale metres out makes the view height there equal
			// itemWidth_world, 1.5 times the item's height. For example, extents.y 0.2 gives 0.6,
			// and a view 1.0 high at one metre puts the item 0.6 m out.
			float unitScale = itemWidth_world / screenHeight_worldUnitsAtOneMeter;
			_inFrontOfCamera = _shopPos.position + _shopPos.forward * unitScale;
			_cameraPanBounds = CameraUtils.GetPerspectiveBounds(ShopView.instance._mainCamera, unitScale);
			// Zoom factors relative to the original scale; index 1 is 1x, so each entry starts at
			// the item's own size.
			_scales = new[] {0.75f, 1, 1.5f, 2};
			_originalScale = _item.localScale;
			// Offsets added to the camera's Euler angles; the rotate button steps through them and
			// wraps after four.
			_rotations = new Vector3[] {
				new Vector3(0, 180, -2.7f),
				new Vector3(0, 270, 0),
				new Vector3(0, 0, 0),
				new Vector3(0, 90, 0)};
			_scaleNdx = 1;
			_rotationNdx = 0;
			// Release-to-recentre stays off for the first second after entering.
			_canReturn = false;
			Timing.RunCoroutine(CanReturnIn(1), _returnTag);
		}

		private IEnumerator<float> CanReturnIn(float delay) {
			yield return Timing.WaitForSeconds(delay);
			_canReturn = true;
		}

		public void CloserLookButtonHit(string name) {
			if (name == "look_rotate") {
				_rotationNdx++;
				if (_rotationNdx == _rotations.Length) {
					_rotationNdx = 0;
				}
			}
			else if (name == "look_zoom") {
				_scaleNdx++;
				// Zoom runs 1x, 1.5x, 2x, then wraps to 0.75x with the zoom-out sound.
				if (_scaleNdx == _scales.Length) {
					SoundLibrary.instance.PlaySound(new SoundParams(1, 0.125f, "ZoomOut"));
					_scaleNdx = 0;
				}
				else {
					var ratio = new MinMax(0.9f, 1.1f);
					// Indices 1, 2 and 3 pass fractions 1/3, 2/3 and 1 of the 0.9–1.1 range as the
					// zoom-in pitch.
					var pitch = ratio.GetLerped(_scaleNdx /(float) (_scales.Length - 1));
					SoundLibrary.instance.PlaySound(new SoundParams(pitch, 0.125f, "ZoomIn"));
				}
			}
		}

		public void OnEveryFrame() {
			// While the return tween moves the item, skip the easing below so the two don't fight
			// over its position.
			if (_isReturningBoxToMiddle) {
				return;
			}

			Vector3 offset = _shopPos.TransformDirection(_panOffset);
			float scale = _scales[_scaleNdx];
			_item.position = Vector3.Lerp(_item.position, _inFrontOfCamera + offset, 0.1f);
			_item.localScale = Vector3.Lerp(_item.localScale, _originalScale*scale, 0.04f);
			Vector3 desiredRotation = ShopView.instance._mainCamera.transform.eulerAngles + _rotations[_rotationNdx];
			_item.eulerAngles = VectorUtils.AngleLerp(_item.eulerAngles, desiredRotation, 0.1f);
			bool shouldSlide = false;

			if (Input.GetMouseButtonDown(0)) {
				_prevMouse = Input.mousePosition;
				_panMomentum = Vector3.zero;
				_startedDragging = true;
			}

			if (Input.GetMouseButton(0) && _startedDragging) {
				Vector3 diff = Input.mousePosition - _prevMouse;
				float dpiRatio = Screen.dpi == 0 ? 1 : 50/Screen.dpi; // iPad Dpi is 132, so at 132, ratio is 50/132 = 0.379.
				Vector3 panAmount = diff*Time.deltaTime * 0.05f * dpiRatio;
				_prevMouse = Input.mousePosition;
				// A squared move under 4 means under two pixels this frame. That counts as holding
				// still, so momentum decays instead of being refreshed.
				float scaledDist = Mathf.Abs(diff.sqrMagnitude);

				if (scaledDist < 4) {
					shouldSlide = true;
				}
				else {
					_panMomentum = Vector3.Lerp(_panMomentum, panAmount, 0.1f);
				}
			}
			else {
				shouldSlide = true;
			}

			if (shouldSlide) {
				// Keeps 35% of the momentum each frame, so a flick coasts briefly to a stop.
				_panMomentum = Vector3.Lerp(_panMomentum, Vector3.zero, 0.65f);
			}

			Vector3 boxPosition = _item.position;
			// Pan limits scale with zoom, e.g. twice as large at 2x.
			Bounds scaledBounds = new Bounds(_cameraPanBounds.center, _cameraPanBounds.size*scale);
			bool isXInBounds = boxPosition.x < scaledBounds.max.x && boxPosition.x > scaledBounds.min.x;
			bool isYInBounds = boxPosition.y < scaledBounds.max.y && boxPosition.y > scaledBounds.min.y;

			if (!isXInBounds || !isYInBounds) {
				// Recentring starts only on the release frame, after the one-second delay. It
				// zeroes the offset so easing resumes from the centre once the tween completes.
				if (Input.GetMouseButtonUp(0) && _canReturn && !_isReturningBoxToMiddle) {
					_isReturningBoxToMiddle = true;
					_panMomentum = Vector3.zero;
					_panOffset = Vector2.zero;
					_item.DOMove(_inFrontOfCamera, 1).SetEase(Ease.OutBack).SetId(_returnTag).OnComplete(() => {
							_isReturningBoxToMiddle = false;
						});
					return;
				}
			}

			_panOffset += _panMomentum;
		}
	}
}
