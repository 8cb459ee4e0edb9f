/*
 * Shows the score card. Init must run first to find the ScoreText child and build a tween tag.
 * Show then writes the text, eases the card to its local origin over one second and starts the
 * RestartText blinking.
 */
using DG.Tweening;
using UnityEngine;

public class ScoreCardManager : SingletonKTBehavior<ScoreCardManager>
{
    public void Init()
    {
        this._scoreText = base.transform.Find("ScoreText").GetComponent<TMPro.TextMeshPro>();
        this._tag = Routines.GetTag(this, "scoreCard");
    }

    public void Show(string scoreText)
    {
        this._scoreText.text = scoreText;
        base.transform.DOLocalMove(Vector3.zero, 1f, false).SetEase(Ease.OutBack).SetId(this._tag);

        base.transform.Find("RestartText").GetComponent<BlinkingText>().Init();
    }

    private TMPro.TextMeshPro _scoreText;
    private string _tag;
}
