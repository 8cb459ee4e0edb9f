/*
 * Produces screenshots of the living room for localization. It hides non-root furniture and the
 * TV, shelf, cartridge and box objects, then runs four MEC coroutines one after another: random
 * excuses, every modal type, every furniture model, and every game box. Each set goes under a
 * folder named from the current Unix time. Init attaches the ScreenshotHelper that every routine
 * uses, and starts nothing if the GameBoxFactory singleton is missing. The routines switch the
 * shared Translation language and leave the last one active.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using MEC;
using UnityEngine;

public class LocalizationScreenshots : KTBehavior
{
	private ScreenshotHelper _screenshotHelper;

	public void Init()
	{
		_screenshotHelper = base.gameObject.AddComponent<ScreenshotHelper>();
		if (SingletonKTBehavior<GameBoxFactory>.instance == null)
		{
			Debug.LogError("Could not make screenshots without gameboxfactory");
		}
		else
		{
			Timing.RunCoroutine(MakeScreenshots());
		}
	}

	private IEnumerator<float> MakeScreenshots()
	{
		// Shared root for all captures, e.g. sc<unix time>/modals/<language>/<modal name>.
		string root = "sc" + TimeUtils.GetUnixTime() + "/";
		List<LivingRoom.RoomItem> owned = SingletonKTBehavior<LivingRoom.RoomStackVO>.instance._roomStack._placedItems;
		for (int i = 0; i < owned.Count; i++)
		{
			// Root floor and back wall objects stay visible.
			if (!LivingRoomUtils.IsRootFurnitureObject(owned[i]._ownedItem._model))
			{
				owned[i]._transform.gameObject.SetActive(value: false);
			}
		}
		// GameObject.Find returns null for missing or inactive objects, so each of these paths
		// must exist and be active, or SetActive throws.
		GameObject.Find("Room/living_room/tv").SetActive(value: false);
		GameObject.Find("TVCanvas").SetActive(value: false);
		GameObject.Find("tvdesk").SetActive(value: false);
		GameObject.Find("World/GameShelfArea").SetActive(value: false);
		GameObject.Find("World/Cartridges").SetActive(value: false);
		GameObject.Find("World/SuperCatBox").SetActive(value: false);
		// In MEC, yielding NegativeInfinity waits one frame, so the hidden objects are gone before
		// the first capture.
		yield return float.NegativeInfinity;
		// WaitUntilDone makes the four routines run strictly in sequence.
		yield return Timing.WaitUntilDone(MakeScreenshotsOfExcusesRoutine(root));
		yield return Timing.WaitUntilDone(MakeScreenshotsOfModalsRoutine(root));
		yield return Timing.WaitUntilDone(MakeScreenshotsOfFurnitureRoutine(root));
		yield return Timing.WaitUntilDone(MakeScreenshotsOfBoxesRoutine(root));
	}

	/// <summary>
	/// Shrinks a model uniformly. It first scales until its half-height is at most 0.3, recursing
	/// to re-check, then scales once more if the length of its half-extents exceeds 0.3. Example:
	/// half-extents (0.2, 0.6, 0.2) scale by 0.5 to (0.1, 0.3, 0.1); their length of about 0.33
	/// then scales by about 0.9. The model needs a MeshRenderer on its root object.
	/// </summary>
	private void ScaleForScreen(GameObject furn)
	{
		float maxHeight = 0.3f;
		float maxSize = 0.3f;
		MeshRenderer meshRenderer = furn.GetComponent<MeshRenderer>();
		Bounds bounds = meshRenderer.bounds;
		if (bounds.extents.y > maxHeight)
		{
			furn.transform.localScale *= maxHeight / bounds.extents.y;
			ScaleForScreen(furn);
		}
		else if (bounds.extents.magnitude > maxSize)
		{
			furn.transform.localScale *= maxSize / bounds.extents.magnitude;
		}
	}

	private IEnumerator<float> MakeScreenshotsOfExcusesRoutine(string root)
	{
		yield return Timing.WaitForSeconds(1f);
		TLanguage[] langs = (from x in EnumUtils.GetValues<TLanguage>()
			where SingletonMonoBehavior<Translation>.instance.IsSupported(x)
			select x).ToArray();
		// The whole language pass runs ten times. Each shot is named by GetExcuseID, so a repeated
		// id produces the same file name.
		for (int j = 0; j < 10; j++)
		{
			for (int i = 0; i < langs.Length; i++)
			{
				TLanguage lang = langs[i];
				SingletonMonoBehavior<Translation>.instance.ChangeLanguage(lang);
				string folder = "excuses/" + lang.ToString() + "/";
				Modal_RandomExcuse instance = (Modal_RandomExcuse)SingletonMonoBehavior<ModalManager>.instance.ShowModal(ModalType.RANDOM_EXCUSE);
				instance._isMute = true;
				string file = instance.GetExcuseID();
				instance.Enter(true);
				instance.ShowExcuseImmediately();
				// One frame passes before the capture so the modal is drawn, and the modal is
				// killed before the next language.
				yield return float.NegativeInfinity;
				_screenshotHelper.MakeScreenshot(root + folder, file);
				SingletonMonoBehavior<ModalManager>.instance.KillModals();
			}
		}
	}

	private IEnumerator<float> MakeScreenshotsOfModalsRoutine(string root)
	{
		yield return Timing.WaitForSeconds(1f);
		ModalType[] modals = EnumUtils.GetValues<ModalType>().ToArray();
		TLanguage[] langs = (from x in EnumUtils.GetValues<TLanguage>()
			where SingletonMonoBehavior<Translation>.instance.IsSupported(x)
			select x).ToArray();
		// Modals form the outer loop and languages the inner one, so each modal is captured in all
		// languages before the next modal.
		for (int i = 0; i < modals.Length; i++)
		{
			for (int j = 0; j < langs.Length; j++)
			{
				TLanguage lang = langs[j];
				ModalType modal = modals[i];
				SingletonMonoBehavior<Translation>.instance.ChangeLanguage(lang);
				string folder = "modals/" + lang.ToString() + "/";
				string file = modal.ToString();
				AppModal instance = SingletonMonoBehavior<ModalManager>.instance.ShowModal(modal);
				instance._isMute = true;
				instance.Enter(true);
				// Short waits on both sides of the capture, before the modal is killed.
				yield return Timing.WaitForSeconds(0.05f);
				_screenshotHelper.MakeScreenshot(root + folder, file);
				yield return Timing.WaitForSeconds(0.05f);
				SingletonMonoBehavior<ModalManager>.instance.KillModals();
			}
		}
	}

	private IEnumerator<float> MakeScreenshotsOfFurnitureRoutine(string root)
	{
		yield return Timing.WaitForSeconds(1f);
		// IDs carry the shop prefix. Stripping it gives the model name, which also names the file.
		string[] furnitureIDs = SingletonKTBehavior<LivingRoom.RoomStackVO>.instance.GetAllFurnitureIDs().ToArray();
		string folder = "furniture/";
		for (int i = 0; i < furnitureIDs.Length; i++)
		{
			string id = LivingRoomUtils.GetFurnitureModelNameFromID(furnitureIDs[i]);
			GameObject furnitureFront = SingletonKTBehavior<LivingRoom.RoomItemFactory>.instance.MakeModel(id);
			GameObject furnitureBack = SingletonKTBehavior<LivingRoom.RoomItemFactory>.instance.MakeModel(id);
			// Both copies start from the camera's transform. Their local positions are then offset
			// 0.6 on z, -0.05 on y, and -0.2 or +0.2 on x, so they sit side by side.
			TransformUtils.PasteData(Camera.main.transform, furnitureFront.transform);
			TransformUtils.PasteData(Camera.main.transform, furnitureBack.transform);
			furnitureFront.transform.localPosition += new Vector3(-0.2f, -0.05f, 0.6f);
			furnitureBack.transform.localPosition += new Vector3(0.2f, -0.05f, 0.6f);
			// The second copy is turned 180 degrees, so one shot shows the front and the back.
			// Both copies then get the same 10-degree tilt on x and z.
			furnitureBack.transform.localEulerAngles += new Vector3(0f, 180f, 0f);
			furnitureFront.transform.localEulerAngles += new Vector3(10f, 0f, 10f);
			furnitureBack.transform.localEulerAngles += new Vector3(10f, 0f, 10f);
			ScaleForScreen(furnitureFront);
			ScaleForScreen(furnitureBack);
			// The capture is requested in the same frame the models are placed; they are destroyed
			// only after a 0.05 s wait.
			_screenshotHelper.MakeScreenshot(root + folder, id);
			yield return Timing.WaitForSeconds(0.05f);
			Object.Destroy(furnitureFront);
			Object.Destroy(furnitureBack);
		}
	}

	private IEnumerator<float> MakeScreenshotsOfBoxesRoutine(string root)
	{
		yield return Timing.WaitForSeconds(1f);
		LivingRoomGame[] games = EnumUtils.GetValues<LivingRoomGame>().ToArray();
		TLanguage[] langs = (from x in EnumUtils.GetValues<TLanguage>()
			where SingletonMonoBehavior<Translation>.instance.IsSupported(x)
			select x).ToArray();
		for (int i = 0; i < games.Length; i++)
		{
			for (int j = 0; j < langs.Length; j++)
			{
				TLanguage lang = langs[j];
				LivingRoomGame game = games[i];
				SingletonMonoBehavior<Translation>.instance.ChangeLanguage(lang);
				string folder = "boxes/" + lang.ToString() + "/";
				GameObject box = SingletonKTBehavior<GameBoxFactory>.instance.MakeGameBox(game);
				TransformUtils.PasteData(Camera.main.transform, box.transform);
				box.transform.localPosition += new Vector3(0f, -0.05f, 0.6f);
				string frontFile = game.ToString() + "_box_front";
				// The front shot is taken, a frame passes, then the box turns 180 degrees for the
				// back shot before it is destroyed.
				_screenshotHelper.MakeScreenshot(root + folder, frontFile);
				yield return float.NegativeInfinity;
				string backFile = game.ToString() + "_box_back";
				box.transform.Rotate(0f, 180f, 0f);
				_screenshotHelper.MakeScreenshot(root + folder, backFile);
				yield return float.NegativeInfinity;
				Object.Destroy(box);
			}
		}
	}
}
