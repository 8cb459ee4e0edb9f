/*
 * Builds the goals list for a modal: it gathers every GOAL_ key except GOAL_TEST, sorts them by
 * name, and keeps living-room goals plus goals whose game is owned as a non-demo cartridge. For
 * each goal it instantiates a row, and a heading row whenever the second name segment changes.
 * Each row is tinted with the group's color and shows a completion status. Completed goals are
 * counted into a percentage message. After entering, a coroutine plays a tick sound while the list
 * scrolls.
 */
using DG.Tweening;
using LivingRoom;
using MEC;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Modal_Goals : AppModal {
	public GameObject _rowPrefab;
	public GameObject _rowHeadingPrefab;

	KTLocalize _example;

	string _tickTag;

	public override void Init (ModalType modalType, ModalCallback baseCB, Dictionary<string, object> parms, AppOverlay overlay) {
		_tickTag = Routines.GetTag(this, "tick");
		base.Init(modalType, baseCB, parms, overlay);
		_tickTag = Routines.GetTag(this, "ticks");
		// Sorting by name keeps goals that share a second segment next to each other, which the
		// heading loop relies on; e.g. GOAL_DINO_A, GOAL_DINO_B, GOAL_X_A yields one DINO heading,
		// then one X heading.
		DBKey[] goalKeys = EnumUtils.GetValues<DBKey>()
			.Where(x => x.ToString().StartsWith("GOAL_") && x != DBKey.GOAL_TEST)
			.OrderBy(x => x.ToString()).ToArray();

		// Only the font of this text is used; it is copied onto every heading, goal and status
		// text created below.
		_example = transform.Find("title/area/text").GetComponent<KTLocalize>();
		RectTransform container = transform.Find("hole/ScrollRect/Container").GetComponent<RectTransform>();

		int completedCount = 0;

		// The first goal gets a heading unless its second segment is literally NONE.
		string prevGroup = "NONE";
		// livingRoomGame and boxColor are set only when a heading is made, so rows after it reuse
		// the color of their group's heading.
		LivingRoomGame livingRoomGame = LivingRoomGame.DINOFINDER;
		Color boxColor = Color.black;

		List<LivingRoomGame> ownedGames = new List<LivingRoomGame>();

		List<LivingRoom.OwnedCartridge> ownedCartridges = SingletonKTBehavior<RoomStackVO>.instance._roomStack._ownedCartridges;
		// Demo cartridges do not count as owned, so their games' goals are filtered out below.
		for (int i = 0; i < ownedCartridges.Count; i++) {
			if (!ownedCartridges[i]._isDemo) {
				ownedGames.Add(ownedCartridges[i]._game);
			}
		}

		// Living-room goals are always kept; any other goal stays only if its scene maps to an
		// owned game.
		goalKeys = goalKeys.Where(x => {
			GameScene scene = LivingRoomUtils.GetSceneFromGoalKey(x);
			if (scene == GameScene.LivingRoom) {
				return true;
			}
			LivingRoomGame game = LivingRoomUtils.GetLivingRoomGame(scene);
			return ownedGames.Contains(game);
		}).ToArray();

		for (int i = 0; i < goalKeys.Length; i++) {
			string[] splits = goalKeys[i].ToString().Split('_');
			string group = splits[1];
			bool addHeading = group != prevGroup;
			if (addHeading) {
				GameScene scene = LivingRoomUtils.GetSceneFromGoalKey(goalKeys[i]);
				string heading = "?";
				if (scene == GameScene.LivingRoom) {
					heading = SingletonMonoBehavior<Translation>.instance.Get("MODAL_GOALS_OTHER_SECTION_TITLE");
					boxColor = Color.black;
				}
				else {
					livingRoomGame = LivingRoomUtils.GetLivingRoomGame(scene);
					heading = SingletonMonoBehavior<Translation>.instance.Get(group + "_BOX_TITLE");

					HighScoreUIInfo hsinfo = SingletonMonoBehavior<SettingsLoader>.instance.GetHighScoreUIInfo(livingRoomGame);
					boxColor = ColorUtils.HexToRGB(hsinfo.PrimaryColor);
				}

				RectTransform headingInstance = Instantiate(_rowHeadingPrefab, container).GetComponent<RectTransform>();

				TextMeshProUGUI headingText = headingInstance.Find("Items/heading").GetComponent<TextMeshProUGUI>();
				headingText.font = _example._textUGUI.font;
				headingText.text = heading;

				Image headingColorBG = headingInstance.Find("Items").GetComponent<Image>();
				headingColorBG.color = ColorUtils.SetAlpha(boxColor, 0.75f);
			}
			prevGroup = group;




			RectTransform goalInstance = Instantiate(_rowPrefab, container).GetComponent<RectTransform>();
			Image bg = goalInstance.Find("Items").GetComponent<Image>();
			// Stripes alternate on the index into the whole list, not within a group: odd rows get
			// alpha 0.1 and even rows 0.2.
			bg.color = ColorUtils.SetAlpha(boxColor, i % 2 == 1 ? 0.1f : 0.2f);
			TextMeshProUGUI goalText = goalInstance.Find("Items/goal").GetComponent<TextMeshProUGUI>();
			TextMeshProUGUI statusText = goalInstance.Find("Items/status").GetComponent<TextMeshProUGUI>();

			Goal goal = SingletonMonoBehavior<Goals>.instance.FindGoal(goalKeys[i]);

			goalText.font = _example._textUGUI.font;
			goalText.text = SingletonMonoBehavior<Translation>.instance.Get(goal._descriptionKey);

			statusText.font = _example._textUGUI.font;
			// Status cases: a complete goal is counted and shows an inline sprite tag at font size
			// 8; an incomplete goal needing more than one step shows progress such as "3/5";
			// anything else shows "x".
			string status = "x";
			if (goal.IsComplete()) {
				completedCount++;
				statusText.fontSize = 8;
				status = "<sprite=31>";
			}
			else if (goal._requiredCount > 1) {
				status = goal._currentCount + "/" + goal._requiredCount;
			}
			statusText.text = status;
		}

		KTLocalize completionText = transform.Find("hole/completion/area/text").GetComponent<KTLocalize>();

		string completionMessageBase = SingletonMonoBehavior<Translation>.instance.Get("MODAL_GOALS_COMPLETION");
		// The percentage is rounded from the completed share; e.g. 7 of 20 goals gives 0.35 * 100
		// = 35.
		string completionPercent = LivingRoomUtils.GetCoinNumbers(Mathf.RoundToInt((float)completedCount / (float)goalKeys.Length * 100f));
		string completionMessage = string.Format(
			completionMessageBase,
			completionPercent,
			LivingRoomUtils.GetCoinNumbers(completedCount),
			LivingRoomUtils.GetCoinNumbers(goalKeys.Length));
		completionText.UpdateText(completionMessage);

		// Hide runs before Enter, so the modal enters from its hidden state.
		Hide();
		Enter();
		Timing.RunCoroutine(PlayTicks(), _tickTag);
	}

	/// <summary>
	/// Adds up the container's absolute vertical movement each frame and plays a tick every time
	/// the total passes 15, then starts over. For example, scrolling 6 units per frame ticks on the
	/// third frame (18 &gt; 15). The loop has no exit of its own.
	/// </summary>
	public IEnumerator<float> PlayTicks () {
		RectTransform container = transform.Find("hole/ScrollRect/Container").GetComponent<RectTransform>();
		float prevY = container.localPosition.y;
		float diff = 0;
		while (true) {
			diff += Mathf.Abs(prevY - container.localPosition.y);
			prevY = container.localPosition.y;

			if (diff > 15f) {
				SingletonKTBehavior<SoundLibrary>.instance.PlaySound(new SoundParams("ItemFocusTick", 0.05f, 0.5f, 1));
				diff = 0;
			}

			yield return Timing.WaitForOneFrame;
		}
	}

	public void OnHitExitButton () {
		Exit();
	}
}
