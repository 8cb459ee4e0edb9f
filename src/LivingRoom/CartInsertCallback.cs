/*
 * Defines the UnityEvent type that passes a game cartridge and its insert animation to listeners.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using MEC;

namespace LivingRoom
{
    public class CartInsertCallback : UnityEvent< GameCartridge, CartInsertAnimation > {};
}
