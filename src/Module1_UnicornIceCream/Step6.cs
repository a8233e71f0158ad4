/*
 * Runs the fruit-cutting step: a knife slides in, and the player drags it onto each guide line of
 * the chosen fruit to cut it slice by slice. InitFruit finds that fruit's board and collects its
 * guide lines and slices by name, and cutNumber points at the next line. Drag start shows and
 * aligns the line, and drag end disables dragging and sends the knife to the line. Cuting then
 * plays the chop, spreads the slices, and returns the knife. Dragging is re-enabled after each cut
 * until every line is used, and then the next button appears.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System;

namespace Module1_UnicornIceCream
{
    public class Step6 : StepBase
    {
        public GameObject knife;
        public GameObject borad;             

        /// <summary>
        /// Default board name, kept when the parent's fruitName is empty.
        /// </summary>
        private string fruitName = "watermelon";
        private List<GameObject> lines;
        /// <summary>
        /// Index of the next line and slice to cut; runs from 0 to lines.Count.
        /// </summary>
        private int cutNumber;
        private List<GameObject> cuts;
        /// <summary>
        /// Rest position recorded after the slide-in, and the knife returns there after every cut.
        /// </summary>
        private Vector3 knifeOriPos;

        void Start()
        {
            base.Start();
            knife.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
            knife.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
        }

        protected override void Comeout()
        {
            base.Comeout();
            _nextButtonClick += nextButtonClick;
            UIManager.instance.LockScreen(2f);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            // Must run before the tween's completion callback, which reads lines[0] for the finger
            // hint.
            InitFruit();
            knife.transform.DOBlendableMoveBy (new Vector3 (-3, 0, 0), 1.0f).OnComplete(() => {
                enableDrag(knife);
				knifeOriPos = knife.transform.position;
				FingerScript.doJumpFinger(finger.transform, knifeOriPos, lines[0].transform.TransformPoint(Vector3.zero), 1.4f);
			});
        }

        protected override void ResetOriData(GameObject go)
        {
            base.ResetOriData(go);
            cutNumber = 0;
        }

        private void InitFruit()
        {
            string fruit = GetComponentInParent<UnicornSundaeIceCream> ().fruitName;
            if (fruit.Length > 0)
            {
                fruitName = fruit;
            }
            lines = new List<GameObject>();
            GameObject itemBorad = borad.transform.Find(fruitName).gameObject;
            itemBorad.SetActive(true);
            GameObject fruitLine = itemBorad.transform.Find("Line").gameObject;
            // Children must be named Line1 to LineN, where N is the child count, because they are
            // looked up by name rather than by index; each starts hidden until its turn.
            for (int i = 0; i < fruitLine.transform.childCount; i++)
            {
                GameObject line = fruitLine.transform.Find("Line" + (i+1)).gameObject;
                lines.Add(line);
                line.SetActive(false);
            }

            cuts = new List<GameObject>();
            GameObject itemCut = itemBorad.transform.Find("Cut").gameObject;
            // Slices are looked up the same way, by the names "1" to "N", so cuts[i] pairs with
            // lines[i].
            for (int i = 0; i < itemCut.transform.childCount; i++)
            {
                GameObject cut = itemCut.transform.Find("" + (i + 1)).gameObject;
                cuts.Add(cut);
            }
        }

        void Update()
        {

        }

        private void OnDragBeginAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragBeginAction: " + spriteDrag.gameObject.name);
            switch (spriteDrag.gameObject.name)
            {
                case "Knife":
					FingerScript.HideFinger (finger);
                    // Once every line is cut, starting a drag does nothing here.
                    if (cutNumber < lines.Count)
                    {
                        knife.GetComponent<DynamicAsset>().url = "UNICORN/6/knife0.png";
                        lines[cutNumber].SetActive(true);
                        knife.transform.localRotation = lines[cutNumber].transform.localRotation;
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Be careful don't cut your fingers.mp3"));
                    }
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
                case "Knife":
                    KnifeAction();
                    // Dragging stays off while the knife animates; Cuting turns it back on only if
                    // lines remain.
                    spriteDrag.enabled = false;
                    break;

                default:
                    break;
            }
        }

        private void KnifeAction()
        {
            if (cutNumber < lines.Count)
            {
                // The knife's target is 1 unit below the line's position.
                knife.transform.DOMove(lines[cutNumber].transform.position + new Vector3(0, -1, 0), 1.0f).OnStart(delegate ()
                {
                    
                }).OnComplete(delegate ()
                {
                    Cuting();
                });
            }
        }

        private void nextButtonClick()
        {
            goStep(7);
        }

        private void Cuting()
        {
            Sequence sequence = DOTween.Sequence();
            int knifeOriZOrder = knife.GetComponent<SpriteRenderer>().sortingOrder;
            // Drawing the knife one order below the current slice makes the blade look as if it
            // passes into the fruit during the chop.
            knife.GetComponent<SpriteRenderer>().sortingOrder = cuts[cutNumber].GetComponent<SpriteRenderer>().sortingOrder - 1;
            sequence.Append(knife.transform.DOBlendableLocalMoveBy(new Vector3(0, 0.5f, 0), 0.5f));
            sequence.AppendCallback(delegate ()
            {
                lines[cutNumber].SetActive(false);
            });
            sequence.Append(knife.transform.DOBlendableLocalMoveBy(new Vector3(0, -0.5f, 0), 0.5f));
            sequence.AppendCallback(delegate () {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Cut food.mp3"));
                knife.GetComponent<SpriteRenderer>().sortingOrder = knifeOriZOrder;
                knife.GetComponent<DynamicAsset>().url = "UNICORN/6/knife1.png";
                knife.transform.localRotation = Quaternion.Euler(Vector3.zero);
                // Every slice up to the current one moves 0.1 right, so earlier slices drift
                // further. With 3 lines, slices 1, 2 and 3 end up shifted by 0.3, 0.2 and 0.1.
                for (int i = 0; i < cutNumber+1; i++)
                {
                    cuts[i].transform.position += new Vector3(0.1f, 0, 0);
                }
            });
            // Append returns the sequence, so this OnComplete runs after the whole chop sequence,
            // including the return move, and only then is cutNumber advanced.
            sequence.Append(knife.transform.DOMove(knifeOriPos, 1.0f)).OnComplete(delegate ()
            {
                cutNumber++;
                if (cutNumber < lines.Count)
                {
                    enableDrag(knife);
                }
                else
                {
                    showNextButton();
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great.mp3"));
                }
            });
        }
    }
}
