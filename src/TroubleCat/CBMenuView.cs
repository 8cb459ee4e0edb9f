/*
 * Runs the TroubleCat menu screen. Init finds the buttons by name, starts the percussion track,
 * and fades the menu in. It shows the hard button only when CBMenuModel reports that the game has
 * been beaten. UpdateDifficultyView shows CBMenuModel._isHardButtonOn through the hard button's
 * sprite, the play button's color and localized label, and optionally a sound and a punch. Hard
 * mode adds a long shake, scales the fire sprites in and raises the music pitch to 1.3. Normal
 * mode sets the pitch back to 1, calls Routines.Kill on the tag, and scales the fire sprites out.
 */
using DG.Tweening;
using MEC;
using UnityEngine;
using UnityEngine.UI;

namespace TroubleCat
{
    public class CBMenuView : SingletonKTBehavior<CBMenuView> 
    {
        UIFader _menuFader;
        GameObject _playButton, _hardButton, _tutorialONButton, _tutorialOFFButton;
        public Sprite _hardButtonOn, _hardButtonOff;

        MusicBehavior_Stems _music;
        string _tag;

        public void Init()
        {
            _tag = Routines.GetTag(this, "cbmev");
            _tutorialONButton = GameObject.Find("TutorialOn");
            _tutorialOFFButton = GameObject.Find("TutorialOff");

            _playButton = GameObject.Find("PlayButton");
            _hardButton = GameObject.Find("HardButton");

            _music = SoundLibrary.instance.gameObject.GetComponent<MusicBehavior_Stems>();
            _music.PlayTrack("TroubleCat PERC");

            _menuFader = GameObject.Find("MenuUI").GetComponent<UIFader>();
            _menuFader.Init();
            _menuFader.FadeTo(1, true, 1);

            _hardButton.SetActive(CBMenuModel.instance._beatenGameBefore);
        }

        void Fire(bool state, bool mute)
        {
            // Fire sprites are the play button's siblings whose names contain "Fire". When muted,
            // every one of them snaps to zero scale without a tween, whatever the state.
            foreach (Transform t in _playButton.transform.parent)
            {
                if (t.name.Contains("Fire"))
                {
                    if (mute)
                    {
                        t.localScale = Vector3.zero;
                    }
                    else
                    {
                        t
                            .DOScale(state ? Vector3.one : Vector3.zero, 0.25f)
                            .SetEase(state ? Ease.OutBack : Ease.InBack)
                            .SetId(_tag);
                    }
                }
            }
        }

        public void UpdateDifficultyView(bool mute = false)
        {
            var hardButtonImage = _hardButton.GetComponent<Image>();
            var playButtonImage = _playButton.GetComponent<Image>();
            var state = CBMenuModel.instance._isHardButtonOn;

            hardButtonImage.sprite = state ? _hardButtonOn : _hardButtonOff;
            playButtonImage.color = state ? Color.red : Color.white;

            var playText = _playButton.transform.Find("Text").GetComponent<KTLocalize>();
            // Produces the key "TC_HARD_PLAY_BTN" or "TC_PLAY_BTN".
            var tag = "TC_" + (state ? "HARD_PLAY_BTN" : "PLAY_BTN");
            playText.ChangeKeyAndUpdate(tag);

            if (!mute)
            {
                SoundLibrary.instance.PlaySound(new SoundParams(state ? "wm_ev1" : "cat_sound", 0.1f, 1, 1));

                _hardButton.transform.DOPunchScale(Vector3.one * 0.3f, 1, 10, 1).SetId(_tag);
            }
            

            if (state)
            {
                // The shake lasts 100 seconds. It is tagged with _tag, which is the tag passed to
                // the Routines.Kill call in the other branch.
                _playButton.transform.DOShakePosition(100, 3, 10, 90).SetId(_tag);

                Fire(true, mute);

                _music._startingPitch = 1.3f;
                _music.PitchTo(_music._startingPitch, 0.5f);
            }
            else
            {
                _music._startingPitch = 1;
                _music.PitchTo(_music._startingPitch, 0.5f);

                // This runs before Fire(false), so the scale-out tweens that Fire starts are
                // created after the call.
                Routines.Kill(_tag);

                Fire(false, mute);
            }
            
        }

        /// <summary>
        /// Shows exactly one of the two tutorial buttons, matching CBMenuModel._isTutorialOn.
        /// </summary>
        public void TurnTutorial()
        {
            var tutorialState = CBMenuModel.instance._isTutorialOn;
            print("ON: " + tutorialState);
            _tutorialONButton.SetActive(tutorialState);
            _tutorialOFFButton.SetActive(!tutorialState);
        }

        public void OnHitPlay()
        {
            SoundLibrary.instance.PlaySound(new SoundParams("buttonPush", 0.1f, 1, 1));
            _menuFader.FadeTo(0, false, 1);
        }
    }
}
