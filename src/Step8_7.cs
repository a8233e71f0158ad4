/*
 * Runs the food-coloring step: four small bowls slide in one at a time, and for each one the
 * player picks a coloring button, taps the bottle to pour, then stirs with the spoon. Control
 * passes through tween callbacks in a fixed chain: bowlAction, OnColorBtnAction,
 * OnColorBottleAction, spoonAction, startMix (from a tap or a drag end), then back to bowlAction
 * until the fourth bowl is done. bowlIndex, curBowl and colorIndex are shared along that chain, so
 * each stage relies on the previous one having set them. The final mix image of each bowl is
 * collected in makeResults and handed to Step8_8 when the next button is clicked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class Step8_7 : StepBase
{
	public GameObject colorBottle;
	public GameObject colorInBottle;
	public GameObject spoon;
	public Transform scrollRect;
	public Transform itemsParent;

	private int bowlIndex;
	private GameObject curBowl;
	private int colorIndex;

	string newIcecreamName = "milkyway";

	/// <summary>
	/// Maps each ice cream name to the four coloring buttons it offers; each number matches a child
	/// named "1" to "12" under itemsParent. Comeout looks up newIcecreamName here, so a name
	/// missing from this table throws KeyNotFoundException.
	/// </summary>
	Dictionary<string, int[]> icecreamColor = new Dictionary<string, int[]>{
		{"firstlove", new[] {2,3,7,8}},
		{"galaxy",new[] {6,8,9,10}},
		{"kittydarling",new[] {3,6,7,10}},
		{"milkyway",new[] {2,8,10,11}},
		{"sweetdream",new[] {3,4,5,6}},
		{"unicorn",new[] {2,6,10,12}},
	};

	/// <summary>
	/// Captured when pouring starts so the falling liquid sprite can be put back once it reaches
	/// the bowl, ready for the next pour.
	/// </summary>
	private Vector3 colorInBottleOriPos = Vector3.zero;

	string[] makeResults = new string[4];	//记录调出来的颜色
	void Start ()
	{
		base.Start ();
		// Dropping the spoon anywhere starts mixing; OnEndDragAction filters by object name.
		spoon.GetComponent<SpriteDrag> ().OnEndDragAction += OnEndDragAction;
	}
		
	protected override void Comeout ()
	{
		_nextButtonClick += nextButtonClick;



		string result = GetComponentInParent<ClassicIceCream> ().newIcecreamName;
		// An empty name from the parent keeps the current name.
		if (result.Length > 0) {
			newIcecreamName = result;
		}
		bowlAction ();

	
		AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Selection bar move in.mp3"));
		AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath("Now add some food coloring.mp3"));
		int[] icecreamColors = icecreamColor[newIcecreamName];
		// Hides all twelve buttons first, then shows only this recipe's four; for "galaxy" only
		// buttons 6, 8, 9 and 10 stay visible.
		for (int i = 0; i < 12; i++) {
			GameObject item = itemsParent.Find ((i + 1) + "").gameObject;
			item.SetActive (false);
		}
		for (int i = 0; i < icecreamColors.Length; i++) {
			int idx = icecreamColors [i];
			GameObject item = itemsParent.Find (idx + "").gameObject;
			item.SetActive (true);
			// Clearing listeners keeps repeated Comeout calls from stacking handlers, which would
			// run OnColorBtnAction several times per click.
			item.GetComponent<Button> ().onClick.RemoveAllListeners ();
			// item is declared inside the loop, so each lambda captures its own button.
			item.GetComponent<Button> ().onClick.AddListener (() => OnColorBtnAction (item));

		}
		ScheduleManager.Schedule (() => {
			ScrollRectHelper.instance.ScrollToLeft (scrollRect.GetComponent<RectTransform> (), itemsParent.GetComponent<RectTransform> (), 1.5f);
		}, ConstDefine.SCROLL_DELAY_TIME_IN_PLAY_SCENE);

	}


	protected override void ResetOriData (GameObject go)
	{
		base.ResetOriData (go);
		// Zero makes the next bowlAction pick LittleBowl1 and use the long first shift.
		bowlIndex = 0;

	}
	void initLock(GameObject itemParent,ItemType type){
		foreach (Transform item in itemParent.transform) {
			GameObject go = item.gameObject;
			lockItem (go, type, int.Parse (go.name) + 1);
		}
	}

	private void lockItem(GameObject go, ItemType type, int idx)
	{
		ButtonClickHandle jcTemp = go.transform.GetComponent<ButtonClickHandle>();
		if (jcTemp == null)
		{
			jcTemp = go.AddComponent<ButtonClickHandle>();
		}
		Transform shopCanvas = GameObject.Find("Canvas/ShopCanvas").transform;
		jcTemp.popCanvas = shopCanvas.transform;
		jcTemp.onClick = OnColorBtnAction;
		jcTemp.InitLock(type, idx, true, LockType.eVideoLock);
	}
	void Update ()
	{
		
	}

	/// <summary>
	/// Locks the screen, advances bowlIndex and slides all four bowls left: by 5.48 on the first
	/// call and by 2.5 after that. For example, the third call moves every bowl by -2.5 and makes
	/// LittleBowl3 current. The current bowl then moves to (0, -1.2) and the screen unlocks.
	/// </summary>
	void bowlAction(){
		UIManager.instance.LockScreen ();
		AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Tools slide in and out.mp3"));
		bowlIndex++;
		float moveStep = -5.48f;
		if (bowlIndex == 1) {
			moveStep = -5.48f;
		} else {
			moveStep = -2.5f;
		}

		for (int i = 0; i < 4; i++) {
			GameObject littleBowl = transform.Find ("LittleBowl" + (i + 1)).gameObject;
			littleBowl.transform.DOBlendableMoveBy (new Vector3 (moveStep, 0, 0), 1f);
		}
		curBowl = transform.Find ("LittleBowl" + (bowlIndex)).gameObject;

		Sequence s = DOTween.Sequence ();
		// Waits out the 1-second slide so the absolute DOMove does not fight the relative move.
		s.AppendInterval (1.0f);
		s.Append (curBowl.transform.DOMove (new Vector3 (0, -1.2f, 0), 1f).OnComplete(()=>{
			UIManager.instance.UnlockScreen();
		}));

	}


	/// <summary>
	/// Handles a coloring button: hides it so each color can be used once, records its number in
	/// colorIndex and flies the bottle from the button to (1, 1.5). Touch stays off until the
	/// bottle arrives.
	/// </summary>
	public void OnColorBtnAction(GameObject colorBtnObj){
		UIManager.instance.LockScreen ();
		colorBtnObj.SetActive (false);
		string[] voices = { "Wow you are very talented.mp3", "Nice.mp3", "Good job.mp3", "Great choice.mp3" };
		AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath(voices));
		// The button name must be an integer string or int.Parse throws.
		int idx = int.Parse (colorBtnObj.name);
		colorIndex = idx;
		Debug.Log ("color index: " + idx);
		colorBottle.SetActive (true);
		// The button's position is treated as screen coordinates and converted to world space so
		// the bottle starts on top of the button.
		colorBottle.transform.position = Camera.main.ScreenToWorldPoint(colorBtnObj.transform.position);
		colorBottle.GetComponent<SpriteRenderer> ().sprite = Resources.Load<Sprite> ("Image/icecream_cut/13-17/coloring_bottle/" + idx);

		disableTouch (colorBottle);
		colorBottle.transform.DOMove (new Vector3 (1f, 1.5f, 0f), 1.0f).OnComplete (() => {
			enableTouch(colorBottle);
			UIManager.instance.UnlockScreen();
			FingerScript.doUpdownFinger(finger.transform,colorBottle.transform.position);
		});
	}


	/// <summary>
	/// Handles a tap on the bottle. Touch is disabled at once so the pour runs only once; it is
	/// re-enabled only after the bowl is mixed. The bottle tilts 60°, and the liquid drops to the
	/// bowl's height. The bowl's colored layer is then shown, the liquid and bottle are reset, and
	/// the bottle slides out before the spoon comes in.
	/// </summary>
	public void OnColorBottleAction(){
		Debug.Log("OnColorBottleAction");
		disableTouch (colorBottle);
		FingerScript.HideFinger(finger);
		colorBottle.transform.DORotate (new Vector3(0,0,60), 0.5f).OnComplete(()=>{
			colorInBottle.SetActive(true);
			colorInBottle.GetComponent<DynamicAsset>().url = "icecream_cut/13-17/coloring/" + colorIndex + ".png";
			colorInBottleOriPos = colorInBottle.transform.position;
			colorInBottle.transform.DOMoveY(curBowl.transform.position.y,1.5f).OnComplete(()=>{
				GameObject colorInBowl = curBowl.transform.Find("ColorInLittleBowl").gameObject;
				colorInBowl.SetActive(true);
				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Water drop.mp3"));
				string[] voices = { "Fabulous.mp3", "Nice.mp3", "Good job.mp3", "Sweet.mp3" };
				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voices));
				colorInBowl.GetComponent<DynamicAsset>().url = "icecream_cut/13-17/coloring_bowl/" + colorIndex + ".png";
				colorInBowl.GetComponent<DynamicAsset>().LoadSprite();
				colorInBottle.SetActive(false);
				colorInBottle.transform.position = colorInBottleOriPos;
				colorBottle.transform.rotation = Quaternion.Euler(Vector3.zero);
				colorBottle.transform.DOMoveX(exitPositionX, exitTime).OnComplete(()=>{
					spoonAction();
				});
			});
		});
	}

	/// <summary>
	/// A tap on the spoon starts mixing, just like dropping it.
	/// </summary>
	public void OnClickSingle(GameObject go){
		Debug.Log("go.name: " + go.name);
		switch (go.name) {
		case "Spoon":
			startMix();
			FingerScript.HideFinger(finger);
			break;
		default:
			break;
		}
	}

	void OnEndDragAction(SpriteDrag spriteDrag){
		Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
		switch (spriteDrag.gameObject.name) {
		case "Spoon":
			startMix();
			// Turning drag off stops a second drop from starting another mix.
			disableDrag(spriteDrag.gameObject);
			FingerScript.HideFinger(finger);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Parks the spoon 0.66 to the right of the current bowl and 2 above it, then enables dragging
	/// and shows a finger hint from the spoon to the bowl.
	/// </summary>
	void spoonAction(){
		AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Tools slide in and out.mp3"));
		spoon.transform.DOMove (new Vector3 (curBowl.transform.position.x + 0.66f, curBowl.transform.position.y + 2f, 0), 1f).OnComplete(()=>{
			enableDrag(spoon);
			FingerScript.doJumpFinger(finger.transform,spoon.transform.position,curBowl.transform.position,1.4f);
		});
	}

	/// <summary>
	/// Lowers the spoon into the bowl and stirs. The DOPath waypoints are world positions around x
	/// 0, where the current bowl sits. Eight 1-second loops give 8 seconds of stirring. Over that
	/// time the sequence swaps the bowl image through mix stages 1 to 5, at 0, 2, 4, 6 and 8
	/// seconds.
	/// </summary>
	void startMix(){
		spoon.transform.DOMove (new Vector3 (curBowl.transform.position.x + 0.66f, curBowl.transform.position.y + 1f, 0), 1f).OnComplete(()=>{
			spoon.GetComponent<DynamicAsset>().url = "icecream_cut/13-17/spoon1.png";
			Vector3[] wayPoints = new Vector3[] {new Vector3(0.66f,0,0),new Vector3(0.45f,0.22f,0),new Vector3(0,0,0),new Vector3(0.31f,-0.28f,0),new Vector3(0.66f,0,0)};
			spoon.transform.DOPath (wayPoints, 1).SetLoops (8);
			AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Liquid mixing.mp3"));
			GameObject colorInBowl = curBowl.transform.Find("ColorInLittleBowl").gameObject;
			Sequence s = DOTween.Sequence ();
			s.AppendInterval (0.0f);
			s.AppendCallback (() => {
				colorInBowl.GetComponent<DynamicAsset>().url = "icecream_cut/13-17/bowl_coloring_mix/1/" + colorIndex + ".png";
			});
			s.AppendInterval (2.0f);
			s.AppendCallback (() => {
				colorInBowl.GetComponent<DynamicAsset>().url = "icecream_cut/13-17/bowl_coloring_mix/2/" + colorIndex + ".png";
			});

			s.AppendInterval (2.0f);
			s.AppendCallback (() => {
				AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath("Keep stirring until its even.mp3"));
				colorInBowl.GetComponent<DynamicAsset>().url = "icecream_cut/13-17/bowl_coloring_mix/3/" + colorIndex + ".png";
			});
			s.AppendInterval (2.0f);
			s.AppendCallback (() => {
				colorInBowl.GetComponent<DynamicAsset>().url = "icecream_cut/13-17/bowl_coloring_mix/4/" + colorIndex + ".png";
			});

			s.AppendInterval (2.0f);
			s.AppendCallback (() => {
				colorInBowl.GetComponent<DynamicAsset>().url = "icecream_cut/13-17/bowl_coloring_mix/5/" + colorIndex + ".png";
				// bowlIndex runs 1 to 4, so bowl 1's final image goes to slot 0.
				makeResults[bowlIndex-1] = colorInBowl.GetComponent<DynamicAsset>().url;
			});
		
			s.AppendCallback (() => {
				AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Ding.mp3"));
				AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath("Well done.mp3"));
				spoon.GetComponent<DynamicAsset>().url = "icecream_cut/13-17/spoon0.png";
				spoon.transform.DOMoveX (exitPositionX, exitTime);
				// Lifts the finished bowl to y 2.26. The fourth bowl unlocks the screen and shows
				// the next button; earlier bowls start the next one.
				curBowl.transform.DOMove (new Vector3 (0, 2.26f, 0), 1f).OnComplete(()=>{
					if(bowlIndex>= 4){
						UIManager.instance.UnlockScreen();
						showNextButton();
					}else{
						bowlAction();
					}
					// Re-enables the bottle so the next bowl can be poured.
					enableTouch(colorBottle);
				});
			});
		});
	}


	/// <summary>
	/// Switches to step 8_8 and passes it the four final mix image paths, which it loads into its
	/// own bowls.
	/// </summary>
	protected virtual void nextButtonClick(){
		goStep ("8_8");
		transform.parent.GetComponentInChildren<Step8_8> ().showBowl (makeResults);
	}
}
