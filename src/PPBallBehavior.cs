/*
 * Drives the ball's glow sprite and hands the ball's 2D collisions to the controller. Init must
 * run before OnHitBall, because it finds the child named Glow and stores its alpha range.
 */
using TMPro;
using MEC;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PPBallBehavior : KTBehavior {
	SpriteRenderer _glow;
	string _glowTag;
	MinMax _glowAlphaRange;

	public void Init () {
		_glow = transform.Find("Glow").GetComponent<SpriteRenderer>();
		_glowAlphaRange = new MinMax(_glow.color.a * 0.1f, _glow.color.a);
	}

	public void OnCollisionEnter2D (Collision2D collision) {
		PPController.instance.OnBallCollision(collision);
	}

	public void OnHitBall (float percentPower) {
    float alpha = _glowAlphaRange.GetLerped(percentPower);
    _glow.DOFade(alpha, 0.25f).SetId(_glowTag);
    // This fade starts once the 0.25-second fade-up ends, so the glow peaks and then dies out over
    // two seconds.
    _glow.DOFade(0, 2).SetId(_glowTag).SetDelay(0.25f);
  }
}
