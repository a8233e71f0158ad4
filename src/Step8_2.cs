/*
 * Runs a two-part cooking step where the butter is handled first and the salt second. Comeout
 * slides the salt and butter in by -4 on x and makes only the butter draggable. Dropping the
 * butter moves it above the bowl and makes it touchable. Each OnClickSingle call for "Butter" cuts
 * one slice, and the fourth cut hides the butter and makes the salt draggable. Dropping the salt
 * plays a pour sequence, slides the salt out and then calls goStep("8_4").
 */
using UnityEngine;
using DG.Tweening;

public class Step8_2 : StepBase
{
	public GameObject bowl;
	public GameObject salt;
	public GameObject butter;

	public GameObject saltInBowl;
    
	/// <summary>
	/// Count of butter cuts since Comeout reset it; values 1 to 4 select the BotterInBowl1..4 child
	/// and the butter2..5 sprite.
	/// </summary>
	int butterCuts;

	// Use this for initialization
	void Start ()
	{
		base.Start ();
		// Both drop events go to one handler that branches on the object name, so the scene
		// objects must be named exactly "Butter" and "Salt".
		salt.GetComponent<SpriteDrag> ().OnEndDragAction += OnDragEndAction;
		butter.GetComponent<SpriteDrag> ().OnEndDragAction += OnDragEndAction;
	}

	protected override void Comeout ()
	{
		// Reset here so that re-entering the step starts again from the first slice.
		butterCuts = 0;
		AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Tools slide in and out.mp3"));
		AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath ("Try automatic food mixer to mix your food even quicker.mp3"));
		salt.transform.DOBlendableMoveBy (new Vector3 (-4, 0, 0), 1f);
		// Only the butter is enabled when the slide ends; the salt stays undraggable until
		// cutButter reaches four cuts, which enforces the butter-then-salt order.
		butter.transform.DOBlendableMoveBy (new Vector3 (-4, 0, 0), 1f).OnComplete (delegate() {
			enableDrag (butter);
			FingerScript.doJumpFinger (finger.transform, butter.transform.TransformPoint (Vector3.zero), bowl.transform.position + new Vector3 (0, 1f, 0), 1.4f);
		});


	}

	protected override void ResetOriData (GameObject go)
	{
		base.ResetOriData (go);
		// Leaves both tools inert until Comeout's slide-in callback and cutButter enable them.
		disableDrag (butter);
		disableTouch (butter);
		disableDrag (salt);
	}
	// Update is called once per frame
	void Update ()
	{

	}

	public void OnClickSingle (GameObject go)
	{
		switch (go.name) {
		case "Butter":
			cutButter ();
			FingerScript.HideFinger (finger);
			break;

		default:
			break;
		}
	}

	void OnDragEndAction (SpriteDrag spriteDrag)
	{
		Debug.Log ("OnDragEndAction: " + spriteDrag.gameObject.name);
		switch (spriteDrag.gameObject.name) {
		case "Butter":
			butterAction ();
			// Disabling the SpriteDrag after a drop stops the butter from being dragged and
			// dropped a second time.
			spriteDrag.enabled = false;
			FingerScript.HideFinger (finger);
			break;
		case "Salt":
			saltAction ();
			spriteDrag.enabled = false;
			FingerScript.HideFinger (finger);
			break;
		default:
			break;
		}
	}

	void butterAction ()
	{
		// The target is offset from the bowl, e.g. a bowl at (0, 0) puts the butter at (1, 2, 0);
		// touch is enabled only after the move finishes, so early taps cannot cut.
		butter.transform.DOMove (new Vector3 (bowl.transform.position.x + 1, bowl.transform.position.y + 2, 0), 1f).OnComplete (delegate() {
			butter.GetComponent<SpriteTouch> ().enabled = true;
			FingerScript.doUpdownFinger (finger.transform, butter.transform.TransformPoint (Vector3.zero));
		});
	
	}


	void cutButter ()
	{
		AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Click button.mp3"));
		butterCuts++;
		// Worked example: the first cut makes butterCuts 1, loads butter2.png and shows
		// BotterInBowl1; the fourth cut loads butter5.png and shows BotterInBowl4.
		butter.GetComponent<DynamicAsset> ().url = "icecream_cut/3/butter" + (butterCuts + 1) + ".png";
		bowl.transform.Find ("BotterInBowl" + butterCuts).gameObject.SetActive (true);

		// From the fourth cut on, the butter is hidden and the salt takes over with its own finger
		// hint.
		if (butterCuts >= 4) {
			butter.SetActive (false);
			enableDrag (salt);
			FingerScript.doJumpFinger (finger.transform, salt.transform.TransformPoint (Vector3.zero), bowl.transform.position + new Vector3 (0, 1f, 0), 1.4f);
			AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath ("Good job.mp3"));
		}
	}

	void saltAction ()
	{
		// Steps run in order: move above saltInBowl, flip 180 degrees, start the pour particles,
		// shake, show the salt in the bowl, pause, then restore and exit.
		Sequence mySequence = DOTween.Sequence ();

		mySequence.Append (salt.transform.DOMove (new Vector3 (saltInBowl.transform.position.x, saltInBowl.transform.position.y + 3, 0), 1f));
		mySequence.Append (salt.transform.DORotate (new Vector3 (0, 0, 180), 1f));
		mySequence.AppendCallback (() => {
			salt.transform.Find("PourSalt").gameObject.SetActive(true);
			salt.transform.Find("PourSalt").GetComponent<Particle2DSystem>().Play();
			AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Salt shaker.mp3"));
		});
		mySequence.Append (salt.transform.DOShakePosition (1f, new Vector3 (0.5f, 0, 0), 6));
		mySequence.AppendCallback (() => {
			saltInBowl.SetActive(true);
			salt.transform.Find("PourSalt").GetComponent<Particle2DSystem>().Stop();
			salt.transform.Find("PourSalt").gameObject.SetActive(false);
		});
		mySequence.AppendInterval (0.5f);
		mySequence.AppendCallback (() => {
			// A duration of 0 snaps the rotation back at once before the exit slide.
			salt.transform.DORotate (new Vector3 (0, 0, 0), 0);
			AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath ("Nice.mp3"));
			// The next step is requested only after the exit tween completes.
			salt.transform.DOMoveX (exitPositionX, exitTime).OnComplete (delegate() {
				goStep ("8_4");
			});
		});
	}
}
