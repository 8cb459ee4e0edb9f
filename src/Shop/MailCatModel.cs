/*
 * Holds the shop cat's state and the content it draws on: sprite sets per animation, translation
 * keys per dialogue topic handed out in rotation, and a deck of idle animations. The Can checks
 * double as timers, returning true at most once per random interval and then scheduling the next
 * one. Init must run before dialogue or idle animations are requested.
 */
using LivingRoom;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using DG.Tweening;
using System;

namespace Shop
{
	[Serializable]
	public class MailcatSprites
	{
		public MailcatAnim _name;
		public Sprite[] _sprites;
	}

	public class MailCatModel : KTBehavior
{
		public MailcatSprites [] _allAnimations;
		Dictionary<MailcatTopic, List<string>> _mailcatTopicKeys;
		Deck<MailcatAnim> _idleDeck;
		public bool _isSpeaking;
		public bool _isAnimating;
		public bool _isMoving;


		public float _nextImpatientTime;
		public float _nextIdleTime;
		public float _nextWaitTalkingTime;

		public void Init()
		{
			// Reset calls the Can checks only for their side effect of pushing each timer forward.
			Reset();
			_mailcatTopicKeys = new Dictionary<MailcatTopic, List<string>>();
			var values = EnumUtils.GetValues<MailcatTopic>().ToArray();
			foreach (var t in values)
			{
				var keys = FindMailCatKeys(t);
				if (SingletonMonoBehavior<LivingRoom.ModuleModel>.instance._debugMailCat)
				{
					print("MAILCAT: " + t + " had " + keys.Count + " keys.");
				}
				
				// Keys are shuffled once here; GetMailcatDialogue then cycles through them in that
				// order.
				_mailcatTopicKeys[t] = CollectionUtils.Shuffle(keys);
			}

			_idleDeck = new Deck<MailcatAnim>();
			// Listing blink and idle twice gives each of them two of the six cards.
			_idleDeck.Init(new MailcatAnim[]
			{
				MailcatAnim.waiting,
				MailcatAnim.blink,
				MailcatAnim.blink,
				MailcatAnim.idle,
				MailcatAnim.idle,
				MailcatAnim.grabbelly,
			});
		}

		public void Reset()
		{
			CanBeImpatient();
			CanDoIdleAnimation();
			CanTalkAboutWaiting();
		}




		public MailcatAnim GetIdleAnimation()
		{
			return _idleDeck.Get();
		}

		public Sprite[] GetSprites(MailcatAnim anim)
		{
			for (int i = 0; i < _allAnimations.Length; i++)
			{
				if (_allAnimations[i]._name == anim)
				{
					return _allAnimations[i]._sprites;
				}
			}
			Debug.LogError("Could not find animation for mailcat: " + anim);
			return new Sprite[0];
		}


		public MailcatAnim GetPersonalCommentAnimation()
		{
			var anims = new[] { MailcatAnim.laughshy, MailcatAnim.sad, MailcatAnim.sleepy };
			// Random.Range with int arguments excludes the upper bound.
			return anims[UnityEngine.Random.Range(0, anims.Length)];
		}

		public string GetMailcatDialogue(MailcatTopic topic)
		{
			// Returns the front key's text and moves that key to the back, so a topic repeats only
			// after all its lines have been used. The topic needs at least one key, or keys[0]
			// throws.
			var keys = _mailcatTopicKeys[topic];
			var str = Translation.instance.Get(keys[0]);
			var firstKey = keys[0];
			keys.RemoveAt(0);
			keys.Add(firstKey);
			_mailcatTopicKeys[topic] = keys;
			return str;
		}

		public MailcatAnim GetGuidedTourAnimation()
		{
			var anims = new[] { MailcatAnim.laughshy, MailcatAnim.love, MailcatAnim.takegame };
			// The int upper bound is exclusive.
			return anims[UnityEngine.Random.Range(0, anims.Length)];
		}

		List<string> FindMailCatKeys(MailcatTopic searchTerm)
		{
			var term = "MC_" + searchTerm.ToString().ToUpper() + "_";
			var keys = Translation.instance.FindKeysStartingWith(term);
			return keys;
		}



		public bool CanMakePersonalComment()
		{
			// Any left click not on UI resets the waiting-talk timer, even if the result is then
			// false. A comment is allowed only outside the tutorial and in the left half of the
			// screen; for example, x = 300 on a 1000-pixel-wide screen gives 0.3.
			if (!Input.GetMouseButtonDown(0) || UIUtils.IsPointerOverGameObject(SingletonKTBehavior<ShopModel>.instance._eventSystem))
			{
				return false;
			}
			ResetWaitingTime();
			if (SingletonKTBehavior<ShopModel>.instance._inShopTutorial) return false;
			var whereDidipress =  Input.mousePosition.x / Screen.width;
			if (whereDidipress >= 0.5f)
			{
				return false;
			}

			return true;
		}


		public bool CanBeImpatient()
		{
			if (Time.time < _nextImpatientTime)
			{
				return false;
			}
			// The int Random.Range gives 20 to 29 seconds, and the timer is rescheduled even
			// during the tutorial.
			_nextImpatientTime = Time.time + UnityEngine.Random.Range(20, 30); ;
			if (SingletonKTBehavior<ShopModel>.instance._inShopTutorial)
			{
				return false;
			}

			return true;
		}

		public void ResetWaitingTime()
		{
			_nextWaitTalkingTime = Time.time + UnityEngine.Random.Range(20, 30); ;
		}
		public bool CanTalkAboutWaiting()
		{
			if (SingletonKTBehavior<ShopModel>.instance._inShopTutorial)
			{
				return false;
			}

			if (Time.time < _nextWaitTalkingTime)
			{
				return false;
			}

			ResetWaitingTime();

			if (SingletonKTBehavior<ShopModel>.instance._inShopTutorial)
			{
				return false;
			}

			return true;
		}

		public bool CanDoIdleAnimation()
		{
			if (_isSpeaking || _isAnimating || _isMoving)
			{
				return false;
			}

			if (Time.time < _nextIdleTime)
			{
				return false;
			}

			// The next idle animation waits 1 to 3 whole seconds.
			_nextIdleTime = Time.time + UnityEngine.Random.Range(1, 4);

			return true;
		}



	}
}
