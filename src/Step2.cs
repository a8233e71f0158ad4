/*
 * Runs the flour-sifting step. On start it locks the screen and slides the griddle beside the
 * bowl, then brings in the flour bag and scoop and points a hint from the scoop to the griddle.
 * Dropping the scoop plays a move-and-tilt sequence that pours its flour into the griddle and
 * makes the griddle tappable. Tapping the griddle shakes it for two seconds while its flour fades
 * out and the bowl's flour fades in. GriddleActionEnd then clears the griddle, slides it out and
 * moves to step 3. Each handler switches off its own input, so every stage runs once.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Plugins.Options;

public class Step2 : StepBase 
{
	public GameObject griddle;
	public GameObject flourBag;
	public GameObject scoop;
	public GameObject flourInScoop;
	public GameObject bowl;
	public GameObject flourInBowl;

	public GameObject flourInGriddle;
	public GameObject flourOutGriddle;

	void Start()
	{
		base.Start ();

		AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"), 1, 0);

		AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Sieve the flour.mp3"), 1, 0);

		UIManager.instance.LockScreen(-1);

		// Griddle taps stay off until flourInScoopAction turns them back on, so the griddle can't
		// be shaken before the flour is poured.
		griddle.GetComponent<SpriteTouch>().enabled = false;

		// The screen unlocks once the griddle has moved, without waiting for the bag and scoop to
		// finish sliding in.
		griddle.transform.DOMoveX(bowl.transform.position.x + 0.35f, 1).OnComplete(() => 
		{
			flourBag.transform.DOBlendableMoveBy(new Vector3(-3, 0, 0), 1);
			scoop.transform.DOBlendableMoveBy(new Vector3(-3, 0, 0), 1).OnComplete(() => 
			{
				FingerScript.doJumpFinger(finger.transform, scoop.transform.TransformPoint(Vector3.zero), griddle.transform.position, 1.4f);
			});
			UIManager.instance.UnlockScreen();
		});

		scoop.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
	}

	void Update()
	{
	
	}

	public void OnClickSingle(GameObject go)
	{
		switch(go.name)
		{
			case "Griddle":
				griddleAction();
				disableTouch(griddle);
				FingerScript.HideFinger(finger);
				break;
		}
	}

	void OnDragEndAction(SpriteDrag spriteDrag)
	{
		Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);

		switch(spriteDrag.gameObject.name)
		{
		case "Scoop":
			scoopAction();
			spriteDrag.enabled = false;
			FingerScript.HideFinger(finger);
			break;
		}
	}

	void scoopAction()
	{
		// Moves the scoop to x = griddle.x + half the collider width - 0.3 and y = griddle.y + 1;
		// a 2-unit collider gives x = griddle.x + 0.7. It then tilts 45 degrees with a spoon sound
		// and pours.
		DOTween.Sequence()
			.Append(scoop.transform.DOMove(new Vector3(griddle.transform.position.x + scoop.GetComponent<BoxCollider2D>().size.x / 2 - 0.3f, griddle.transform.position.y + 1, 0), 1))
				.Append(scoop.transform.DORotate(new Vector3(0, 0, 45), 1).OnStart(()=> 
				{
					AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Spoon.mp3"), 1, 0);
				}))
					.AppendCallback(()=> 
				{
					flourInScoopAction(scoop);
				});
	}

	void flourInScoopAction(GameObject pScoop)
	{
		Debug.Log("flourInScoopAction");
		// The +3 move undoes the bag's -3 entry. The scoop's +8 leaves it 5 units right of where
		// it started.
		flourBag.transform.DOBlendableMoveBy(new Vector3(3, 0, 0), 1).OnComplete(()=> 
		{
			griddle.GetComponent<SpriteTouch>().enabled = true;
			FingerScript.doUpdownFinger(finger.transform, griddle.transform.TransformPoint(Vector3.zero));
		});
		scoop.transform.DOBlendableMoveBy(new Vector3(8, 0, 0), 1);

		flourInScoop.SetActive(false);
		flourInGriddle.SetActive(true);

		AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pour Cereal.mp3"), 1f, 0);
		AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great.mp3"), 1, 0);
	}

	/// <summary>
	/// This method is called by name from griddleAction's Invoke, so renaming it breaks that
	/// string.
	/// </summary>
	void GriddleActionEnd()
	{
		griddle.GetComponent<EllipseLinearAction>().enabled = false;
		// Sets alpha to zero rather than deactivating, which hides the griddle flour that was
		// faded to half.
		flourInGriddle.GetComponent<SpriteRenderer>().color = new Color(1,1,1,0);
		flourOutGriddle.SetActive(false);

		griddle.transform.DOMoveX(exitPositionX, exitTime).OnComplete(() => 
		{
			goStep(3);
		});

		AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Well done.mp3"), 1, 0);
	}

	void griddleAction()
	{
		AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Shake bowl.mp3"), 1f, 0);

		griddle.GetComponent<EllipseLinearAction>().enabled = true;
		// The 2 s fades match the 2 s Invoke delay, so both fades end as GriddleActionEnd runs.
		flourInGriddle.GetComponent<SpriteRenderer>().DOFade(0.5f, 2);
		flourInBowl.SetActive(true);
		// Alpha is reset to 0 first, so the bowl flour fades in from invisible.
		flourInBowl.GetComponent<SpriteRenderer>().color = new Color(1,1,1,0);
		flourInBowl.GetComponent<SpriteRenderer>().DOFade(1, 2);

		flourOutGriddle.SetActive(true);

		Invoke("GriddleActionEnd", 2);
	}
}
