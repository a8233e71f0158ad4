/*
 * Runs the flour-sieving step of the rose ice cream module: the griddle slides over to the bowl,
 * and then the flour bag and scoop slide in. Dragging the scoop tips flour onto the griddle, and
 * clicking the griddle shakes it until the flour has moved into the bowl. Each stage unlocks the
 * next, and the order is kept by enabling touch or drag in tween callbacks. Start hooks the
 * scoop's drag-end event. OnClickSingle handles the griddle click, and GriddleActionEnd ends the
 * step by calling goStep(3).
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;

namespace Module2_RoseIceCream
{
	public class Step2 : StepBase
	{
		public GameObject griddle;
		public GameObject flourBag;
		public GameObject scoop;
		public GameObject flourInScoop;

		public GameObject bowl;
		public GameObject flourInBowl;

		public GameObject flourInGriddle;

		void Start ()
		{
			UIManager.instance.LockScreen(-1);//锁屏，必须进行完第一步才能滑动，若在最后一步，可加参数，滑动一次后锁屏表示走完了，进入下一个activity
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Sieve the flour before using it.mp3"));

			// Griddle clicks stay off until the flour is poured; flourInScoopAction turns them
			// back on once the flour bag has finished sliding away.
			griddle.GetComponent<SpriteTouch>().enabled = false;

			// The screen unlock sits in the completion callback, so nothing can be swiped until
			// the griddle has reached the bowl's x position.
			griddle.transform.DOMoveX(bowl.transform.position.x, 2).OnComplete(delegate() {
				flourBag.transform.DOBlendableMoveBy(new Vector3(-3, 0, 0), 2);
				scoop.transform.DOBlendableMoveBy(new Vector3(-3, 0, 0), 2);

				UIManager.instance.UnlockScreen();
			});



            scoop.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
		}

		void Update ()
		{
		}

		//点击事件
		public void OnClickSingle(GameObject go)
		{
			switch(go.name)
			{
			// Case labels must match the scene object names exactly, or the click is ignored.
			case "Griddle":
				griddleAction();
                // The griddle's touch is turned off right after the shake starts, so its effect
                // runs from this single click.
                disableTouch(griddle);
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
			case "Scoop":
				// Drag is disabled after the drop, so the scoop sequence cannot be started twice.
				scoopAction();
				spriteDrag.enabled = false;
				break;
			default:
				break;
			}
		}


		void scoopAction()
		{
			Sequence mySequence = DOTween.Sequence();
			// Target x is the griddle's x plus half the scoop collider's width minus 0.3. With the
			// griddle at x 0 and a collider 2 wide, the scoop stops at x 0.7, one unit above the
			// griddle.
			mySequence.Append(scoop.transform.DOMove(new Vector3(griddle.transform.position.x + scoop.GetComponent<BoxCollider2D>().size.x/2 - 0.3f, griddle.transform.position.y + 1.0f, 0), 2, false));
			mySequence.Append(scoop.transform.DORotate(new Vector3(0, 0, 45), 1f).OnStart(()=>{
				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Spoon.mp3"));
			}));

			// Runs only after both the move and the 45-degree tilt have finished, so the flour
			// appears once the scoop is over the griddle.
			mySequence.AppendCallback(delegate() {
				flourInScoopAction(scoop);
			});
		}

		void flourInScoopAction(GameObject pScoop)
		{
			Debug.Log ("flourInScoopAction");
			flourBag.transform.DOBlendableMoveBy(new Vector3(3, 0, 0), 2).OnComplete(delegate() {
				griddle.GetComponent<SpriteTouch>().enabled = true;
			});
			scoop.transform.DOBlendableMoveBy(new Vector3(8, 0, 0), 2);

			// The flour is swapped between two pre-placed objects instead of being moved.
			flourInScoop.SetActive(false);
			flourInGriddle.SetActive(true);

			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pour flour.mp3"));
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great.mp3"));
		}

		void GriddleActionEnd()
		{
			griddle.GetComponent<EllipseLinearAction>().enabled = false;
			// The leftover griddle flour is hidden by setting its alpha to zero; the object stays
			// active.
			flourInGriddle.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);

			griddle.transform.DOMoveX(exitPositionX, 2).OnComplete(delegate() {
				goStep(3);
			});
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Well done.mp3"));
		}

		void griddleAction()
		{
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Shake bowl.mp3"));
			
			griddle.GetComponent<EllipseLinearAction>().enabled = true;
			// Both 6-second fades run together: the griddle flour fades to half opacity while the
			// bowl flour, starting fully transparent, fades in to full.
			flourInGriddle.GetComponent<SpriteRenderer>().DOFade(0.5f, 6);

			flourInBowl.SetActive(true);
			flourInBowl.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
			flourInBowl.GetComponent<SpriteRenderer>().DOFade(1, 6);

			// The delay matches the 6-second fades, so GriddleActionEnd stops the shaking just as
			// they finish.
			Invoke ("GriddleActionEnd", 6);


		}

	}
}
