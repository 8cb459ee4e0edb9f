/*
 * Animates one intro text label. The text fades in, slides from an offset back to its position,
 * and its characters are revealed one at a time with a pitched sound per character. It can then be
 * completed instantly or faded out and destroyed. Init must run before Animate because it caches
 * the components. Fade and slide tweens use _tag, while the reveal uses _revealTag so it can be
 * stopped separately.
 */
using DG.Tweening;
using MEC;
using TMPro;
using UnityEngine;

namespace LivingRoom {
	public class IntroDialogueAnimator : KTBehavior {
		string _revealTag;
		string _tag;
		RectTransform _rt;
		TextMeshProUGUI _text;
		Vector2 _originalPos;
		Vector2 _animationOffset;
		Color _originalColor;
		float _delayPerCharacter = 0.015f;
		KTLocalize _localizer;
		float _animationLength;

		/// <summary>
		/// The text is keyed for translation, set to the given color, then made transparent and
		/// faded to full alpha over 0.5 s.
		/// </summary>
		public void Init(string translationKey, TextAlignmentOptions alignment, Color baseColor) {
			_text = GetComponent<TextMeshProUGUI>();
			_rt = GetComponent<RectTransform>();
			_localizer = GetComponent<KTLocalize>();

			_tag = Routines.GetTag(this, "intdi");
			_revealTag = Routines.GetTag(this, "intre");

			_text.alignment = alignment;
			_text.color = baseColor;
			_originalColor = _text.color;

			_localizer.ChangeKeyAndUpdate(translationKey, false);
			// On devices thinner than the landscape iPhone reference the font is scaled by 0.8,
			// for example 40 to 32.
			if (App.instance._device.ThinnerThan(DeviceType.APPLE_IPHONE_LANDSCAPE)) {
				_text.fontSize = _text.fontSize * 0.8f;
			}

			_text.color = ColorUtils.SetAlpha(_originalColor, 0);
			_text.DOFade(1.0f, 0.5f).SetId(_tag);
		}
		/// <summary>
		/// Kept across Animate calls, so a sound never repeats for the same visible count.
		/// </summary>
		int _prevVisible = -1;

		public float Animate(Vector2 animationOffset, string soundName, float volume, float pitch) {
			_originalPos = _rt.anchoredPosition;
			_text.maxVisibleCharacters = 0;
			_rt.anchoredPosition = _rt.anchoredPosition + animationOffset;
			_animationOffset = animationOffset;
			_rt.DOAnchorPos(_originalPos, 1.0f).SetEase(Ease.OutCubic).SetId(_tag);
			_text.maxVisibleCharacters = 0;

			// the maxVisibleCharacters only goes up by one when it finds a character without <> around it
			// so we need to calculate a modified text length that removes those

			float textLength = _text.text.Length - 1;
			bool inInvisiblePart = false;
			// Subtracts every character from '<' through '>', brackets included. For "<b>Hi</b>"
			// the length is 9, the start value 8, the tag characters 7, leaving 1, the index of
			// the last visible character.
			for (int i = 0; i < _text.text.Length; ++i) {
				if (_text.text[i] == '<')
					inInvisiblePart = true;
				if (inInvisiblePart)
					textLength--;
				if (_text.text[i] == '>')
					inInvisiblePart = false;
			}
			_animationLength = (_delayPerCharacter * textLength);

			bool madeSound = false;

			_text.DOMaxVisibleCharacters(_text.text.Length, _delayPerCharacter * _text.text.Length)
				.SetEase(Ease.Linear)
				.SetId(_revealTag)
				.OnUpdate(()=> {
					// The flag alternates, so only every other tween update can play a sound.
					if (madeSound) {
						madeSound = false;
						return;
					}
					madeSound = true;

					int currVisible = _text.maxVisibleCharacters;
					// The first test also keeps the index within the text before it is read.
					// Spaces and an unchanged count make no sound.
					if (currVisible > (int)textLength ||
						_text.text[currVisible] == ' ' ||
						_prevVisible == currVisible) 
						return;

					_prevVisible = currVisible;

					SoundLibrary.instance.PlaySound(new SoundParams(pitch + UnityEngine.Random.Range(-0.02f, 0.02f), volume, soundName));
				}
				);
			// Returns the delay times the tag-free count, for example 0.015 for "<b>Hi</b>".
			return _animationLength;
		}

		/// <summary>
		/// Only the reveal tween is killed; a running fade or slide continues.
		/// </summary>
		public void FinishAppearing() {
			Routines.Kill(_revealTag);
			_text.maxVisibleCharacters = _text.text.Length;
		}

		public void SelfDestruct() {
			_text.DOFade(0.0f, 0.5f).SetId(_tag).OnComplete(Kill);
		}

		void Kill() {
			GameObject.Destroy(gameObject);
		}
	}
}
