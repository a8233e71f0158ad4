/*
 * Runs the mixing step with two spoons: spoon1, a mixing machine that may be locked behind a video
 * unlock, and spoon2, a manual spoon. Comeout tries to lock spoon1 and slides both spoons in. A
 * locked spoon1 takes taps instead of drags, and a tap turns dragging on once IapManager reports
 * the right. Starting a drag on either spoon slides the other one away. The public begin and end
 * methods start and cancel a repeating mix call. Mixing time adds up over these calls, and every 4
 * seconds advances the mixture sprite and a star. At 16 seconds the next button appears, and
 * pressing it calls goStep("8_6").
 */
using UnityEngine;
using DG.Tweening;

public class Step8_4 : StepBase
{
	public GameObject bowl;
	public GameObject spoon1;
	public GameObject spoon2;
	public GameObject mixtureInBowl;

	/// <summary>
	/// time holds the accumulated mixing seconds and is reset only in Comeout, so pausing and
	/// resuming keeps progress; deltaTime is both the repeat interval and the amount added per mix
	/// call.
	/// </summary>
	bool spoonInBowl;
	float time;
	float deltaTime = 0.1f;

	/// <summary>
	/// The stage mix will run next; each stage checks it and then advances it, so each stage's
	/// effects run once.
	/// </summary>
	int nextStep = 1;
	// Use this for initialization
	void Start ()
	{
		base.Start ();
		// All three drag events of both spoons go to shared handlers that branch on the names
		// "Spoon1" and "Spoon2".
		spoon1.GetComponent<SpriteDrag> ().OnEndDragAction += OnDragEndAction;
		spoon1.GetComponent<SpriteDrag> ().OnDragAction += OnDragAction;
		spoon1.GetComponent<SpriteDrag> ().OnBeginDragAction += OnDragBeginAction;
		spoon2.GetComponent<SpriteDrag> ().OnEndDragAction += OnDragEndAction;
		spoon2.GetComponent<SpriteDrag> ().OnDragAction += OnDragAction;
		spoon2.GetComponent<SpriteDrag> ().OnBeginDragAction += OnDragBeginAction;
	}

	bool lockItem (GameObject go, ItemType type, int idx)
	{
		// Reuses the existing click handler or adds one, then points its click callback at
		// OnClickSingle.
		SpriteTouchClickHandle touchHandler = go.transform.GetComponent<SpriteTouchClickHandle> ();
		if (touchHandler == null) {
			touchHandler = go.AddComponent<SpriteTouchClickHandle> ();
		}
		Transform canvasLock = GameObject.Find ("Canvas/ShopCanvas").transform;

		touchHandler.popCanvas = canvasLock.transform;
		touchHandler.onClick = OnClickSingle;

		// When InitLock returns true, the lock prefab is shown at local zero and true is returned;
		// otherwise spoon1 is treated as unlocked.
		if (touchHandler.InitLock (type, idx, false, LockType.eVideoLock)) {
			touchHandler.ShowLock ("Prefabs/LockGame");
			touchHandler.SetLockPostion (Vector3.zero);
			return true;
		}
		return false;
	}

	protected override void Comeout ()
	{
		// Captured before the slide so the completion callback knows whether to set spoon1 up for
		// tapping or dragging.
		bool spoon1Locked = lockItem (spoon1, ItemType.eIcecreamFoodMixMachine2, -1);
		_nextButtonClick += nextButtonClick;
		time = 0;
		nextStep = 1;
		AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Tools slide in and out.mp3"));
		AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath ("Try automatic food mixer to mix your food even quicker.mp3"));
		spoon1.transform.DOBlendableMoveBy (new Vector3 (-4, 0f, 0), 1f).OnComplete (delegate() {
			if (spoon1Locked) {
				SpriteTouchClickHandle touchHandler = spoon1.transform.GetComponent<SpriteTouchClickHandle> ();
				// The lock position is set again once the slide finishes.
				touchHandler.SetLockPostion (Vector3.zero);
				disableDrag (spoon1);
				enableTouch (spoon1);
			} else {
				enableDrag (spoon1);
			}
			FingerScript.doJumpFinger (finger.transform, spoon1.transform.position, new Vector3 (bowl.transform.position.x + 0.7f, bowl.transform.position.y + 1f, 0), 1.4f);
		});
		spoon2.transform.DOBlendableMoveBy (new Vector3 (-4, 0f, 0), 1f).OnComplete (delegate() {
			enableDrag (spoon2);
		});

	}

	protected override void ResetOriData (GameObject go)
	{
		base.ResetOriData (go);
		disableDrag (spoon1);
		disableTouch (spoon1);
		disableDrag (spoon2);
		disableTouch (spoon2);
		// Turns the bowl children's renderers back on, because mix stage 1 switches them off.
		for (int i = 0; i < bowl.transform.childCount; i++) {
			go = bowl.transform.GetChild (i).gameObject;
			if (go.GetComponent<SpriteRenderer> () != null) {
				go.GetComponent<SpriteRenderer> ().enabled = true;
			}

		}
	}
	// Update is called once per frame
	void Update ()
	{
	}

	public void OnManualSpoonBegin ()
	{
		Debug.Log ("OnManualSpoonBegin");
		spoonInBowl = true;
		spoon2.GetComponent<DynamicAsset> ().url = "icecream_cut/4-5/spoon1.png";
		AudioManager.Instance.PlayMusic (AudioPathManager.Instance.GetSoundPath ("Liquid mixing.mp3"), 1f, true);
		// A delay of 0 makes mix run at once and then every 0.1 s until OnManualSpoonEnd cancels
		// it, so time grows only while a spoon is mixing.
		InvokeRepeating ("mix", 0, deltaTime);
	}

	public void OnManualSpoonEnd ()
	{
		Debug.Log ("OnManualSpoonEnd");
		spoonInBowl = false;
		spoon2.GetComponent<DynamicAsset> ().url = "icecream_cut/4-5/spoon-.png";
		AudioManager.Instance.StopMusicByPath (AudioPathManager.Instance.GetSoundPath ("Liquid mixing.mp3"));
		CancelInvoke ("mix");
	}

	public void OnMachineMixBegin ()
	{
		Debug.Log ("OnManualSpoonBegin");
		spoonInBowl = true;
		// Swaps the static sprite for the animated Spoon1_Working child; OnMachineMixEnd reverses
		// this.
		spoon1.GetComponent<SpriteRenderer> ().enabled = false;
		spoon1.transform.Find ("Spoon1_Working").gameObject.SetActive (true);
		spoon1.GetComponentInChildren<Animator> ().SetTrigger ("Spooning1Start");
		AudioManager.Instance.PlayMusic (AudioPathManager.Instance.GetSoundPath ("Liquid mixing.mp3"), 1f, true);
		InvokeRepeating ("mix", 0, deltaTime);
	}

	public void OnMachineMixEnd ()
	{
		Debug.Log ("OnManualSpoonEnd");
		spoonInBowl = false;
		spoon1.GetComponentInChildren<Animator> ().SetTrigger ("Spooning1Stop");
		spoon1.GetComponent<SpriteRenderer> ().enabled = true;
		spoon1.transform.Find ("Spoon1_Working").gameObject.SetActive (false);
		AudioManager.Instance.StopMusicByPath (AudioPathManager.Instance.GetSoundPath ("Liquid mixing.mp3"));
		CancelInvoke ("mix");
	}

	public void OnClickSingle (GameObject go)
	{
		FingerScript.HideFinger (finger);
		switch (go.name) {
		
		case "Spoon1":
			// When rights are reported, spoon1 switches from touch to drag; otherwise the tap only
			// hides the finger.
			if (IapManager.instance.CheckRights (ItemType.eIcecreamFoodMixMachine2, -1)) {
				disableTouch (spoon1);
				enableDrag (spoon1);
			}
			break;
		case "Spoon2":
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Starting to drag either spoon picks it, and the Action method slides the other spoon out by
	/// +4 on x.
	/// </summary>
	void OnDragBeginAction (SpriteDrag spriteDrag)
	{
		AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath ("Great choice.mp3"));
		FingerScript.HideFinger (finger);
		switch (spriteDrag.gameObject.name) {
		case "Spoon1":
			spoon1Action ();
			break;
		case "Spoon2":
			spoon2Action ();
			break;
		default:
			break;
		}
	}

	void OnDragAction (SpriteDrag spriteDrag)
	{
		FingerScript.HideFinger (finger);
		switch (spriteDrag.gameObject.name) {
		case "Spoon1":
			break;
		case "Spoon2":
			break;
		default:
			break;
		}
	}

	void OnDragEndAction (SpriteDrag spriteDrag)
	{
		Debug.Log ("OnDragEndAction: " + spriteDrag.gameObject.name);
		FingerScript.HideFinger (finger);
		switch (spriteDrag.gameObject.name) {
		case "Spoon1":
			break;
		case "Spoon2":
			break;
		default:
			break;
		}
	}

	void spoon1Action ()
	{
		// Clears any rotation before the machine is used.
		spoon1.transform.rotation = Quaternion.Euler (Vector3.zero);

		spoon2.transform.DOBlendableMoveBy (new Vector3 (4, 0, 0), 1f);
	}

	void spoon2Action ()
	{
		spoon1.transform.DOBlendableMoveBy (new Vector3 (4, 0, 0), 1f);
	}

	void mix ()
	{
		time += deltaTime;
		Debug.Log ("mix time: " + time);
		// Stage index is whole multiples of 4 seconds: about 40 calls reach 4.0 (case 1), 8 gives
		// case 2, 12 case 3 and 16 case 4; a float sum landing at 3.9999 simply fires on the next
		// call.
		switch ((int)(time / 4)) {
		case 1:
			if (nextStep == 1) {
				nextStep = 2;
				// Stage 1 hides every bowl child with a SpriteRenderer, so the separate
				// ingredients disappear before the mixture shows.
				for (int i = 0; i < bowl.transform.childCount; i++) {
					GameObject goIng = bowl.transform.GetChild (i).gameObject;
					if (goIng.GetComponent<SpriteRenderer> () != null) {
						goIng.GetComponent<SpriteRenderer> ().enabled = false;
					}
					
				}
				mixtureInBowl.SetActive (true);
				// The renderer is enabled after the loop, so the mixture stays visible even if it
				// is one of the bowl children the loop just hid.
				mixtureInBowl.GetComponent<SpriteRenderer> ().enabled = true;
				mixtureInBowl.GetComponent<DynamicAsset> ().url = "icecream_cut/11-12/mixture_mix1.png";
				transform.Find ("Progress/Star1").gameObject.SetActive (true);
				AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Magic effect.mp3"));
			}
			break;
		case 2:
			if (nextStep == 2) {
				nextStep = 3;
				mixtureInBowl.GetComponent<DynamicAsset> ().url = "icecream_cut/11-12/mixture_mix2.png";
				transform.Find ("Progress/Star2").gameObject.SetActive (true);
				AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Magic effect.mp3"));
				AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath ("Keep stirring until its nice and smooth.mp3"));
			}
			break;
		case 3:
			if (nextStep == 3) {
				nextStep = 4;
				mixtureInBowl.GetComponent<DynamicAsset> ().url = "icecream_cut/11-12/mixture_mix3.png";
				transform.Find ("Progress/Star3").gameObject.SetActive (true);
				AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Magic effect.mp3"));
			}
			break;
		case 4:
			if (nextStep == 4) {
				mixtureInBowl.GetComponent<DynamicAsset> ().url = "icecream_cut/11-12/mixture_mix4.png";
				transform.Find ("Progress/Star4").gameObject.SetActive (true);
				AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Magic effect.mp3"));
				// The final stage shows the next button and stops the mixing sound; setting
				// nextStep to 5 makes later mix calls only add time.
				showNextButton ();
				AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Ding.mp3"));
				AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath ("Well done.mp3"));
				AudioManager.Instance.StopMusicByPath (AudioPathManager.Instance.GetSoundPath ("Liquid mixing.mp3"));
				nextStep = 5;
			}
			break;
		default:
			break;
		}
	}

	void nextButtonClick ()
	{
		goStep ("8_6");
	}

	/// <summary>
	/// Plays the machine animation, stops it and slides the spoon out by +8 after 16 seconds, and
	/// calls mix a single time.
	/// </summary>
	void spooning1 ()
	{
		spoon1.GetComponent<SpriteRenderer> ().enabled = false;
		spoon1.transform.Find ("Spoon1_Working").gameObject.SetActive (true);
		spoon1.GetComponentInChildren<Animator> ().SetTrigger ("Spooning1Start");
	
	
		Sequence mySequence = DOTween.Sequence ();
	
		mySequence.AppendInterval (16);
		mySequence.AppendCallback (() => {
			spoon1.GetComponentInChildren<Animator> ().SetTrigger ("Spooning1Stop");
			spoon1.GetComponent<SpriteRenderer> ().enabled = true;
			spoon1.transform.Find ("Spoon1_Working").gameObject.SetActive (false);
			spoon1.transform.DOBlendableMoveBy (new Vector3 (8, 0, 0), 1f);
		});
		mix ();
	}

	/// <summary>
	/// Turns on the spoon's ellipse motion for 16 seconds, then restores the idle sprite and slides
	/// the spoon out, calling mix once at the start.
	/// </summary>
	void spooning2 ()
	{
		spoon2.GetComponent<EllipseLinearAction> ().enabled = true;
		Sequence mySequence = DOTween.Sequence ();
		
		mySequence.AppendInterval (16);
		mySequence.AppendCallback (() => {
			spoon2.GetComponent<EllipseLinearAction> ().enabled = false;
			spoon2.GetComponent<DynamicAsset> ().url = "icecream_cut/4-5/spoon-.png";
			spoon2.transform.DOBlendableMoveBy (new Vector3 (8, 0, 0), 1f);
		});
		mix ();
	}
}
