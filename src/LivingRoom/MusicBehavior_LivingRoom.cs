/*
 * Plays the living room music as layered stems, drawing random track names from two decks in timed
 * loops. ModuleController.ChangeModule calls OnChangeModule with each event: VISITOR starts the
 * idle loop, any other module stops it, and SHOP also starts the shop loop. SetWindowState bends
 * the pitch when entering or leaving the window, and OnSeeIntroTitle restarts the room music with
 * all four room stems.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MEC;


namespace LivingRoom {

    public class MusicBehavior_LivingRoom : MusicBehavior_Stems {

        private string _introTag;
        private string _idleTag;
        private string _shopTag;
        private bool _windowState;
        private bool _isIdling;
        private bool _isPlaying;
        private float _musicLength;

        private Deck<string> _roomTracks;

        private Deck<string> _shopTracks;

        void StartLivingRoomMusic() {
            StartMusic(new Dictionary<string, float>() {
                            {"BGM_Shop-Pad", 0.25f },
                            {"BGM_Shop-Perc", 0.5f },

            });
        }

        /// <summary>
        /// The decks are filled before base.Init, and StartLivingRoomMusic runs before _musicLength
        /// is read, because that length comes from the first entry in _playingSounds, which
        /// starting the music fills. Each loop below waits that length between rounds.
        /// </summary>
        public override void Init() {

            _roomTracks = new Deck< string >();
            _roomTracks.Init(new string[] { "BGM_LR-Drums", "BGM_LR-Pad", "BGM_LR-Perc", "BGM_LR-Riff" });

            _shopTracks = new Deck<string>();
            _shopTracks.Init(new string[] { "BGM_Shop-Pad", "BGM_Shop-Brass", "BGM_Shop-Bass" });


            base.Init();


            StartLivingRoomMusic();
            

            _shopTag = Routines.GetTag(this, "mb_sh");
            _introTag = Routines.GetTag(this, "mb_in");
            _idleTag = Routines.GetTag(this, "mb_lr");
            _musicLength = _playingSounds[0]._clip.length;

        }

        IEnumerator<float> IdleRoutine() {
            ChangePlayingTracks(0);
            SetGlobalVolume(1f);
            while (true) {

                // Random.Range with int arguments excludes the upper bound, so each round plays 2
                // to 4 draws from the room deck.
                int tracks = Random.Range(2, 5);
                for (int i = 0; i < tracks; i++) {


                    PlayTrack(_roomTracks.Get());

                }

                yield return Timing.WaitForSeconds(_musicLength);
            }

        }

        IEnumerator< float > ShopRoutine() {
            ChangePlayingTracks(0);
            SetGlobalVolume(1f);
            while (true) {

                // One to three shop deck draws each round, always on top of the shop percussion
                // stem.
                int tracks = Random.Range(1, 4);

                PlayTrack("BGM_Shop-Perc");
                for (int i = 0; i < tracks; i++) {
                    PlayTrack(_shopTracks.Get());
                }

                yield return Timing.WaitForSeconds(_musicLength);
            }
        }

        /// <summary>
        /// The _isIdling guard stops a second idle routine from starting while one runs.
        /// </summary>
        void StartIdling() {
            if (_isIdling) {
                return;
            }

            _isIdling = true;
            Timing.RunCoroutine(IdleRoutine(), _idleTag);
        }

        /// <summary>
        /// Does nothing unless idling; otherwise it kills the idle loop and sets the global volume
        /// to 0.
        /// </summary>
        void StopIdling() {
            if (!_isIdling) {
                return;
            }

            _isIdling = false;
            Routines.Kill(_idleTag);
            ChangePlayingTracks(0);
            SetGlobalVolume(0f);
        }

        /// <summary>
        /// Acts only on a change of state: entering the window calls PitchTo with 0, leaving calls
        /// it with 1, and repeated calls with the same state do nothing.
        /// </summary>
        public void SetWindowState(bool isAtWindow) {

            if (!_windowState && isAtWindow) {
                _windowState = true;
                PitchTo(0f, 2f);

            } else if (_windowState && !isAtWindow) { 
                _windowState = false;
                PitchTo(1f, 2f);

            }


        }



        public void OnChangeModule(RoomStateEvent e) {
            print(e.ToString());

            //if this is true, we wanted to start playing music intro-y before witch shows up
            //so don't kill this.
            if (e._parms.ContainsKey("comingFromIntro") && (bool)e._parms["comingFromIntro"]) {
                print("Cannot idle, coming in from intro, should already be playing music.");
                return;
            }


            // The shop loop is killed on every other change and started again only for SHOP.
            Routines.Kill(_shopTag);
            bool idle = e._module == RoomStateType.VISITOR;
            if (idle) {
                StartIdling();
            } else {
                StopIdling();
            }



            if (e._module == RoomStateType.SHOP) {
                Timing.RunCoroutine(ShopRoutine(), _shopTag);
            }

        }

        /// <summary>
        /// StopIdling silences any idle loop, then _isIdling is set to true without starting one. A
        /// later VISITOR change therefore starts no idle loop, while a non-visitor change still
        /// runs StopIdling and sets the volume to 0.
        /// </summary>
        public void OnSeeIntroTitle() {
            StopIdling();
            _isIdling = true;
            _loops = 1;
            StopMusic();
            StartLivingRoomMusic();
            PlayTrack("BGM_LR-Drums");
            PlayTrack("BGM_LR-Pad");
            PlayTrack("BGM_LR-Perc");
            PlayTrack("BGM_LR-Riff");

        }


    }
}
