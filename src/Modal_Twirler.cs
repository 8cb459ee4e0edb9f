/*
 * After base setup, calls Hide and Enter(false), then finds the TwirlerUI image animation under
 * the Hole child, initializes it as "HSTwirler" and starts it playing.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using static Routines;
using MEC;
using UnityEngine.UI;

public class Modal_Twirler : AppModal
{
    CanvasImageAnimation _twirler;

    public override void Init(ModalType modalType, ModalCallback cb, Dictionary<string, object> parms,
        AppOverlay overlay)
    {
        base.Init(modalType, cb, parms, overlay);

        Hide();
        Enter(false);


        _twirler = transform.Find("Hole").Find("TwirlerUI").GetComponent<CanvasImageAnimation>();
        _twirler.Init("HSTwirler");
        _twirler.Play();
    }
}
