/*
 * Runs the mixing step: two mixing tools slide in, and the player drags one of them to the bowl.
 * That sends the other tool back out. Clicking the placed tool plays its 16-second stirring
 * effect. At the same time, mix swaps the bowl's contents for a mixture sprite that changes every
 * four seconds and lights one progress star per stage. After the fourth stage the next button is
 * shown, and its click handler moves to step 6.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using System;

namespace Module2_RoseIceCream
{
	public class Step4 : StepBase
	{

		public GameObject bowl;

		public GameObject spoon1;
		public GameObject spoon2;

		public GameObject mixtureInBowl;

		void Start ()
		{
			UIManager.instance.LockScreen(2);//锁屏，必须进行完第一步才能滑动，若在最后一步，可加参数，滑动一次后锁屏表示走完了，进入下一个activity
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Try automatic food mixer to mix your food even quicker.mp3"));

			// Each spoon becomes draggable only after its own slide-in has finished.
			spoon1.transform.DOBlendableMoveBy(new Vector3(-4, 0, 0), 2).OnComplete(delegate() {
				enableDrag(spoon1);
			});
			spoon2.transform.DOBlendableMoveBy(new Vector3(-4, 0, 0), 2).OnComplete(delegate() {
				enableDrag(spoon2);
			});

			spoon1.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
			spoon2.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;

			// Registers the step's next-button handler. The button itself appears only at the end
			// of mix.
			_nextButtonClick += nextButtonClick;
		}

		void Update ()
		{
			
		}

		//点击事件
		public void OnClickSingle(GameObject go)
		{
			switch(go.name)
			{
			case "Spoon1":
				spooning1();
				break;
			case "Spoon2":
				spooning2();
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
			case "Spoon1":
				// Drag is turned off after the drop, so the same spoon cannot restart its
				// placement.
				spoon1Action();
				spriteDrag.enabled = false;
				break;
			case "Spoon2":
				spoon2Action();
				spriteDrag.enabled = false;
				break;
			default:
				break;
			}
		}



		void spoon1Action()
		{
			// On arrival, spoon1 gets its working sprite, its rotation is reset, and only then can
			// it be clicked to start stirring.
			spoon1.transform.DOMove(new Vector3(bowl.transform.position.x + 0.7f, bowl.transform.position.y + 1.0f, 0), 2, false).OnComplete(delegate() {

				spoon1.GetComponent<DynamicAsset>().url = "icecream_cut/4-5/1.png";
				spoon1.transform.rotation = Quaternion.Euler(Vector3.zero);

				spoon1.GetComponent<SpriteTouch>().enabled = true;
			});
			// Moves the other spoon back by the 4 units it slid in, taking it off screen so only
			// the chosen tool stays.
			spoon2.transform.DOBlendableMoveBy(new Vector3(4, 0, 0), 2);
		}

		void spoon2Action()
		{
			// spoon2 sits directly above the bowl's centre, while spoon1 is offset 0.7 to the
			// right.
			spoon2.transform.DOMove(new Vector3(bowl.transform.position.x + 0.0f, bowl.transform.position.y + 1.0f, 0), 2, false).OnComplete(delegate() {

				spoon2.GetComponent<DynamicAsset>().url = "icecream_cut/4-5/spoon1.png";

				spoon2.GetComponent<SpriteTouch>().enabled = true;
			});
			spoon1.transform.DOBlendableMoveBy(new Vector3(4, 0, 0), 2);
		}


		void mix()
		{
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"));

			Sequence mySequence = DOTween.Sequence();
			// Four 4-second waits put the four mixture frames at 4, 8, 12 and 16 seconds. That
			// matches the 16-second stirring wait in spooning1 and spooning2.
			mySequence.AppendInterval(4);
			mySequence.AppendCallback(delegate() {
				// Every child of the bowl is hidden, which clears the separate ingredient sprites
				// before the mixture is shown.
				for (int i = 0; i < bowl.transform.childCount; i++) {

					bowl.transform.GetChild (i).gameObject.SetActive(false);

				}

				// The mixture is activated after the loop, so it stays visible even if it is one
				// of the bowl's children.
				mixtureInBowl.SetActive (true);
				mixtureInBowl.GetComponent<DynamicAsset>().url = "icecream_cut/4-5/mixture_mix1.png";
				// The stars live under this step's own Progress child, and one more lights at each
				// 4-second stage.
				base.transform.Find("Progress/Star1").gameObject.SetActive(true);

				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));
			});
			mySequence.AppendInterval(4);
			mySequence.AppendCallback(delegate() {

				mixtureInBowl.GetComponent<DynamicAsset>().url = "icecream_cut/4-5/mixture_mix2.png";

				base.transform.Find("Progress/Star2").gameObject.SetActive(true);

				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));

				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Keep stirring until its nice and smooth.mp3"));
			});
			mySequence.AppendInterval(4);
			mySequence.AppendCallback(delegate() {
				mixtureInBowl.GetComponent<DynamicAsset>().url = "icecream_cut/4-5/mixture_mix3.png";

				base.transform.Find("Progress/Star3").gameObject.SetActive(true);

				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));
			});
			mySequence.AppendInterval(4);
			mySequence.AppendCallback(delegate() {
				mixtureInBowl.GetComponent<DynamicAsset>().url = "icecream_cut/4-5/mixture_mix4.png";

				base.transform.Find("Progress/Star4").gameObject.SetActive(true);

				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));

				// The next button appears only after the fourth stage, so the step cannot be left
				// before mixing ends.
				showNextButton();

				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ding.mp3"));

				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Well done.mp3"));
			});



		}

		void nextButtonClick()
		{
			// The next button leads to step 6.
			goStep (6);
		}


		void spooning1()
		{
			//执行搅拌效果
			spoon1.GetComponent<SpriteTouch>().enabled = false;
			// The static sprite is hidden and the animated Spoon1_Working child is shown.
			// GetComponentInChildren skips inactive objects by default, so that child must be
			// active before its Animator is looked up.
			spoon1.GetComponent<SpriteRenderer>().enabled = false;
			spoon1.transform.Find("Spoon1_Working").gameObject.SetActive (true);
			spoon1.GetComponentInChildren<Animator> ().SetTrigger ("Spooning1Start");

			Sequence mySequence = DOTween.Sequence();
			mySequence.AppendInterval(16);
			mySequence.AppendCallback(delegate() {
				// The stop trigger is sent while Spoon1_Working is still active, before that child
				// is hidden again.
				spoon1.GetComponentInChildren<Animator> ().SetTrigger ("Spooning1Stop");
				spoon1.GetComponent<SpriteRenderer>().enabled = true;
				spoon1.transform.Find("Spoon1_Working").gameObject.SetActive (false);

				//移走
				spoon1.transform.DOBlendableMoveBy(new Vector3(8, 0, 0), 2);
			});

			// mix starts in the same frame as the 16-second stirring wait, so the two sequences
			// run side by side.
			mix ();
		}

		void spooning2()
		{
			//执行搅拌效果
			spoon2.GetComponent<SpriteTouch>().enabled = false;
			// spoon2 has no animation; enabling its EllipseLinearAction component plays its
			// stirring effect instead.
			spoon2.GetComponent<EllipseLinearAction>().enabled = true;

			Sequence mySequence = DOTween.Sequence();
			mySequence.AppendInterval(16);
			mySequence.AppendCallback(delegate() {
				spoon2.GetComponent<EllipseLinearAction>().enabled = false;

				// After stirring, the spoon is given its final sprite and then slides 8 units out
				// of view.
				spoon2.GetComponent<DynamicAsset>().url = "icecream_cut/4-5/spoon-.png";
				//移走
				spoon2.transform.DOBlendableMoveBy(new Vector3(8, 0, 0), 2);
			});

			mix ();

		}


	}
}
