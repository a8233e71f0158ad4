/*
 * Runs a serving step that moves the mixture from a big bowl into four little bowls, one spoonful
 * per drag. Comeout slides the bowl and spoon in and records the spoon's rest positions when the
 * slide ends. Each drag start shows mixture on the spoon. Each drop moves the spoon above the
 * first little bowl that is still inactive and fills that bowl. The spoon then returns to its rest
 * position and can be dragged again. The fourth fill hides the big bowl's mixture, slides the
 * tools out and shows the next button, which calls goStep("8_7").
 */
using UnityEngine;
using DG.Tweening;

public class Step8_6 : StepBase
{
	public GameObject bowl;
	public GameObject spoon;
	public GameObject mixInSpoon;

	public GameObject mixInLittleBowl1;
	public GameObject mixInLittleBowl2;
	public GameObject mixInLittleBowl3;
	public GameObject mixInLittleBowl4;
	public GameObject mixInBigBowl;

	/// <summary>
	/// Rest positions for the spoon (world) and its mixture (local); they are captured after the
	/// slide-in and used to restore both after each spoonful.
	/// </summary>
	Vector3 mixInSpoonOriPos=Vector3.zero;
	Vector3 spoonOriPos = Vector3.zero;
	// Use this for initialization
	void Start ()
	{
		base.Start ();
		spoon.GetComponent<SpriteDrag> ().OnEndDragAction += OnDragEndAction;
		spoon.GetComponent<SpriteDrag> ().OnBeginDragAction += OnDragBeginAction;
	}

	protected override void Comeout ()
	{
		_nextButtonClick+=nextButtonClick;
		UIManager.instance.LockScreen (2f);
		AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Tools slide in and out.mp3"));
		bowl.transform.DOBlendableMoveBy (new Vector3 (-4, 0, 0), 1f);
		spoon.transform.DOBlendableMoveBy (new Vector3 (-4, 0, 0), 1f).OnComplete (delegate() {
			// Recorded in OnComplete so that the rest positions are the slid-in positions rather
			// than the off-screen start.
			mixInSpoonOriPos = mixInSpoon.transform.localPosition;
			spoonOriPos=spoon.transform.position;
			FingerScript.doUpdownFinger (finger.transform, spoon.transform.position);
			Debug.Log("mixInSpoonOriPos: "+mixInSpoonOriPos);
			Debug.Log("spoonOriPos: "+spoonOriPos);
			enableDrag (spoon);
		});
		

	}

	protected override void ResetOriData (GameObject go)
	{
		base.ResetOriData (go);
	}

	void OnDragBeginAction (SpriteDrag spriteDrag)
	{
		mixInSpoon.SetActive(true);
	}
	void OnDragEndAction (SpriteDrag spriteDrag)
	{
		Debug.Log ("OnDragEndAction: " + spriteDrag.gameObject.name);
		switch (spriteDrag.gameObject.name) {
		case "Spoon":
			spoonAction ();
			// Drag stays off while the spoon pours; ingredientsInSpoonAction turns it back on
			// after the return move.
			spriteDrag.enabled = false;
			FingerScript.HideFinger (finger);
			break;
		default:
			break;
		}
	}

	void spoonAction ()
	{			
		Sequence mySequence = DOTween.Sequence ();
		float posX=0f;
		float posY=0f;
		// Picks the first little bowl still inactive, e.g. with bowls 1 and 2 filled the spoon
		// goes to bowl 3; if all four are active, posX and posY stay 0 and the target is (0, 1,
		// 0).
		if (!mixInLittleBowl1.active) {
			posX=mixInLittleBowl1.transform.position.x;
			posY=mixInLittleBowl1.transform.position.y;
		}else if(!mixInLittleBowl2.active){
			posX=mixInLittleBowl2.transform.position.x;
			posY=mixInLittleBowl2.transform.position.y;
		}else if(!mixInLittleBowl3.active){
			posX=mixInLittleBowl3.transform.position.x;
			posY=mixInLittleBowl3.transform.position.y;
		}else if(!mixInLittleBowl4.active){
			posX=mixInLittleBowl4.transform.position.x;
			posY=mixInLittleBowl4.transform.position.y;
			// The big bowl's mixture is hidden as the last spoonful is taken.
			mixInBigBowl.SetActive(false);
		}
		mySequence.Append (spoon.transform.DOMove (new Vector3 (posX, posY+1, 0), 1f));
		mySequence.AppendCallback (() => {							
			mixInSpoonAction (spoon);
		});		
	}

	void ingredientsInSpoonAction (GameObject ingInBowl,bool endAction = false)
	{
		// Only an inactive bowl is filled; an already active bowl leaves the spoon where it is.
		if (!ingInBowl.active) {
			AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Pouring sauce.mp3"));
			string[] voiceOvers={
				"Wow you are very talented.mp3",
				"Nice.mp3",
				"Good job.mp3",
				"Sweet.mp3"
			};
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voiceOvers));
			ingInBowl.SetActive (true);
			mixInSpoon.SetActive(false);
			mixInSpoon.transform.localPosition=mixInSpoonOriPos;
			spoon.transform.DOMove(spoonOriPos,1f).OnComplete(delegate() {
				spoon.GetComponent<SpriteDrag> ().enabled = true;
				// endAction is true only for the fourth bowl, so the tools exit and the next
				// button appears once, after the last return move.
				if (endAction) {
					allActionEnd();
					showNextButton();
				}
			});
			
		}
	}

	void mixInSpoonAction (GameObject pSpoon)
	{
		// Uses the same order as spoonAction, so the bowl that gets filled is the one the spoon
		// moved to.
		if (!mixInLittleBowl1.active) {					
			ingredientsInSpoonAction (mixInLittleBowl1);
		}else if (!mixInLittleBowl2.active) {					
			ingredientsInSpoonAction (mixInLittleBowl2);
		}else if (!mixInLittleBowl3.active) {					
			ingredientsInSpoonAction (mixInLittleBowl3);
		}else if (!mixInLittleBowl4.active) {					
			ingredientsInSpoonAction (mixInLittleBowl4,true);
		}
	}


	void allActionEnd ()
	{
		// Reverses Comeout's -4 slide.
		bowl.transform.DOBlendableMoveBy (new Vector3 (4, 0, 0), 1f);
		spoon.transform.DOBlendableMoveBy (new Vector3 (4, 0, 0), 1f);
	}

	protected virtual void nextButtonClick ()
	{
		goStep ("8_7");
	}
}
