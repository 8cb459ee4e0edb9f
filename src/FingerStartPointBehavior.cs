/*
 * Marker that shrinks and fades out when pressed, and grows and fades back in when released; Init
 * must run first to record the full scale and the renderer.
 */
using DG.Tweening;
using UnityEngine;

public class FingerStartPointBehavior : KTBehavior
{
  private Vector3 _originalScale;
  private SpriteRenderer _spriteRenderer;
  private string _startTag;
  private float _effectTime = 0.5f;

  public void Init()
  {
    _startTag = Routines.GetTag(this, "finger");
    _originalScale = transform.localScale;
    _spriteRenderer = GetComponent<SpriteRenderer>();
  }

  public void OnPress()
  {
    transform.DOScale(Vector3.zero, _effectTime / 2).SetEase(Ease.InBack).SetId(_startTag);
    _spriteRenderer.DOFade(0, _effectTime);
  }

  public void OnRelease()
  {
    transform.DOScale(_originalScale, _effectTime).SetEase(Ease.OutBack).SetId(_startTag);
    _spriteRenderer.DOFade(1, _effectTime);
  }
}
