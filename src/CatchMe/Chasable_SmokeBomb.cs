/*
 * Chasable that hops between random screen corners by shrinking out, jumping and growing back. It
 * hops every 1.25 s while idle and every 4.25 s while active. When the finger comes within one
 * world unit and a bomb is armed, ThrowSmokeBomb scatters fifteen fading clones while the real dot
 * fades in at a new corner. Only then can the level be won. The corner loop and the throw share
 * _moveTag, so starting either stops the other. Every decoy is kept in _decoys so that reset and
 * cleanup can destroy leftovers.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using MEC;

namespace CatchMe
{
  public class Chasable_SmokeBomb : Chasable_Debug
  {
    #region Variables

    private ChasableUtils utils = new ChasableUtils();
    private string _moveTag, _decoyTag;
    private Vector3 _dotFullScale;
    private bool _canThrowSmokeBomb = true;
    private ScreenCorner _lastCorner;
    private List<Transform> _decoys; // All the decoys currently present. 

    #endregion

    // ================================================================================

    #region Corners

    private Vector3 GetRandomCornerPosition()
    {
      bool tryAgain = true;

      ScreenCorner corner = ScreenCorner.NE;
      while (tryAgain)
      {
        corner = EnumUtils.GetRandomEnum<ScreenCorner>();
        // Rerolls until the corner differs from the previous one, so each hop really moves; the
        // first call also excludes the enum's default value, which _lastCorner starts with.
        tryAgain = corner == _lastCorner;
      }

      _lastCorner = corner;

      return utils.GetCorner(corner, Random.Range(0.9f, 0.7f));
    }

    #endregion

    // ================================================================================

    #region Start

    public override void OnStartLevel()
    {
      ResetDecoys();
      base.OnStartLevel();
      utils.Init();

      _moveTag = Routines.GetTag(this, "move");
      _decoyTag = Routines.GetTag(this, "decoy");
      _dotFullScale = _dot.localScale;

      utils.Init();
      // In this class only ThrowSmokeBomb turns winning back on, so the level cannot be won before
      // a bomb is thrown.
      SetCanWinLevel(false);
    }

    private void StartMoving(float delay, float initialDelay = 0f)
    {
      Routines.Kill(_moveTag);
      Timing.RunCoroutine(RandomMoveRoutine(delay, initialDelay), _moveTag);
    }

    private void ResetDecoys()
    {
      Routines.Kill(_decoyTag);
      if (_decoys != null)
      {
        for (int i = _decoys.Count - 1; i >= 0; i--)
        {
          // Decoys destroyed at the end of a throw stay in the list and compare equal to null
          // under Unity's object equality, so they are skipped here.
          if (_decoys[i] != null)
          {
            GameObject.Destroy(_decoys[i].gameObject);
          }
        }
      }

      _decoys = new List<Transform>();
    }

    private IEnumerator<float> RandomMoveRoutine(float delayBetweenMoves, float delay = 0f)
    {
      yield return Timing.WaitForSeconds(delay);

      float animTime = 0.25f;
      _dot.DORotate(Vector3.zero, animTime).SetEase(Ease.OutCubic).SetId(_moveTag);
      _dot.DOScale(_dotFullScale, animTime).SetEase(Ease.OutBack).SetId(_moveTag);
      _renderer.DOColor(Color.white, animTime).SetId(_moveTag);
      while (true)
      {
        Vector3 cornerPos = GetRandomCornerPosition();
        _dot.DORotate(new Vector3(0, 0, Random.Range(-720, 720)), animTime).SetEase(Ease.Linear).SetId(_moveTag);
        _dot.DOScale(Vector3.zero, animTime).SetEase(Ease.InBack).SetId(_moveTag);
        yield return Timing.WaitForSeconds(animTime);

        // Teleports while scaled to zero, so the jump is not seen.
        _dot.position = cornerPos;

        _dot.DORotate(Vector3.zero, animTime).SetEase(Ease.OutCubic).SetId(_moveTag);
        _dot.DOScale(_dotFullScale, animTime).SetEase(Ease.OutBack).SetId(_moveTag);

        yield return Timing.WaitForSeconds(delayBetweenMoves);        
      }
    }

    public override void OnReset()
    {
      ResetDecoys();
      Routines.Kill(_moveTag);
      base.OnReset();
    }

    public override void StartIdle()
    {
      StartMoving(1f);
      base.StartIdle();
    }

    public override void StartActive(Vector2 percent)
    {
      StartMoving(4f);
      base.StartActive(percent);
    }

    private void SneakToNewCorner()
    {
      // Starts transparent and fades in with InQuint, so the dot stays almost invisible for most
      // of the 1.5 s move; on arrival the corner loop resumes after 4 s and a new bomb is armed.
      _renderer.color = new Color(1, 1, 1, 0);
      _renderer.DOColor(Color.white, 1.5f).SetId(_moveTag).SetEase(Ease.InQuint);
      _dot.DOMove(GetRandomCornerPosition(), 1.5f).SetEase(Ease.OutCubic).SetId(_moveTag).OnComplete(() =>
      {
        StartMoving(4f, 4f);
        _canThrowSmokeBomb = true;
        print("CAN THROW");
      });
    }

    #endregion

    // ================================================================================

    #region Smoke Bomb

    private IEnumerator<float> ThrowSmokeBomb()
    {
      SetCanWinLevel(false);
      _canThrowSmokeBomb = false;
      // A list of its own, so the end of this routine destroys exactly the clones it made.
      List<Transform> theseDecoys = new List<Transform>();
      int numDecoys = 15;
      for (int i = 0; i < numDecoys; i++)
      {
        Transform decoy = (Object.Instantiate(_dot) as Transform);
        TransformUtils.PasteData(_dot, decoy);
        Vector3 offset = VectorUtils.GetUnitCirclePosition(Random.Range(0, 360)) * Random.value;
        Vector3 endPos = decoy.position + offset;
        _decoys.Add(decoy);
        theseDecoys.Add(decoy);
        decoy.DOMove(endPos, Random.Range(0.25f, 0.75f)).SetEase(Ease.OutCubic).SetId(_decoyTag).OnComplete(() =>
        {
          SpriteRenderer renderer = decoy.Find("Sprite").GetComponent<SpriteRenderer>();
          renderer.DOColor(new Color(1, 1, 1, 0), Random.value * 0.5f).SetId(_decoyTag).SetDelay(0.5f);
        });
      }

      SneakToNewCorner();

      float totalWaitTime = 1.25f;
      yield return Timing.WaitForSeconds(totalWaitTime * 0.5f);
      // Winning turns on halfway through the 1.25 s, after 0.625 s, while the decoys still cover
      // the screen.
      SetCanWinLevel(true);
      yield return Timing.WaitForSeconds(totalWaitTime * 0.5f);

      for (int i = theseDecoys.Count - 1; i >= 0; i--)
      {
        GameObject.Destroy(theseDecoys[i].gameObject);
      }
    }

    public override void CleanUp()
    {
      ResetDecoys();
      base.CleanUp();
    }

    public override void Active_Update(Vector2 position)
    {
      float dist = utils.DistFromDot(_mainCamera, position, _dot);
      if (dist < 1f && _canThrowSmokeBomb)
      {
        Routines.Kill(_moveTag);
        Timing.RunCoroutine(ThrowSmokeBomb(), _moveTag);
      }

      base.StartActive(position);
    }

    #endregion
  }
}
