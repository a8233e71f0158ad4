/*
 * Runs the wet-ingredient step, which adds water, then butter, then salt to the bowl. All three
 * tools slide in together, but only the water becomes draggable at first. Each later tool is
 * unlocked by the end of the previous one: pouring the water enables the butter, and the fourth
 * butter cut enables the salt. Every drop goes to OnDragEndAction, and every click goes to
 * OnClickSingle. Both dispatch on the object name to move the tool into place or play its effect.
 * The salt sequence ends with goStep(4).
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;

namespace Module2_RoseIceCream
{
	public class Step3 : StepBase
	{
		public GameObject bowl;

		//拖拽物品
		public GameObject water;
		public GameObject salt;
		public GameObject butter;
		//碗边缘物品
		public GameObject waterInBowl;
		public GameObject waterInBottle;
		public GameObject saltInBowl;
		/// <summary>
		/// Counts the butter clicks. It sets both the sprite frame and which butter piece appears
		/// in the bowl.
		/// </summary>
		private int butterCuts;

		void Start ()
		{

			UIManager.instance.LockScreen(2);
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));

			water.transform.DOBlendableMoveBy(new Vector3(-4, 0, 0), 2).OnComplete(delegate() {
				// Only the water is made draggable here; enableDrag is called for the butter and
				// the salt later, in sequence.
				enableDrag(water);
			});

			salt.transform.DOBlendableMoveBy(new Vector3(-4, 0, 0), 2);
			butter.transform.DOBlendableMoveBy(new Vector3(-4, 0, 0), 2);



			// All three tools share one handler, which tells them apart by the dragged object's
			// name.
			water.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
			salt.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
			butter.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
		}

		void Update ()
		{

		}

		//点击事件
		public void OnClickSingle(GameObject go)
		{
			switch(go.name)
			{
			case "Water":
				pouringWater ();
				break;
			case "Butter":
				cutButter();
				break;
			default:
				break;
			}
		}

		//拖拽事件
		void OnDragEndAction(SpriteDrag spriteDrag)
		{
			Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
			switch(spriteDrag.gameObject.name)
			{
			case "Water":
				waterAction();
				spriteDrag.enabled = false;
				break;
			case "Butter":
				butterAction();
				spriteDrag.enabled = false;
				break;
			case "Salt":
				saltAction();
				spriteDrag.enabled = false;
				break;
			default:
				break;
			}
		}

		void waterAction()
		{
			// Parks the water one unit right of and two units above the bowl's water. Only after
			// the water arrives can it be clicked to pour.
			water.transform.DOMove(new Vector3(waterInBowl.transform.position.x + 1.0f, waterInBowl.transform.position.y + 2, 0), 2, false).OnComplete(delegate() {

				water.GetComponent<SpriteTouch>().enabled = true;

			});
		}

		//滴水过程
		void DropWater()
		{
			// Each tick adds 1/30 to the mask height. At the 1/30-second repeat rate, growing by 2
			// takes 60 ticks, about two seconds.
			waterInBowl.GetComponent<SpriteTextureRectMaskRotation>().maskSize.height += 1f / 30;
			if (waterInBowl.GetComponent<SpriteTextureRectMaskRotation>().maskSize.height >= 2) {

				// Stops the repeating fill once the height reaches 2, so the water level never
				// grows past that.
				CancelInvoke ("DropWater");

				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Nice.mp3"));
			}
		}

		void pouringWater()
		{
			Sequence mySequence = DOTween.Sequence();
			mySequence.Append(water.transform.DORotate(new Vector3(0, 0, 45), 0.5f));

			mySequence.AppendCallback(delegate() {
				//水滴下效果
				water.transform.DORotate(new Vector3(0, 0, 0), 0);
				water.GetComponent<DynamicAsset>().url = "icecream_cut/3/water1.png";
				waterInBottle.SetActive(true);

				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pouring juice.mp3"));
				InvokeRepeating ("DropWater", 0, 1f / 30);

			});
			// This 2-second wait roughly matches the 60-tick fill before the bottle leaves and the
			// butter is unlocked.
			mySequence.AppendInterval(2);
			mySequence.AppendCallback(delegate() {

				water.GetComponent<DynamicAsset>().url = "icecream_cut/3/water0.png";
				water.transform.DOMoveX(exitPositionX, exitTime);
				waterInBottle.SetActive(false);
				waterInBowl.SetActive(true);

				//开启下一个动作拖拽
				enableDrag(butter);
			});

		}

		void butterAction()
		{
			// The butter goes to the same spot above the bowl as the water did, and it can be
			// clicked only after it arrives.
			butter.transform.DOMove(new Vector3(waterInBowl.transform.position.x + 1.0f, waterInBowl.transform.position.y + 2, 0), 2, false).OnComplete(delegate() {

				butter.GetComponent<SpriteTouch>().enabled = true;
			});
		}

		void cutButter()
		{
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));

			butterCuts++;

			// The sprite index is one ahead of the count. The first cut shows butter2.png, and the
			// fourth shows butter5.png.
			butter.GetComponent<DynamicAsset>().url = "icecream_cut/3/butter" + (1 + butterCuts) + ".png";

			// The bowl needs children named BotterInBowl1 to BotterInBowl4, because Transform.Find
			// returns null for a missing name.
			bowl.transform.Find("BotterInBowl" + butterCuts).gameObject.SetActive(true);

			// On the fourth cut the butter is hidden, so no more clicks reach it, and the salt
			// becomes draggable.
			if (butterCuts >= 4) {

				butter.SetActive(false);
				enableDrag(salt);

				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Wow you are very talented.mp3"));

			}
		}

		void saltAction()
		{

			Sequence mySequence = DOTween.Sequence();
			// The salt is held three units above the bowl's salt before being turned upside down.
			mySequence.Append(salt.transform.DOMove(new Vector3(saltInBowl.transform.position.x, saltInBowl.transform.position.y + 3, 0), 2, false));
			mySequence.Append(salt.transform.DORotate(new Vector3(0, 0, 180), 1f));

			// This shakes the salt only along x, with strength 0.5 and 6 vibrations over half a
			// second, and no randomness.
			mySequence.Append(salt.transform.DOShakePosition(0.5f, new Vector3(0.5f, 0, 0), 6, 0, false, false));
				
			mySequence.AppendCallback(delegate() {

				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Salt shaker.mp3"));
				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Delicious.mp3"));
				//加盐过程
				salt.transform.DORotate(new Vector3(0, 0, 0), 0);
				saltInBowl.SetActive(true);
				// The next step loads only after the shaker has finished sliding out.
				salt.transform.DOMoveX(exitPositionX, 2).OnComplete(delegate() {
					goStep(4);
				});
			});


		}


	}
}
