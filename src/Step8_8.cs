/*
 * Pours the four colored mixes into a mold and stirs them into one color. Step8_7 first calls
 * showBowl to load its four mix images, and Comeout sets the mold's blended image from the ice
 * cream name before sliding in the first bowl. Dropping each bowl runs littleBowlAction, which
 * tips the bowl over the mold. The bowl's mix sprite is detached into mixInBowls and left there,
 * and the next bowl comes in. After the fourth bowl the spoon arrives. While the spoon is held in,
 * mix runs every 0.1 seconds, fading the bowl sprites out and the mold image in, and awards stars
 * as stirring time builds up.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class Step8_8 : StepBase
{
	public GameObject mixInMold;
	public GameObject spoon;
	public GameObject mold;

	private int bowlIndex;
	private GameObject curBowl;
	private bool spoonInBowl;
	/// <summary>
	/// Total stirring time in seconds. It only grows while mix is repeating, so stirring can pause
	/// and resume.
	/// </summary>
	private float time;
	private float deltaTime = 0.1f;
	private string newIcecreamName = "milkyway";
	/// <summary>
	/// Mix sprites detached from the bowls, indexed by bowlIndex - 1; mix expects all four slots to
	/// be filled.
	/// </summary>
	private GameObject[] mixInBowls = new GameObject[4];
	/// <summary>
	/// Stirring time at which bowl sprites reach alpha 0 and the mold image reaches alpha 1.
	/// </summary>
	private float maxTime = 16f;
	void Start ()
	{
		base.Start ();
		spoon.GetComponent<SpriteDrag> ().OnBeginDragAction += OnDragBeginAction;
		spoon.GetComponent<SpriteDrag> ().OnDragAction += OnDragAction;
		spoon.GetComponent<SpriteDrag> ().OnEndDragAction += OnEndDragAction;
	}

	protected override void Comeout ()
	{
		_nextButtonClick += nextButtonClick;

		string result = GetComponentInParent<ClassicIceCream> ().newIcecreamName;
		if (result.Length > 0) {
			newIcecreamName = result;
		}
		mixInMold.GetComponent<DynamicAsset>().url = "icecream_cut/13-17/8-5/2/" + newIcecreamName + ".png";
		bowlAction ();
	}

	protected override void ResetOriData (GameObject go)
	{
		// Undoes the pours: each detached sprite goes back under its bowl on the "UI" sorting
		// layer at full alpha. The mold image is hidden at alpha 0, and nextStep returns to 1 so
		// stars can be awarded again.
		base.ResetOriData (go);
		bowlIndex = 0;
		time = 0f;
		nextStep = 1;
		for (int i = 0; i < 4; i++) {
			GameObject bowl = mixInBowls [i];
			if (bowl != null) {
				GameObject littleBowl = transform.Find ("LittleBowl" + (i + 1)).gameObject;
				bowl.transform.parent = littleBowl.transform;
				bowl.GetComponent<SpriteRenderer>().sortingLayerName = "UI";
				disableDrag(littleBowl);
				bowl.SetActive (true);
				if (bowl.GetComponent<SpriteRenderer> () != null) {
					bowl.GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 1);
				}
			}
		}
		mixInMold.SetActive (false);
		mixInMold.GetComponent<SpriteRenderer> ().enabled = true;
		mixInMold.GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 0);
	}
	void Update ()
	{
		
	}

	/// <summary>
	/// Loads each bowl's mix image from the paths collected in Step8_7; index i fills
	/// LittleBowl(i+1).
	/// </summary>
	public void showBowl(string[] pMakeResults){
		
		for (int i = 0; i < pMakeResults.Length; i++) {
			GameObject bowlObj = transform.Find ("LittleBowl" + (i + 1)+"/MixInLittleBowl").gameObject;
			DynamicAsset dynamicAsset = bowlObj.GetComponent<DynamicAsset> ();
			dynamicAsset.url = pMakeResults [i];
			dynamicAsset.LoadSprite ();
		}
	}

	/// <summary>
	/// Advances bowlIndex and slides only the remaining bowls, because earlier ones have already
	/// left via DOMoveX. After 1 second the current bowl becomes draggable, with a finger hint
	/// pointing at the mold. On the second call, for example, LittleBowl2 to LittleBowl4 move by
	/// -2.5.
	/// </summary>
	void bowlAction(){
		AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Tools slide in and out.mp3"));
		bowlIndex++;
		float moveStep = -5.48f;
		if (bowlIndex == 1) {
			moveStep = -5.48f;
		} else {
			moveStep = -2.5f;
		}

		for (int i = bowlIndex-1; i < 4; i++) {
			GameObject littleBowl = transform.Find ("LittleBowl" + (i + 1)).gameObject;
			littleBowl.transform.DOBlendableMoveBy (new Vector3 (moveStep, 0, 0), 1f);
			littleBowl.GetComponent<SpriteDrag>().enabled = false;
			// Assignment rather than += keeps repeated calls from stacking handlers.
			littleBowl.GetComponent<SpriteDrag> ().OnEndDragAction = OnEndDragAction;

		}
		curBowl = transform.Find ("LittleBowl" + (bowlIndex)).gameObject;
		ScheduleManager.Schedule (() => {
			enableDrag(curBowl);
			FingerScript.doJumpFinger(finger.transform,curBowl.transform.position,mold.transform.position,1.4f);
		},1);
	}

	public void OnClickSingle(GameObject go){
		Debug.Log("go.name: " + go.name);
		switch (go.name) {
		case "Spoon":
			break;
		default:
			break;
		}
	}

	public void OnManualSpoonBegin(){
		Debug.Log("OnManualSpoonBegin");
		spoonInBowl = true;
		spoon.GetComponent<DynamicAsset> ().url = "icecream_cut/13-17/8-5/spoon2.png";
		AudioManager.Instance.PlayMusic (AudioPathManager.Instance.GetSoundPath ("Liquid mixing.mp3"));
		// Starts mix immediately and repeats it every deltaTime seconds until OnManualSpoonEnd
		// cancels it.
		InvokeRepeating ("mix", 0, deltaTime);
	}

	public void OnManualSpoonEnd(){
		Debug.Log("OnManualSpoonEnd");
		spoonInBowl = false;
		spoon.GetComponent<DynamicAsset> ().url = "icecream_cut/13-17/8-5/spoon.png";
		AudioManager.Instance.StopMusicByPath (AudioPathManager.Instance.GetSoundPath ("Liquid mixing.mp3"));
		CancelInvoke ("mix");
	}

	void OnDragBeginAction(SpriteDrag spriteDrag){

		FingerScript.HideFinger(finger);
		switch (spriteDrag.gameObject.name) {
		case "Spoon":
			break;
		default:
			break;
		}
	}

	void OnDragAction(SpriteDrag spriteDrag){
		FingerScript.HideFinger(finger);
		switch (spriteDrag.gameObject.name) {
		case "Spoon":
			break;
		default:
			break;
		}
	}

	void OnEndDragAction(SpriteDrag spriteDrag){
		Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
		switch (spriteDrag.gameObject.name) {
		case "Spoon":
			FingerScript.HideFinger(finger);
			break;
		case "LittleBowl1":
		case "LittleBowl2":
		case "LittleBowl3":
		case "LittleBowl4":
			littleBowlAction (spriteDrag.gameObject);
			// Turns off the dropped bowl's drag so it cannot be poured twice.
			spriteDrag.enabled = false;
			FingerScript.HideFinger(finger);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Tips the current bowl over the mold at a random offset: x in [-1, 1] and y in [-0.5, 0.5].
	/// The same offset places the mix sprite on the mold with y mirrored, so each pour lands in a
	/// slightly different spot.
	/// </summary>
	void littleBowlAction(GameObject go){
		Sequence s = DOTween.Sequence ();
		Vector2 randomVec = new Vector2 (UnityEngine.Random.Range (-1f, 1f), UnityEngine.Random.Range (-0.5f, 0.5f));
		s.Append (curBowl.transform.DOMove (new Vector3 (mold.transform.position.x + randomVec.x, mold.transform.position.y + 2f, 0), 1f));
		s.Append (curBowl.transform.DORotate(new Vector3(0,0,90),0.5f));
		s.AppendCallback (() => {
			GameObject mixInBowl = curBowl.transform.Find("MixInLittleBowl").gameObject;
			// Unparenting keeps the mix sprite on the mold while the bowl slides away;
			// ResetOriData reattaches it.
			mixInBowl.transform.parent = null;
			mixInBowl.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
			mixInBowls[bowlIndex-1] = mixInBowl;
			mixInBowl.transform.DOMove (new Vector3 (mixInMold.transform.position.x + randomVec.x, mixInMold.transform.position.y - randomVec.y, 0), 0.1f).OnComplete (() => {
				AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Pouring sauce.mp3"));
				mixInBowl.transform.rotation = Quaternion.Euler(Vector3.zero);
				curBowl.transform.rotation = Quaternion.Euler(Vector3.zero);
				curBowl.transform.DOMoveX (exitPositionX, exitTime);
				// Bowls 1 to 3 bring the next bowl; the fourth brings the spoon instead.
				if (bowlIndex <= 3) {
					bowlAction ();
				} else {
					string[] voices = { "Wow you are very talented.mp3", "Nice.mp3", "Good job.mp3", "Sweet.mp3" };
					AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath(voices));
					spoonAction ();
				}
			});
		});
	}

	void spoonAction(){
		AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Tools slide in and out.mp3"));
		// Parks the spoon 0.66 right of the mold and 4 above it.
		spoon.transform.DOMove (new Vector3 (mold.transform.position.x + 0.66f, mold.transform.position.y + 2f + 2f, 0), 1f).OnComplete(()=>{
			FingerScript.doJumpFinger(finger.transform,spoon.transform.position,mold.transform.position,1.4f);
		});
	}

	/// <summary>
	/// One stirring tick. Bowl alpha is 1 - time/16 and mold alpha is time/16, so at 8 seconds both
	/// are 0.5. (int)(time/3) picks the stage: 3 seconds gives star 1, 6 gives star 2, 9 gives star
	/// 3, and 12 gives star 4, the next button and hidden bowl sprites. nextStep makes each stage
	/// fire only once across the many ticks inside its 3-second window.
	/// </summary>
	void mix(){
		time += deltaTime;
		Debug.Log ("mix time: " + time);
		for (int i = 0; i < 4; i++) {
			GameObject bowlImg = mixInBowls [i];
			if (bowlImg.GetComponent<SpriteRenderer> () != null) {
				bowlImg.GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 1 - time/maxTime);
			}
		}
		mixInMold.SetActive (true);
		mixInMold.GetComponent<SpriteRenderer> ().enabled = true;
		mixInMold.GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, time/maxTime);

		switch ((int)(time/3f)) {
		case 1:
			if (nextStep == 1) {
				showProgressStar (1);
				nextStep = 2;
			}
			break;
		case 2:
			if (nextStep == 2) {
				AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath("Keep stirring until its nice and smooth.mp3"));
				showProgressStar (2);
				nextStep = 3;
			}
			break;
		case 3:
			if (nextStep == 3) {
				showProgressStar (3);
				nextStep = 4;
			}
			break;
		case 4:
			if (nextStep == 4) {
				showProgressStar (4);
				showNextButton ();
				AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath("Great.mp3"));
				nextStep = 5;
				for (int i = 0; i < 4; i++) {
					GameObject bowlImg = mixInBowls [i];
					bowlImg.SetActive (false);
				}
			}
			break;
		default:
			break;
		}
	}
	private int nextStep = 1;


	/// <summary>
	/// Timed stirring: the spoon's ellipse motion runs while bowls fade out and the mold fades in
	/// over 16 seconds. A star is awarded every 4 seconds, and the fourth star stops the motion,
	/// sends the spoon out and shows the next button.
	/// </summary>
	void startMix(){
		spoon.transform.DOMove (new Vector3 (mold.transform.position.x + 0.66f, mold.transform.position.y + 1f, 0), 1f).OnComplete(()=>{
			spoon.GetComponent<DynamicAsset>().url = "icecream_cut/13-17/8-5/spoon2.png";
				spoon.GetComponent<EllipseLinearAction>().enabled = true;
			AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Liquid mixing.mp3"));
			float mixTime = 16f;
			for (int i = 0; i < 4; i++) {
				GameObject bowlImg = mixInBowls [i];
				bowlImg.GetComponent<SpriteRenderer>().DOFade (0, mixTime);
			}
			mixInMold.SetActive (true);
			// A zero-length fade sets alpha to 0 at once, so the fade-in starts from fully
			// transparent.
			mixInMold.GetComponent<SpriteRenderer> ().DOFade (0, 0);
			mixInMold.GetComponent<SpriteRenderer> ().DOFade (1, mixTime);
			Sequence s = DOTween.Sequence ();
			s.AppendInterval (mixTime / 4);
			s.AppendCallback (() => {
				showProgressStar (1);
			});

			s.AppendInterval (mixTime / 4);
			s.AppendCallback (() => {
				AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath("Keep stirring until its nice and smooth.mp3"));
				showProgressStar (2);
			});

			s.AppendInterval (mixTime / 4);
			s.AppendCallback (() => {
				showProgressStar (3);
			});

			s.AppendInterval (mixTime / 4);
			s.AppendCallback (() => {
					spoon.GetComponent<EllipseLinearAction>().enabled = false;
				showProgressStar (4);
				spoon.GetComponent<DynamicAsset>().url = "icecream_cut/13-17/8-5/spoon.png";
				spoon.transform.DOMoveX (exitPositionX, exitTime);
				showNextButton ();
				AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath("Great.mp3"));
			});
		});

		
	}


	protected virtual void nextButtonClick(){
		goStep ("8_10");
	}

}
