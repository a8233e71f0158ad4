/*
 * Animates the mask's maskSize from its current value to targetRect, linearly or with a chosen
 * ease, after tweenDelay, then raises OnComplete.
 */
using UnityEngine;
using DG.Tweening;

using UnityEngine.Events;

public class SpriteTextureRectMaskTweener : MonoBehaviour {
	public Rect targetRect;
	public float tweenTime = 1;
	public float tweenDelay = 0;

	public SpriteTextureRectMaskRotation mask;

	public UnityEvent OnComplete = new UnityEvent();


	void Start() {
		// Falls back to a mask on the same object; play needs one, because the getter and setter
		// read it on every tween step.
		if (mask == null)
			mask = GetComponent<SpriteTextureRectMaskRotation>();
	}

	public void play()
	{
		DOTween.To(getMaskRect, setMaskRect, targetRect, tweenTime).SetDelay(tweenDelay).SetEase(Ease.Linear)
				.OnComplete(() =>
				{
					OnComplete.Invoke();
				});
	}

	public void play(float time,Ease e = Ease.Linear)
	{
		DOTween.To(getMaskRect, setMaskRect, targetRect, time).SetDelay(tweenDelay).SetEase(e)
				.OnComplete(() =>
				{
					OnComplete.Invoke();
				});
	}

	private Rect getMaskRect(){
		return mask.maskSize;
	}
	private void setMaskRect(Rect rect){
		mask.maskSize = rect;
	}


}
