/*
 * Animates the mask's maskSize rectangle linearly towards targetRect with DOTween, then raises
 * OnComplete. Start takes the mask from this object when none is set, and each play starts a new
 * tween from the current size.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class SpriteMaskTweener : MonoBehaviour
{
    public float tweenTime = 1f;
    public float tweenDelay = 0f;
    public SpriteTextureRectMaskRotation mask;
    public Rect targetRect;
    public UnityEvent OnComplete = new UnityEvent();

    void Start()
    {
        if (mask == null)
        {
            mask = GetComponent<SpriteTextureRectMaskRotation>();
        }
    }

    public void play()
    {
        DG.Tweening.DOTween.To(getMaskRect, setMaskRect, targetRect, tweenTime).SetDelay(tweenDelay).SetEase(DG.Tweening.Ease.Linear).OnComplete(() =>
        {
            OnComplete.Invoke();
        });

    }

    /// <summary>
    /// Works like play() but takes the given duration and ease; tweenDelay still applies.
    /// </summary>
    public void play(float time, DG.Tweening.Ease e = DG.Tweening.Ease.Linear)
    {
        DG.Tweening.DOTween.To(getMaskRect, setMaskRect, targetRect, time).SetDelay(tweenDelay).SetEase(e).OnComplete(() =>
        {
            OnComplete.Invoke();
        });

    }

    Rect getMaskRect()
    {
        return mask.maskSize;
    }

    void setMaskRect(Rect rect)
    {
        mask.maskSize = rect;
    }
}
