/*
 * Makes the object hover around its starting local position, tweening to a small random offset
 * after a random pause and chaining the next move on completion.
 */
using UnityEngine;
using DG.Tweening;

public class BeeBuzz : KTBehavior
{
    Vector3 originalPos;

    string _tag;

    void Start()
    {
        originalPos = transform.localPosition;
        _tag = Routines.GetTag(this, "beebuzz");
        Move();
    }
    public void Move()
    {
        // The offset is scaled by 0.05 times a random value, so it stays small.
        Vector3 movement = VectorUtils.GetRandomDirections(new Vector3(1, 0.2f, 0)) * 0.05f * Random.value;
        transform.DOLocalMove(originalPos + movement, Random.value * 0.5f).SetEase(Ease.OutQuart).SetDelay(Random.value * 0.5f).OnComplete(Move).SetId(_tag);

    }
}
