/*
 * Runs the cone-rolling step. The roll tool slides to x 1.85 over 2 s and then becomes draggable.
 * Dropping it sends it to a fixed spot and enables its touch handler. Tapping it then plays the
 * rolling animation, and after 1 s it swaps in the cone, which rotates and scales into place. The
 * next button appears once that finishes and leads to step 8.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Module2_RoseIceCream
{
    public class Step7 : StepBase
    {
        public GameObject roll;
        public GameObject roll2;
        public GameObject rollTool;
        public GameObject cone1;

        // Use this for initialization
        void Start()
        {
            UIManager.instance.LockScreen(2.0f);

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            // DOMoveX changes only the world X, so the tool keeps its Y and Z.
            rollTool.transform.DOMoveX(1.85f, 2.0f)
            .OnComplete(() =>
            {
                enableDrag(rollTool);
            });
            rollTool.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;

            _nextButtonClick += nextButtonClick;
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void OnClickSingle(GameObject go)
        {
            Debug.Log("go.name: " + go.name);
            switch (go.name)
            {
                case "RollTool":
                    {
                        startRool();
                        // Touch is turned off after the first tap so rolling cannot be started a
                        // second time.
                        rollTool.GetComponent<SpriteTouch>().enabled = false;
                        break;
                    }
            }

        }

        void OnDragEndAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
            switch (spriteDrag.gameObject.name)
            {
                case "RollTool":
                    {
                        roolToolAction();
                        spriteDrag.enabled = false;
                        break;
                    }
            }
        }

        /// <summary>
        /// Wherever the tool is released, it moves to (-0.58, -1.34). Touch is enabled only once it
        /// arrives, so a tap cannot start rolling while it is still moving.
        /// </summary>
        void roolToolAction()
        {
            var s = DOTween.Sequence();
            float x = -0.58f;
            float y = -1.34f;
            s.Append(rollTool.transform.DOMove(new Vector3(x, y, 0.0f), 2.0f));
            s.AppendCallback(() =>
            {
                rollTool.GetComponent<SpriteTouch>().enabled = true;
            });
        }

        void startRool()
        {
            roll.SetActive(true);
            rollTool.SetActive(false);
            // The root sprite is hidden, and the child "Roll_Working" plus the "StartRolling"
            // animator trigger show the rolling motion instead.
            roll.GetComponent<SpriteRenderer>().enabled = false;
            roll.transform.Find("Roll_Working").gameObject.SetActive(true);
            roll.GetComponentInChildren<Animator>().SetTrigger("StartRolling");

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Rolling pin.mp3"));

            var seq = DOTween.Sequence();
            seq.AppendInterval(1.0f);
            seq.AppendCallback(() =>
            {
                cone1.SetActive(true);
                roll.SetActive(false);
                // The cone rotates to zero and scales to 1 over 1 s. Roll2, the next button and
                // the voice-over wait until the scale tween completes.
                cone1.transform.DORotate(new Vector3(0,0,0),1.0f);
                cone1.transform.DOScale(1.0f,1.0f)
                .OnComplete(()=> {
                    // Roll2 is moved to world Y 10.
                    roll2.transform.DOMoveY(10.0f,1.0f);

                    showNextButton();

                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Fabulous.mp3"));
                });
            });
        }

        void nextButtonClick()
        {
            goStep(8);
        }
    }
}
