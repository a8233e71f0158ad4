/*
 * Runs the spoon step: the bowl and spoon slide in, and three drags of the spoon scoop filling
 * from the big bowl and drop it into the little bowl. Start sets images from mixIndex and the
 * parent's colour index, then chains the slide-in tweens before enabling the first drag. Each drop
 * of the spoon calls spoonAction. Its stage is read from whether mixInSpoon is shown and whether
 * it is still parented. The next button passes mixIndex on to Step15.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Module4_MacornIceCream
{
    public class Step14 : StepBase {
        public GameObject bowl;
        public GameObject spoon;
        public GameObject mixInSpoon;
        public GameObject mixInLittleBowl;
        public GameObject mixInBigBowl;
        public GameObject littleBowl;


        /// <summary>
        /// One-based filling number set by Step13 after goStep(14) returns. Zero leaves the images
        /// from the prefab.
        /// </summary>
        public int mixIndex;

		int mixColorIndex = 5;

        void Start()
        {
            base.Start();

            int _mixColorIndex = GetComponentInParent<MacaronIceCreamSandwich>().mixColorIndex;
            if (_mixColorIndex > 0) { mixColorIndex = _mixColorIndex; }

			// Delayed by 0.1 s before setting the little bowl's roll image from the colour index
			// (default 5 gives roll5_2.png).
			ScheduleManager.Schedule(()=>{
                littleBowl.transform.Find("Bottom").GetComponent<DynamicAsset>().url = "macorn_ice_cream/step6/roll" + mixColorIndex + "_2.png";
			}, .1f);

			InitMix();

			UIManager.instance.LockScreen(1);

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"), 1, 0);
			// The bowl slides in first and then the spoon, 7 units left each. Dragging is enabled
			// only after both arrive.
			bowl.transform.DOBlendableMoveBy(new Vector3(-7f, 0, 0), 1f).OnComplete(()=>{
				spoon.transform.DOBlendableMoveBy(new Vector3(-7f, 0, 0), 1f).OnComplete(()=>{
                    enableDrag(spoon);
                    FingerScript.doJumpFinger(finger.transform, spoon.transform.position, bowl.transform.position, 1.4f);
				});
			});
			// Every drop of the spoon goes through OnDragEndAction. Only an object named Spoon is
			// acted on.
			spoon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;

            _nextButtonClick += nextButtonClick;
        }

        public void InitMix()
        {
            if (mixIndex > 0)
            {
                string mixIconPath = GetIconPath("ice_cream", mixIndex);
                bowl.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(mixIconPath);
                bowl.transform.Find("MixtureInBowl").GetComponent<DynamicAsset>().url = "macorn_ice_cream/step6/d/d" + mixIndex + ".png";
                spoon.transform.Find("MixInSpoon").GetComponent<DynamicAsset>().url = "macorn_ice_cream/step6/filling/" + mixIndex + ".png";
            }
        }

        string GetIconPath(string sortName, int index)
        {
            string iconPath = "UI/macorn_ice_cream/step6/ice_cream/";
            iconPath = iconPath + sortName + index;
            if (string.IsNullOrEmpty(iconPath)) { return null; }

            return iconPath;
        }

        void OnDragEndAction(SpriteDrag spriteDrag)
		{
            FingerScript.HideFinger(finger);

			Debug.Log("OnDragEndAction: "+spriteDrag.gameObject.name);
			switch (spriteDrag.gameObject.name)
			{
				case "Spoon":
					spoonAction();
					// The drag component is switched off after each drop. The following animation
					// calls enableDrag(spoon) when the next drag is expected.
					spriteDrag.enabled = false;
					break;
				default:
					break;
			}
		}

		void spoonAction()
		{
            // Stage 1 has mixInSpoon hidden and scoops from the big bowl. Stage 2 has it shown and
            // still a child of the spoon, and drops it over the little bowl. Stage 3 has it
            // detached, and the spoon leaves.
            if (mixInSpoon.activeSelf)
            {
                if (mixInSpoon.transform.parent != null)
                {
                    spoon.transform.DOMove(new Vector3(littleBowl.transform.position.x, littleBowl.transform.position.y + 1.2f, 0f), 1).OnComplete(() =>
                    {
                        enableDrag(spoon);
                        FingerScript.doMoveFinger(finger.transform, spoon.transform.position, spoon.transform.position + new Vector3(0, 2, 0), 1.4f);
                        // Unparenting leaves the filling at the little bowl while the spoon moves
                        // on. It also marks the switch to stage 3.
                        mixInSpoon.transform.parent = null;

                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Spoon ice cream.mp3"), 1, 0);
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good job.mp3"), 1, 0);
                    });
                }
                else
                {
                    spoon.transform.DOMoveY(littleBowl.transform.position.y + 4f, 1).OnComplete(() =>
                    {
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Well done.mp3"), 1, 0);
                        spoon.transform.DOMoveX(exitPositionX, exitTime);
                        showNextButton();
                    });
                }
            }
            else
            {
                Sequence s = DOTween.Sequence();
                // Append returns the sequence, so this OnComplete belongs to the whole sequence.
                // It fires at the end, just after the appended callback has started
                // mixInSpoonAction.
                s.Append(spoon.transform.DOMove(new Vector3(mixInBigBowl.transform.position.x, mixInBigBowl.transform.position.y + 1f, 0f), 1)).OnComplete(() =>
                {
                    mixInSpoon.SetActive(true);
                    mixInBigBowl.SetActive(true);
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Spoon ice cream.mp3"), 1, 0);
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Sweet.mp3"), 1, 0);
                });
				s.AppendCallback(()=>{
					mixInSpoonAction(spoon);
				});
            }
		}

		void mixInSpoonAction(GameObject pSpoon)
		{
			spoon.transform.DOMove(new Vector3(mixInBigBowl.transform.position.x, mixInBigBowl.transform.position.y + 3.0f, 0f), 1).OnComplete(()=>{
				// The big bowl exits while the little bowl is moved under the spoon's x, ready for
				// stage 2.
				bowl.transform.DOMoveX(exitPositionX, exitTime);
				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"), 1, 0);
				littleBowl.transform.DOLocalMoveX(spoon.transform.position.x, 1).OnComplete(()=>{
                    enableDrag(spoon);
                    FingerScript.doMoveFinger(finger.transform, spoon.transform.position, littleBowl.transform.position, 1.4f);
				});
			});
		}

		protected virtual void nextButtonClick()
        {
            // Hides the spoon's filling before leaving; Step15 shows its own filling image.
            mixInSpoon.SetActive(false);

            Step15 step15 = goStep("15").GetComponent<Step15>();
            step15.mixIndex = this.mixIndex;
        }
	}
}
