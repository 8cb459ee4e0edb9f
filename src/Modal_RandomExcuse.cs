/*
 * Builds a random excuse from translated reason, linker and excuse keys, and reveals it character
 * by character with a sound per character. It then shows a random call-to-action the same way and
 * finally fades and exits. Each stage waits for a set time or a mouse click, and a click during a
 * reveal jumps straight to the full text. _showTag names the whole sequence and _animTag the
 * current reveal's tweens. _excuseID records which pieces were picked.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using MEC;

public class Modal_RandomExcuse : AppModal {

	/// <summary>
	/// Seconds per revealed character; Init raises it to 0.1 for languages whose density is LOW.
	/// </summary>
	float _delayPerCharacter = 0.03f;
	
	public GameObject _textBGPrefab;

	CanvasGroup _group;
	TextMeshProUGUI _text;
	private GameObject _bg;

	private string _showTag;
	private string _animTag;
	private string _story;
	private string _callToAction;

	public string _excuseID;
	
	//------------
	
	public override void Init(ModalType modalType, ModalCallback cb, Dictionary<string, object> parms, AppOverlay overlay) {

		if (Translation.instance.GetCurrentDensity() == LangDensity.LOW) {
			_delayPerCharacter = 0.1f;
		}

		_group = GetComponent<CanvasGroup>();
		_text = transform.Find("Text").GetComponent<TextMeshProUGUI>();

		_showTag = Routines.GetTag(this, "moraex");
		_animTag = Routines.GetTag(this, "anim");
		_group.alpha = 0.0f;

		base.Init(modalType, cb, parms, overlay);

		EnterFromBottom();
		DisableOverlayBlockingClicks();

		//bring the text together
		var prefixesOrig = Translation.instance.FindKeysStartingWith("SHUTIN_REASON_");
		var excusesOrig = Translation.instance.FindKeysStartingWith("SHUTIN_EXCUSE_");
		var joinersOrig = Translation.instance.FindKeysStartingWith("SHUTIN_LINKER_");

		// Keys whose translation is empty are dropped, so no blank piece can be picked.
		List<string> prefixes = prefixesOrig.Where(x => !string.IsNullOrEmpty(Translation.instance.Get(x))).ToList();
		List<string> excuses = excusesOrig.Where(x => !string.IsNullOrEmpty(Translation.instance.Get(x))).ToList();
		List<string> joiners = joinersOrig.Where(x => !string.IsNullOrEmpty(Translation.instance.Get(x))).ToList();

		// With no reason keys, placeholder text is shown and the sequence still plays.
		if (prefixes.Count == 0) {
			_story = "no prefixes";
			_callToAction = "no prefixes";
			Hide();
			Enter(false);
			Timing.RunCoroutine(ShowRoutine(), _showTag);
			return;
		}

		int p1 = Random.Range(0, prefixes.Count);
		int p2 = Random.Range(0, excuses.Count);
		int p3 = Random.Range(0, joiners.Count);

		// The ID lists indices in story order (reason, linker, excuse). For example, p1=2, p3=0
		// and p2=5 give "2_0_5".
		_excuseID = p1+"_"+p3+"_"+p2;

		string prefix = Translation.instance.Get(prefixes[p1]);
		string excuse = Translation.instance.Get(excuses[p2]);
		string joiner = Translation.instance.Get(joiners[p3]);
		_story = prefix + " " + joiner + " " + excuse;
		_story = _story.Replace("... ...", "... ");
		_story = _story.Replace(". ...", "... ");

		var ctaOrig = Translation.instance.FindKeysStartingWith("SHUTIN_CTA_");
		List<string> ctas = ctaOrig.Where(x => !string.IsNullOrEmpty(Translation.instance.Get(x))).ToList();
		_callToAction = Translation.instance.Get(ctas[Random.Range(0, ctas.Count)]);

		Hide();
		Enter(false);
		Timing.RunCoroutine(ShowRoutine(), _showTag);
	}

	public void ShowExcuseImmediately() {
        Routines.Kill(_showTag);
		RevealText(_story, true);
	}

	public string GetExcuseID() {
		return _excuseID;
	}

	/// <summary>
	/// Returns the reveal time in seconds, which is 0 when immediate. For example, 40 characters at
	/// 0.03 give 1.2 s.
	/// </summary>
	private float RevealText(string t, bool immediate = false) {
		Routines.Kill(_animTag);

		_text.text = t;
		_text.maxVisibleCharacters = 0;
		// Reset so the first character of each new text plays its sound.
		_prevVisible = -1;
		float spead = (t.Length) * _delayPerCharacter;
		if (immediate) {
			spead = 0;
		}
		RectTransform rt = _text.GetComponent<RectTransform>();

		// Removes the background from the previous reveal, so the backgrounds do not pile up
		// across stages.
		if (_bg) {
			Destroy(_bg);
		}

		if (immediate) {
			_group.alpha = 1.0f;
		} else {
			_group.DOFade(1, 1).SetId(_animTag);
		}

		RectTransform bg = Instantiate(_textBGPrefab, rt.parent).GetComponent<RectTransform>();
		_bg = bg.gameObject;

		// Sibling index 0 draws the background behind the text.
		bg.SetSiblingIndex(0);
		bg.anchorMin = rt.anchorMin;
		bg.anchorMax = rt.anchorMax;
		bg.pivot = rt.pivot;
		bg.anchoredPosition = rt.anchoredPosition;

		MakeTMP_UGUI_BG makeBG = bg.GetComponent<MakeTMP_UGUI_BG>();
		makeBG.Init(rt, new Vector2(0, -1), new Vector2(5, 6.0f));

		if (immediate) {
			_text.maxVisibleCharacters = _text.text.Length;
			return 0.0f;
		}

		// OnUpdate fires every tween frame, so the sound is gated to once per newly shown
		// character, skipping spaces and the position past the end.
		_text.DOMaxVisibleCharacters(t.Length, spead).SetEase(Ease.Linear).SetId(_animTag).OnUpdate(()=>{
			int length = _text.maxVisibleCharacters;
			if (length > _text.text.Length - 1) {
				return;
			}
			if (_text.text[length] == ' ') {
				return;
			}
			if (_prevVisible == length) {
				return;
			}
			_prevVisible = length;
			SingletonKTBehavior<SoundLibrary>.instance.PlaySound(new SoundParams("DialogBoop", 0.02f, 0.20f));
		});

		return spead;
	}

	IEnumerator<float> WaitOrClick(float time) {
		float counter = 0;
		// GetMouseButtonDown is true only on the frame of the press, so a click ends the wait
		// early.
		while (counter < time && !Input.GetMouseButtonDown(0)) {
			counter += Time.deltaTime;
			yield return Timing.WaitForOneFrame;
		}
		if (Input.GetMouseButtonDown(0)) {
			SingletonKTBehavior<SoundLibrary>.instance.PlaySound(new SoundParams("UIButton", 0.1f, 0.25f));
		}
		// One extra frame keeps the same click from also ending the next WaitOrClick.
		yield return Timing.WaitForOneFrame;
	}

	int _prevVisible;

	IEnumerator<float> ShowRoutine() {

		// The order is: 0.35 s pause, reveal the story, show it in full, hold 5.5 s, reveal the
		// call-to-action, show it in full, hold 3.5 s, fade. Each hold can be cut short by a
		// click.
		yield return Timing.WaitUntilDone(WaitOrClick(0.35f), _showTag);

		float revealTime = RevealText(_story);
		yield return Timing.WaitUntilDone(WaitOrClick(revealTime), _showTag);

		RevealText(_story, true);
		yield return Timing.WaitUntilDone(WaitOrClick(5.5f), _showTag);

		revealTime = RevealText(_callToAction, false);
		yield return Timing.WaitUntilDone(WaitOrClick(revealTime), _showTag);

		RevealText(_callToAction, true);
		yield return Timing.WaitUntilDone(WaitOrClick(3.5f), _showTag);

		_group.DOFade(0.0f, 1.0f).SetId(_showTag);

		Exit();

	}

}
