/*
 * Runs the step that adds water, butter and salt. Start slides all three items in, but only the
 * water can be dragged at first. Dropping the water moves it to a pour point where it can be
 * tapped. A tap tilts it and starts DropWater, which raises a shader rectangle to fill the bowl
 * over about a second, and then turns on the butter. The butter moves to the same point, and four
 * taps cut it into the bowl. After that the salt can be dragged: it flips over the bowl, shakes
 * out particles, exits and moves on to step 4. The fields times and butterCuts carry the
 * water-fill and cut progress between calls.
 */
using UnityEngine;
using DG.Tweening;

public class Step3 : StepBase 
{
	public GameObject bowl;

	public GameObject water;
	public GameObject salt;
	public GameObject butter;
	public GameObject waterInBowl;
	public GameObject waterInBottle;
	public GameObject saltInBowl;

	private Vector3 waterToPos;
	private Vector3 butterToPos;

	/// <summary>
	/// times counts DropWater ticks and stops at maxTimes. butterCuts counts taps on the butter,
	/// and four ends the cutting.
	/// </summary>
	int times = 0;
	const int maxTimes = 30;
	int butterCuts = 0;

	void Start()
	{
		base.Start ();

		// Both targets are 1 unit right of and 2 units above the water in the bowl, so water,
		// butter and the salt hint all go to the same point.
		waterToPos = new Vector3(waterInBowl.transform.position.x + 1f, waterInBowl.transform.position.y + 2f, 0);
		butterToPos = new Vector3(waterInBowl.transform.position.x + 1f, waterInBowl.transform.position.y + 2f, 0);

		AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"), 1, 0);

		UIManager.instance.LockScreen(2);

		water.transform.DOBlendableMoveBy(new Vector3(-4, 0, 0), 1).OnComplete(() => 
		{
			enableDrag(water);
			FingerScript.doJumpFinger(finger.transform, water.transform.position, waterToPos, 1.4f);
		});
		salt.transform.DOBlendableMoveBy(new Vector3(-4, 0, 0), 1);
		butter.transform.DOBlendableMoveBy(new Vector3(-4, 0, 0), 1);

		water.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
		salt.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
		butter.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
	}

	void Update()
	{
	
	}

	/// <summary>
	/// The water loses touch after its single pour. The butter keeps touch because it needs four
	/// taps.
	/// </summary>
	public void OnClickSingle(GameObject go)
	{
		switch(go.name)
		{
			case "Water":
				pouringWater();
				FingerScript.HideFinger(finger);
				disableTouch(go);
				break;
			case "Butter":
				cutButter();
				FingerScript.HideFinger(finger);
				break;
		}
	}

	/// <summary>
	/// Each dragged item loses dragging once dropped, so its move to the pour point can't run
	/// twice.
	/// </summary>
	void OnDragEndAction(SpriteDrag spriteDrag)
	{
		Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);

		switch(spriteDrag.gameObject.name)
		{
		case "Water":
			waterAction();
			disableDrag(spriteDrag.gameObject);
			FingerScript.HideFinger(finger);
			break;
		case "Butter":
			butterAction();
			disableDrag(spriteDrag.gameObject);
			FingerScript.HideFinger(finger);
			break;
		case "Salt":
			saltAction();
			disableDrag(spriteDrag.gameObject);
			FingerScript.HideFinger(finger);
			break;

		}
	}

	void waterAction()
	{
		water.transform.DOMove(waterToPos, 1).OnComplete(() => 
		{
			enableTouch(water);
			FingerScript.doUpdownFinger(finger.transform, water.transform.position);
		});
	}

	void DropWater()
	{
		times++;
		// w rises by 0.0703333 each tick from -1.055. After 30 ticks it reaches -1.055 + 2.11 =
		// 1.055, mirroring the start across zero. x spans -1.82 to -1.82 + 3.64 = 1.82.
		Vector4 vec4 = new Vector4(-1.82f, -1.055f, 3.64f, -1.055f + 0.07033333f * times);
		Debug.Log("vec4.w: " + vec4.w);

		waterInBowl.GetComponent<SpriteRenderer>().materials[0].SetVector("_Rect", vec4);
		// At 30 ticks the repeat is cancelled. Since ticks come every 2/60 s, the fill takes about
		// 1 s, matching the sequence's AppendInterval(1).
		if (times >= maxTimes)
		{
			CancelInvoke("DropWater");

			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Nice.mp3"), 1, 0);
		}
	}

	void pouringWater()
	{
		DOTween.Sequence()
			.Append(water.transform.DORotate(new Vector3(0, 0, 45), 0.5f))
				.AppendCallback(()=> 
				{
					// A zero-duration rotate snaps the bottle upright as soon as the 0.5 s tilt
					// ends.
					water.transform.DORotate(new Vector3(0, 0, 0), 0);
					
					water.GetComponent<DynamicAsset>().url = "icecream_cut/3/water1.png";

					waterInBottle.SetActive(true);

					AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pouring juice.mp3"), 1f, 0);
					// The first tick runs at once, then one runs every 2/60 s until DropWater
					// cancels itself.
					InvokeRepeating("DropWater", 0, 2/60f);
				})
					.AppendInterval(1)
						.AppendCallback(()=> 
						{
							water.GetComponent<DynamicAsset>().url = "icecream_cut/3/water0.png";

							water.transform.DOMoveX(exitPositionX, exitTime);
							waterInBottle.SetActive(false);
							waterInBowl.SetActive(true);

							// The butter becomes draggable only after the pour interval, so items
							// are used strictly in the order water, butter, salt.
							enableDrag(butter);
							FingerScript.doJumpFinger(finger.transform, butter.transform.position, butterToPos, 1.4f);
						});
	}

	void butterAction()
	{
		butter.transform.DOMove(butterToPos, 1).OnComplete(() => 
		{
			enableTouch(butter);
			FingerScript.doUpdownFinger(finger.transform, butter.transform.position);
		});
	}

	void cutButter()
	{
		AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"), 1f, 0);

		butterCuts++;

		// After cut n the sprite becomes butter(n+1), so the first cut shows butter2.png. The bowl
		// needs children BotterInBowl1 to BotterInBowl4, because Find returning null would throw
		// on .gameObject.
		butter.GetComponent<DynamicAsset>().url = "icecream_cut/3/butter" + (butterCuts+1) + ".png";

		bowl.transform.Find("BotterInBowl" + butterCuts).gameObject.SetActive(true); 

		// The fourth cut hides the butter and hands over to the salt. Its hint reuses butterToPos
		// as the target.
		if (butterCuts >= 4)
		{
			butter.SetActive(false);

			enableDrag(salt);
			FingerScript.doJumpFinger(finger.transform, salt.transform.position, butterToPos, 1.4f);

			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Wow you are very talented.mp3"), 1.0f, 0f);
		}
	}

	void saltAction()
	{
		// Moves the shaker 3 units above the salt in the bowl and flips it 180 degrees. It then
		// starts the particles and shakes it sideways by 0.5 for 1 s, reveals the salt, stops and
		// hides the particles, and waits 0.5 s. Finally it resets the rotation and exits to step
		// 4.
		DOTween.Sequence()
			.Append(salt.transform.DOMove(new Vector3(saltInBowl.transform.position.x, saltInBowl.transform.position.y + 3, 0), 1))
				.Append(salt.transform.DORotate(new Vector3(0, 0, 180), 1))
					.AppendCallback(()=> 
					{
						salt.transform.Find("PourSalt").GetComponent<Particle2DSystem>().Play();
						AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Salt shaker.mp3"), 1f, 0);
					})
						.Append(salt.transform.DOShakePosition(1, new Vector3(0.5f, 0f, 0f), 6))
							.AppendCallback(() => {
								saltInBowl.SetActive(true);
								salt.transform.Find("PourSalt").GetComponent<Particle2DSystem>().Stop(false);
								salt.transform.Find("PourSalt").gameObject.SetActive(false);
							})
								.AppendInterval(0.5f)
									.AppendCallback(() => {
										AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Delicious.mp3"), 1f, 0);
										salt.transform.DORotate(new Vector3(0, 0, 0), 0);
										salt.transform.DOMoveX(exitPositionX, exitTime).OnComplete(()=> 
										{
											goStep(4);
										});
									});
	
						
	}
}
