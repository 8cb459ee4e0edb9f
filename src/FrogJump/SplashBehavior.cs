/*
 * A LoopingSprite subtype that adds no members or behaviour of its own.
 */
using DG.Tweening;
using MEC;
using UnityEngine;

namespace FrogJump
{
    public class SplashBehavior : LoopingSprite
    {

    }
}
