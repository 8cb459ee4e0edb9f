/*
 * Runs a local game where each player is bound to a keyboard key. The model holds the players and
 * the phase, and the view mirrors it; each action here updates the model first and the view
 * second. Begin initialises both before seating two players on A and L. While the phase is MENU,
 * Space starts play and a single letter toggles the player bound to that key. OnConsumedEgg checks
 * the model before and after each egg to decide the winner.
 */
using DG.Tweening;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine.UI;

namespace Chicken
{
    public class CHController : KTController<CHController>
    {
        void Start()
        {
            Begin(new SceneChangeParams(GameScene.NONE));
        }

        public override void Begin(SceneChangeParams scp)
        {
            base.Begin(scp);

            SingletonKTBehavior<CHModel>.instance.Init();
            SingletonKTBehavior<CHView>.instance.Init();

            AddPlayer(KeyCode.A);
            AddPlayer(KeyCode.L);
        }

        /// <summary>
        /// Takes its key from the model. A call with no arguments binds to this overload rather
        /// than to the one whose key has a default.
        /// </summary>
        public void AddPlayer()
        {
            AddPlayer(SingletonKTBehavior<CHModel>.instance.GetRandomKey());
        }

        public void AddPlayer(KeyCode key = KeyCode.None)
        {
            SingletonKTBehavior<CHModel>.instance.MakeNewPlayer(key);
            SingletonKTBehavior<CHView>.instance.UpdateUIs();
        }

        public void RemoveNewestPlayer()
        {
	        // When the model refuses removal, nothing changes. Otherwise the newest player leaves
	        // the model and then the view, and the UIs refresh.
	        if (!SingletonKTBehavior<CHModel>.instance.CanRemovePlayer())
	        {
		        return;
	        }

	        var pen = SingletonKTBehavior<CHModel>.instance.GetNewestPlayer();
            SingletonKTBehavior<CHModel>.instance.RemovePlayer(pen);
            SingletonKTBehavior<CHView>.instance.RemovePlayer(pen);
            SingletonKTBehavior<CHView>.instance.UpdateUIs();
        }

        public void Update()
        {
            //From beginning menu!
            if (SingletonKTBehavior<CHModel>.instance._phase == GamePhase.MENU)
            {
                if (Input.GetKeyDown(KeyCode.Space))
                {
                    PlayGame();
                    return;
                }

                if (Input.anyKeyDown)
                {
                    // Only a single typed letter names a player key; other text, such as digits,
                    // punctuation or two keys in one frame, is ignored.
                    if (!System.Text.RegularExpressions.Regex.IsMatch(Input.inputString, "^[a-zA-Z]$"))
                    {
                        return;
                    }

                    // Upper-casing maps a typed letter to its KeyCode name.
                    KeyCode key = EnumUtils.Parse<KeyCode>(Input.inputString.ToUpper());
                    PlayerArea pen = SingletonKTBehavior<CHModel>.instance.FindPlayer(key);

                    // A letter with no player adds one, and the same letter pressed again removes
                    // that player, so one key both joins and leaves. Only removal calls the view
                    // directly; UpdateUIs follows in both cases.
                    if (pen == null)
                    {
                        SingletonKTBehavior<CHModel>.instance.MakeNewPlayer(key);
                    }
                    else
                    {
                        SingletonKTBehavior<CHModel>.instance.RemovePlayer(pen);
                        SingletonKTBehavior<CHView>.instance.RemovePlayer(pen);
                    }
                    SingletonKTBehavior<CHView>.instance.UpdateUIs();
                }
            }
        }

        public void PlayGame()
        {
            SingletonKTBehavior<CHModel>.instance.OnPlayGame();
            SingletonKTBehavior<CHView>.instance.OnPlayGame();
        }

        /// <summary>
        /// General setup for if anyone consumes an egg. Winner is also determined here
        /// </summary>
        /// <param name="player"></param>
        public void OnConsumedEgg(PlayerArea player)
        {
            // An egg that arrives after the model has stopped accepting eggs is dropped without
            // touching the model or the view.
            if(!SingletonKTBehavior<CHModel>.instance.CanConsumeEgg())
            {
                return;
            }
            SingletonKTBehavior<CHModel>.instance.OnConsumedEgg(player);
            SingletonKTBehavior<CHView>.instance.OnConsumedEgg(player);

            // If this egg made the model stop accepting eggs, its consumer wins. Example:
            // CanConsumeEgg is true on entry and false after this egg, so the game finishes and
            // this player is declared winner.
            bool winnerFound = !SingletonKTBehavior<CHModel>.instance.CanConsumeEgg();
            if(winnerFound)
            {
                SingletonKTBehavior<CHModel>.instance.OnGameFinished();
                SingletonKTBehavior<CHView>.instance.DeclareWinner(player);
            }
        }
    }
}
