/*
 * Guides the player through pouring three ingredients into a bowl in a fixed order. Start slides
 * the almond box, the vanilla box and the cream bowl 7 units to the left, makes only the almond
 * box draggable, and subscribes one end-drag handler to all three. Dropping an item runs its pour
 * animation. The pour's last callback reveals the ingredient in the bowl, sends the item away and
 * enables the next item. The third pour shows the next button, which goes to step 5.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Module4_MacornIceCream
{
    public class Step4 : StepBase
    {
        /// <summary>
        /// Targets stay hidden until the matching ingredient is poured, and each pour's final
        /// callback activates its target. Each target's position also sets where the ingredient
        /// hovers and where the finger hint points.
        /// </summary>
        public GameObject almomdsInBowl;
        public GameObject vanillaInBowl;
        public GameObject creamInBowl;

        /// <summary>
        /// Draggable sources that slide in at Start. Each must carry a SpriteDrag component,
        /// because Start subscribes to it without a null check.
        /// </summary>
        public GameObject almomdsBox;
        public GameObject vanillaBox;
        public GameObject creamBowl;
        /// <summary>
        /// Cream shown inside the little bowl. It is hidden once that bowl has been poured into the
        /// big one.
        /// </summary>
        public GameObject creamInLittleBowl;

        /// <summary>
        /// Horizontal shift for the entrance slide: a source starting at x = 5 ends at x = -2.
        /// </summary>
        private const float boxOffsetX = -7.0f;

        public Step4()
        {

        }

        // Use this for initialization
        void Start()
        {
            base.Start();

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            // Only the almond box becomes draggable here, once its slide finishes. Vanilla and the
            // little bowl get enableDrag only from the previous pour's callback, which forces the
            // order almonds, vanilla, cream.
            almomdsBox.transform.DOBlendableMoveBy(new Vector3(boxOffsetX, 0.0f, 0.0f), 1.0f).OnComplete(() =>
            {
                enableDrag(almomdsBox);

                FingerScript.doJumpFinger(finger.transform,
                    almomdsBox.transform.TransformPoint(Vector3.zero),
                    almomdsInBowl.transform.position, 1.4f);
            });

            vanillaBox.transform.DOBlendableMoveBy(new Vector3(boxOffsetX, 0.0f, 0.0f), 1.0f);
            creamBowl.transform.DOBlendableMoveBy(new Vector3(boxOffsetX, 0.0f, 0.0f), 1.0f);

            // All three sources share one end-drag handler, which tells them apart by GameObject
            // name.
            almomdsBox.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            vanillaBox.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            creamBowl.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;

            _nextButtonClick += OnNextButtonClick;
        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnDragEndAction(SpriteDrag spriteDrag)
        {
            FingerScript.HideFinger(finger);

            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
            // Names must match exactly (Almomds, Vanilla, LittleBowl); any other name falls to
            // default and nothing happens. Disabling the SpriteDrag after a drop stops a second
            // drag from replaying the pour.
            switch (spriteDrag.gameObject.name)
            {
                case "Almomds":
                    almomdsAction(almomdsBox);
                    spriteDrag.enabled = false;
                    break;
                case "Vanilla":
                    vanillaAction(vanillaBox);
                    spriteDrag.enabled = false;
                    break;
                case "LittleBowl":
                    littleBowlAction(creamBowl);
                    spriteDrag.enabled = false;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Moves the box to 3 units above the almond target with z forced to 0, so a target at (1,
        /// -2) gives (1, 1, 0). It then tips the box by -90 degrees. One callback plays the sounds,
        /// reveals the almonds, resets the box's rotation, sends it off to exitPositionX, and hands
        /// the drag turn and the finger hint to the vanilla box.
        /// </summary>
        void almomdsAction(GameObject go)
        {
            Sequence s = DOTween.Sequence();
            s.Append(go.transform.DOMove(new Vector3(almomdsInBowl.transform.position.x,
                almomdsInBowl.transform.position.y + 3.0f, 0.0f), 1.0f));

            s.Append(go.transform.DORotate(new Vector3(0.0f, 0.0f, -90.0f), 0.5f));

            s.AppendCallback(() =>
                             {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pour Cereal.mp3"));
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Sweet.mp3"));
                almomdsInBowl.SetActive(true);

                go.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f));
                go.transform.DOMoveX(exitPositionX, exitTime);

                enableDrag(vanillaBox);

                FingerScript.doJumpFinger(finger.transform,
                    vanillaBox.transform.TransformPoint(Vector3.zero),
                    vanillaInBowl.transform.position, 1.4f);

            });
        }

        /// <summary>
        /// Same pattern as the almond pour, but tipping the other way (+90 degrees) over 1 second.
        /// The callback reveals the vanilla and passes the turn to the cream bowl.
        /// </summary>
        void vanillaAction(GameObject go)
        {
            Sequence s = DOTween.Sequence();
            s.Append(go.transform.DOMove(new Vector3(vanillaInBowl.transform.position.x,
                vanillaInBowl.transform.position.y + 3.0f, 0.0f), 1.0f));

            s.Append(go.transform.DORotate(new Vector3(0.0f, 0.0f, 90.0f), 1.0f));

            s.AppendCallback(() =>
                             {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Water drop.mp3"));
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good.mp3"));

                vanillaInBowl.SetActive(true);

                go.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f));
                go.transform.DOMoveX(exitPositionX, exitTime);

                enableDrag(creamBowl);

                FingerScript.doJumpFinger(finger.transform,
                    creamBowl.transform.TransformPoint(Vector3.zero),
                    creamInBowl.transform.position, 1.4f);
            });
        }

        /// <summary>
        /// Final pour: it swaps the cream from the little bowl to the big one. Instead of enabling
        /// another item, it shows the next button, whose click handler from Start moves to step 5.
        /// </summary>
        void littleBowlAction(GameObject go)
        {
            Sequence s = DOTween.Sequence();
            s.Append(go.transform.DOMove(new Vector3(creamInBowl.transform.position.x,
                creamInBowl.transform.position.y + 3.0f, 0.0f), 1.0f));

            s.Append(go.transform.DORotate(new Vector3(0.0f, 0.0f, 90.0f), 1.0f));

            s.AppendCallback(() =>
                             {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pouring suace.mp3"));
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Wow you are very talented.mp3"));

                creamInBowl.SetActive(true);
                creamInLittleBowl.SetActive(false);

                go.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f));
                go.transform.DOMoveX(exitPositionX, exitTime);

                showNextButton();
            });
        }

        void OnNextButtonClick()
        {
            goStep(5);
        }
    }
}
