/*
 * Runs the water-pouring step: a water bottle slides in, the player drags it over the mold chosen
 * in Step3, then taps it four times to fill the mold's four sections one by one. Comeout loads
 * mold and fill sprites by the stored mold number, slides the bottle in, and enables dragging.
 * When a drag ends, the bottle moves to a fixed pouring spot and is switched from drag to tap
 * input. Each tap runs pouringWater, which reads waterIndex to choose the fill layer and the next
 * position. It raises waterIndex only after the bottle has moved, and after the fourth pour the
 * bottle leaves and the next button appears.
 */
using UnityEngine;
using DG.Tweening;

namespace Module1_UnicornIceCream
{
    public class Step4 : StepBase
    {
        public GameObject bowl;
        public GameObject water;
        public GameObject waterInBowl1;
        public GameObject waterInBowl2;
        public GameObject waterInBowl3;
        public GameObject waterInBowl4;
        public GameObject waterInBottle;

        /// <summary>
        /// Mold number used in the asset paths; stays 1 when the parent has no selection
        /// (iceMoldIndex 0).
        /// </summary>
        private int bowlIndex = 1;
        /// <summary>
        /// Counts pours from 1 to 4. Each pour raises it once, so after the last pour it is 5 and
        /// later taps fall to the default cases.
        /// </summary>
        private int waterIndex = 1;

	    /// <summary>
	    /// First pouring spot, 0.6 right of and 2.9 above the first fill layer; set in Comeout once
	    /// the layer sprites are in place.
	    /// </summary>
	    private Vector3 waterToPos;

        void Start()
        {
            base.Start();
            water.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
        }

        protected override void Comeout()
        {
            base.Comeout();
            // Input stays off until the slide-in tween finishes, so the bottle can't be grabbed
            // while moving.
            disableDrag(water);
            disableTouch(water);
            UIManager.instance.LockScreen(2f);
            int index = GetComponentInParent<UnicornSundaeIceCream>().iceMoldIndex;
            if (index > 0)
            {
                bowlIndex = index;
            }
            bowl.GetComponent<DynamicAsset>().url = "UNICORN/4/ice/" + bowlIndex + ".png";
            // The four layers are loaded with suffixes _1, _3, _4 and _2 in that order. Step5 uses
            // the same mapping for its mold layers, so both steps show the same fill sections.
            waterInBowl1.GetComponent<DynamicAsset>().url = "UNICORN/4/ice/water" + bowlIndex + "_1.png";
            waterInBowl2.GetComponent<DynamicAsset>().url = "UNICORN/4/ice/water" + bowlIndex + "_3.png";
            waterInBowl3.GetComponent<DynamicAsset>().url = "UNICORN/4/ice/water" + bowlIndex + "_4.png";
            waterInBowl4.GetComponent<DynamicAsset>().url = "UNICORN/4/ice/water" + bowlIndex + "_2.png";

			waterToPos = new Vector3 (waterInBowl1.transform.position.x + 0.6f, waterInBowl1.transform.position.y + 2.9f, 0);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            // Killing tweens on the bottle first means the relative move of -4 on x starts from a
            // still object and is not blended with a leftover tween.
            DOTween.Kill (water);
            water.transform.DOKill (true);
            water.transform.DOBlendableMoveBy (new Vector3 (-4, 0, 0), 1.0f).OnComplete(() => {
                enableDrag(water);
				FingerScript.doJumpFinger (finger.transform, water.transform.position, waterToPos, 1.4f);
			});

            _nextButtonClick += nextButtonClick;
        }

        protected override void ResetOriData(GameObject go)
        {
            base.ResetOriData(go);
            // Sets the pour counter back so a replayed step starts at the first section.
            waterIndex = 1;
        }

        void Update()
        {

        }

        public void OnClickSingle(GameObject go)
        {
            switch (go.name) {
            case "Water":
                finger.SetActive (false);
                pouringWater ();
                break;
            default:
                break;
            }
        }

        private void OnDragEndAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
            switch (spriteDrag.gameObject.name)
            {
                case "Water":
				        finger.SetActive (false);
                        waterAction();
                        // Turning off SpriteDrag makes the drag a one-time action; from here the
                        // bottle reacts only to taps, which waterAction enables once the bottle
                        // arrives.
                        spriteDrag.enabled = false;
                    break;

                default:
                    break;
            }
        }

        private void waterAction()
        {
			water.transform.DOMove (waterToPos, 1.0f).OnComplete(() => { 
                water.GetComponent<SpriteTouch>().enabled = true;
				FingerScript.doUpdownFinger (finger.transform, water.transform.position);
			});
        }

        private void pouringWater()
        {
            // Touch stays off for the whole pour and return, so a second tap can't start an
            // overlapping sequence or skip a section.
            disableTouch(water);

            Sequence sequence = DOTween.Sequence();
            sequence.AppendCallback(delegate ()
            {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pouring juice.mp3"));
                water.GetComponent<DynamicAsset>().url = "icecream_cut/3/water1.png";
                waterInBottle.SetActive(true);
                // waterIndex has not been raised yet at this point, so this shows the section for
                // the pour now running.
                switch (waterIndex)
                {
                    case 1:
                        waterInBowl1.SetActive(true);
                        break;

                    case 2:
                        waterInBowl2.SetActive(true);
                        break;

                    case 3:
                        waterInBowl3.SetActive(true);
                        break;

                    case 4:
                        waterInBowl4.SetActive(true);
                        break;

                    default:
                        break;
                }
            });
            // The pour animation lasts 2 s before the bottle returns upright and moves on.
            sequence.AppendInterval(2f);
            sequence.AppendCallback(delegate ()
            {
                water.GetComponent<DynamicAsset>().url = "icecream_cut/3/water0.png";
                waterInBottle.SetActive(false);
                switch (waterIndex)
                {
                    case 1:
						waterInBowl1.SetActive (true);
                        // Moves the bottle to the next spot, measured from layer 1: (+0.6, +1.9)
                        // after pour 1, (+2.4, +1.9) after pour 2, (+2.4, +2.9) after pour 3. The
                        // counter rises and touch returns only when the move completes.
                        water.transform.DOMove(new Vector3(waterInBowl1.transform.position.x + 0.6f, waterInBowl1.transform.position.y + 1.9f, 0), 1.0f).OnComplete(()=>
                        {
                            enableTouch(water);
                            waterIndex++;
                        });
                        break;

                    case 2:
						waterInBowl2.SetActive (true);
                        water.transform.DOMove(new Vector3(waterInBowl1.transform.position.x + 2.4f, waterInBowl1.transform.position.y + 1.9f, 0), 1.0f).OnComplete(()=>
                        {
                            enableTouch(water);
                            waterIndex++;
                        });
                        break;

                    case 3:
						waterInBowl3.SetActive (true);
                        water.transform.DOMove(new Vector3(waterInBowl1.transform.position.x + 2.4f, waterInBowl1.transform.position.y + 2.9f, 0), 1.0f).OnComplete(()=>
                        {
                            enableTouch(water);
                            waterIndex++;
                        });
                        break;

                    case 4:
						waterInBowl4.SetActive (true);
                        // Last pour: touch stays off, the bottle slides out on x, and the step can
                        // finish.
                        disableTouch(water);
                        waterIndex++;
                        water.transform.DOMoveX(exitPositionX, exitTime);
                        showNextButton();

                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Well done.mp3"));
                        break;

                    default:
                        break;
                }
            });
        }

        private void nextButtonClick()
        {
            goStep(5);
        }
    }
}
