/*
 * Runs one player's tile: its key, a random colour and name, and a row of up to three egg images
 * that refill over time. _eggImages holds every visible egg, including one still filling, while
 * _currEggs counts only fully filled ones. Pressing the key or tapping consumes the oldest egg,
 * reports it through the callback from Init, and restarts the regeneration coroutine. That
 * coroutine finishes filling the newest egg and then adds new eggs until there are three. The MEC
 * tag and the DOTween ids built in Init let those routines and tweens be killed per player.
 */
using System.Collections;
using System.Collections.Generic;
using MEC;
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Chicken
{
    public class PlayerArea : KTBehavior
    {
        public GameObject _eggPrefab;

		[HideInInspector]
		public Color _color;

		[HideInInspector]
		public KeyCode _usedCode;

		string _bgTag;
		string _moveTag;
		string _eggTag;
		string _fillTag;

		[HideInInspector]
		public string _name;
		int _ndx;

		int _maxEggs = 3;
		int _currEggs = 0;
		float[] _regenTimes = { 0.5f, 1f, 2f };

		TextMeshProUGUI _nameText;
		List<Image> _eggImages;
		RectTransform _eggArea;
		UnityAction<PlayerArea> _onConsumeEggAction;

		Image _background;

		bool debug = false;

		void Log(object msg)
		{
			if (!debug)
			{
				return;
			}
			print (_name + _usedCode + ": " + msg.ToString());
		}


		public void OnWonGame()
		{
			// Pulses forever between the colour and a colour 75% of the way to white.
			_background.DOColor(Color.Lerp(_background.color, Color.white, 0.75f), 1f).SetId(_bgTag).SetLoops(-1, LoopType.Yoyo);	
		}

		public void OnLostGame()
		{
			_background.DOColor(_background.color.SetAlpha(0.5f), 3f).SetId(_bgTag);
		}

		public void Init(int playerNdx, UnityAction<PlayerArea> onConsumeEgg)
		{
			_onConsumeEggAction = onConsumeEgg;
			_eggImages = new List<Image>();


			// The tags are built from the player index so each area's tweens and coroutines can be
			// killed separately.
			this._bgTag = Routines.GetTag(this, "bgpa" + playerNdx);
			this._moveTag = Routines.GetTag(this, "pam" + playerNdx);
			this._fillTag = Routines.GetTag(this, "pafi" + playerNdx);
			this._eggTag = Routines.GetTag(this, "plar" + playerNdx);
			var layoutGroup = this.transform.Find("LayoutGroup");

			this._name = StringUtils.RandomName() + "_area";
			this._ndx = playerNdx;
			print ("PLAYER NDX: " + _ndx);

			_nameText = layoutGroup.Find("Top_Name").Find("Text").GetComponent<TextMeshProUGUI>();
			_eggArea = layoutGroup.Find("Middle_Anim").GetComponent<RectTransform>();			

			_color = ColorUtils.Random();
			_background = this.GetComponent<Image>();
			_background.color = _color;

			OnUpdatedUI();
		}

        public void OnPlayGame()
        {
            Timing.RunCoroutine(RegenerateEggsRoutine(), _eggTag);
        }

        public void Update()
        {
			// Key presses are ignored only in MENU, so they still register after the game is
			// FINISHED.
			if (SingletonKTBehavior<CHModel>.instance._phase == GamePhase.MENU)
			{
				return;
			}

			if (Input.GetKeyDown(_usedCode))
			{
				ConsumeEgg();
			}
        }

		public void OnUpdatedUI()
		{
			Routines.Kill(_moveTag);
			PlaceEggs(true);
			_nameText.text = _name;
			if (_usedCode != default(KeyCode))
			{
				_nameText.text += "-" + _usedCode.ToString();
			}
		}

		void PlaceEggs(bool immediately = false)
		{
			var t = (immediately) ? 0f : 0.5f;
			// Eggs are centred across 60% of the area. With width 100 and 3 eggs, step is 20 and
			// the positions are -20, 0 and 20.
			var count = _eggImages.Count;
			if (count <= 0)
			{
				return;
			}
			var width = _eggArea.rect.width * 0.6f;
			var step = width / count;
			var start = -0.5f * (count - 1) * step;
			for (var i = 0; i < count; i++)
			{
				var pos = new Vector3(start, 0, 0);
				var image = _eggImages[i];
				// Nearly empty eggs, usually just spawned, snap into place instead of sliding.
				var timeToTake = (image.fillAmount < 0.05f) ? 0f : t;
				var rt = image.GetComponent<RectTransform>();
				rt.DOLocalMove(pos, timeToTake).SetId(_moveTag).SetEase(Ease.InOutCubic);
				start += step;
			}
		}

		public void OnTappedThisArea()
		{
			ConsumeEgg();
		}

        void ConsumeEgg()
        {
			// A partly filled egg is not counted, so it cannot be consumed.
			if (_currEggs == 0)
			{
				print(_name + " couldn't consume an egg. Had none!");
                return;
            }
			// The callback runs before the egg is removed.
			_onConsumeEggAction.Invoke(this);
			// The oldest egg is removed from the front, while filling always works on the last
			// one.
			var top = _eggImages[0];
			GameObject.Destroy(top.gameObject);
			_eggImages.RemoveAt(0);
			_currEggs--;
			PlaceEggs();
			Routines.Kill(_eggTag);
			// Killing the fill tween leaves the egg's partial fillAmount. The restarted routine
			// waits again and then resumes from that amount.
			DOTween.Kill(_fillTag);
			Timing.RunCoroutine(RegenerateEggsRoutine(), _eggTag);
        }

        public IEnumerator<float> RegenerateEggsRoutine()
        {
			// The routine exits at once in MENU, so it only runs if the phase has already left
			// MENU when it starts.
			if (SingletonKTBehavior<CHModel>.instance._phase == 
				GamePhase.MENU)
			{
				yield break;
			}

			yield return Timing.WaitForSeconds(GetRegenTime());

			if (_eggImages.Count > 0)
			{
				var topImage = _eggImages[_eggImages.Count - 1];
				yield return Timing.WaitUntilDone(FillEgg(topImage), _eggTag);
			}

			while (_eggImages.Count < _maxEggs)
			{
				var newEgg = GameObject.Instantiate(_eggPrefab, _eggArea);
				var eggImage = newEgg.GetComponent<Image>();
				eggImage.fillAmount = 0f;
				_eggImages.Add(eggImage);
				PlaceEggs();
				yield return Timing.WaitUntilDone(FillEgg(eggImage), _eggTag);
			}
		}

		float GetRegenTime()
		{
			// The delay is indexed by how many eggs are visible: 0 gives 0.5 s, 1 gives 1 s, and 2
			// or more give 2 s.
			var regenTime = _regenTimes[_regenTimes.Length - 1];
			var count = _eggImages.Count;
			if (count < _regenTimes.Length)
			{
				regenTime = _regenTimes[count];
			}
			return regenTime;
		}

        IEnumerator<float> FillEgg(Image image)
        {
			var regenTime = GetRegenTime();
			// The duration scales with the part left to fill. An egg at 0.4 with two eggs visible
			// takes 0.6 × 2 = 1.2 s.
			var duration = (1f - image.fillAmount) * regenTime;
			if (image.fillAmount == 1f)
			{
				yield break;
			}

			Log("Regen, " + _eggImages.Count +
				" visible, curr = " + _currEggs +
				" regenning from " + image.fillAmount);
			image.DOFillAmount(1f, duration).SetId(_fillTag).SetEase(Ease.Linear);
			yield return Timing.WaitForSeconds(duration);

			// The count only rises after the full wait. An egg already at 1 exits early, so it is
			// never counted twice.
			_currEggs++;
        }
    }
}
