/*
 * Runs the step where the player drags two small bowls, ice first and then fruit, onto a mold. On
 * entry it reads the chosen fruit name and ice mold index from the parent UnicornSundaeIceCream,
 * builds the matching bowl prefabs at the placeholder bowls' positions and moves both 6.5 units
 * left over one second, with drag enabled only on the current bowl. Dropping a bowl runs a tween
 * sequence that tips it over the mold, moves its MixInLittleBowl child onto mixInMold and sends
 * the bowl off along x. bowlIndex (1, then 2) and curBowl carry progress from one drop to the
 * next, and after the second drop the next button leads to step 8.
 */
using UnityEngine;
using DG.Tweening;
using System;

namespace Module1_UnicornIceCream
{
    public class Step7 : StepBase
    {
        public GameObject mixInMold;
        public GameObject mold;
        public GameObject iceBowl;
        public GameObject fruitBowl;
        /// <summary>
        /// Defaults that stay in use unless the parent supplies a non-empty fruit name or an ice
        /// mold index above zero.
        /// </summary>
        string fruitName = "lemon";
        int iceMoldIndex = 3;

        public GameObject iceBowlColone;
        public GameObject fruitBowlColone;

        int bowlIndex;
        GameObject curBowl;
        /// <summary>
        /// Keeps each bowl's detached MixInLittleBowl at slot bowlIndex - 1, so only slots 0 and 1
        /// are ever filled.
        /// </summary>
        GameObject[] mixInBowls = new GameObject[4];

        // Use this for initialization
        void Start()
        {
            base.Start();
        }

        protected override void Comeout()
        {
            base.Comeout();
            // Only positive values override the default; for example, a parent iceMoldIndex of 0
            // keeps 3, so the prefab path ends in "IceInBowl3".
            if (GetComponentInParent<UnicornSundaeIceCream>().iceMoldIndex > 0)
                iceMoldIndex = GetComponentInParent<UnicornSundaeIceCream>().iceMoldIndex;
            if (GetComponentInParent<UnicornSundaeIceCream>().fruitName.Length > 0)
                fruitName = GetComponentInParent<UnicornSundaeIceCream>().fruitName;
            // The prefab name is built from the fruit name, for example "lemonInBowl", and the
            // clone takes the placeholder's position and parent.
            fruitBowlColone = Instantiate(Resources.Load<GameObject>("Prefabs/Module1_UnicornIceCream/Step7/" + fruitName + "InBowl"));
            fruitBowlColone.transform.position = fruitBowl.transform.position;
            fruitBowlColone.transform.parent = fruitBowl.transform.parent;

            iceBowlColone = Instantiate(Resources.Load<GameObject>("Prefabs/Module1_UnicornIceCream/Step7/IceInBowl" + iceMoldIndex));
            iceBowlColone.transform.position = iceBowl.transform.position;
            iceBowlColone.transform.parent = iceBowl.transform.parent;
            // Both clones start non-draggable; bowlAction then enables drag on curBowl alone.
            disableDrag(iceBowlColone);
            disableDrag(fruitBowlColone);
            bowlAction();

            ScheduleManager.Schedule(() =>
            {
                // By the time this runs one second later, bowlAction has already set curBowl to
                // the ice bowl, so the finger hint jumps from that bowl to the mold.
                FingerScript.doJumpFinger(finger.transform, curBowl.transform.position, mold.transform.TransformPoint(Vector3.zero), 1.4f);
            }, 1f);
            _nextButtonClick += nextButtonClick;//按钮被注册了监听方法
        }


        protected override void ResetOriData(GameObject go)
        {
            base.ResetOriData(go);
            // Clears progress so the next entry starts over; bowlAction then sets it to 1.
            bowlIndex = 0;
            for (int i = 0; i < 2; i++)
            {
                GameObject go1 = mixInBowls[i];
                if (go1 != null)
                    go1.SetActive(false);
            }
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void showBowl(string[] pMakeResults)
        {
            for (int i = 0; i < pMakeResults.Length; i++)
            {
                // Child paths are 1-based, so result 0 goes to "LittleBowl1/MixInLittleBowl"; each
                // such child must exist and carry a DynamicAsset.
                DynamicAsset dy = transform.Find("LittleBowl" + (i + 1) + "/MixInLittleBowl").gameObject.GetComponent<DynamicAsset>();
                dy.url = pMakeResults[i];
                dy.LoadSprite();

            }

        }

        void bowlAction()
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));

            float x = -6.5f;
            // Kills tweens on the GameObject, then completes and kills those on its transform, so
            // the new relative move does not stack on a move that is still running.
            DOTween.Kill(iceBowlColone, false);
            iceBowlColone.transform.DOKill(true);
            iceBowlColone.transform.DOBlendableMoveBy(new Vector3(x, 0, 0), 1);
            disableDrag(iceBowlColone);
            // Both bowls report to the same handler; littleBowlAction animates curBowl, so the
            // bowl order comes from curBowl and bowlIndex rather than from which object fired.
            iceBowlColone.GetComponent<SpriteDrag>().OnEndDragAction += OnEndDragAction;


            DOTween.Kill(fruitBowlColone, false);
            fruitBowlColone.transform.DOKill(true);
            fruitBowlColone.transform.DOBlendableMoveBy(new Vector3(x, 0, 0), 1);
            disableDrag(fruitBowlColone);
            fruitBowlColone.GetComponent<SpriteDrag>().OnEndDragAction += OnEndDragAction;


            bowlIndex = 1;
            curBowl = iceBowlColone;
            enableDrag(curBowl);


        }

        public void OnClickSingle(GameObject go)
        {
            Debug.Log("go.name: " + go.name);

        }
        void OnEndDragAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
            littleBowlAction(spriteDrag.gameObject);
            // Disabling the SpriteDrag stops a poured bowl from being dragged again.
            spriteDrag.enabled = false;
            FingerScript.HideFinger(finger);
        }
        void littleBowlAction(GameObject go)
        {
            Sequence seq = DOTween.Sequence();
            // x stays 0 in every case. The first bowl uses a fixed y of 0.5, so its contents land
            // 0.5 below mixInMold's centre; the fruit bowl lands anywhere within 0.5 of it.
            Vector2 randomVec = new Vector2(0, UnityEngine.Random.Range(-0.5f, 0.5f));
            if (bowlIndex == 1)
                randomVec = new Vector2(0, 0.5f);
            // The bowl moves to 2 units above the mold in 1 second, then rotates 90 degrees in 0.5
            // seconds to pour.
            seq.Append(curBowl.transform.DOMove(new Vector3(mold.transform.position.x + randomVec.x, mold.transform.position.y + 2, 0), 1));
            seq.Append(curBowl.transform.DORotate(new Vector3(0, 0, 90), 0.5f));
            seq.AppendCallback(() =>
            {
                GameObject mixInBowl = curBowl.transform.Find("MixInLittleBowl").gameObject;
                // Reparenting the contents to the step keeps them at the mold when the bowl moves
                // away, and the array entry lets ResetOriData hide them.
                mixInBowl.transform.parent = transform;
                mixInBowls[bowlIndex - 1] = mixInBowl;

                mixInBowl.transform.DOMove(new Vector3(mixInMold.transform.position.x + randomVec.x, mixInMold.transform.position.y - randomVec.y, 0), 0.1f).OnComplete(
                    () =>
                    {
                    mixInBowl.transform.rotation = Quaternion.Euler(Vector3.zero);
                    curBowl.transform.rotation = Quaternion.Euler(Vector3.zero);
                    curBowl.transform.DOMoveX(exitPositionX, exitTime);
                    // The sound is picked before bowlIndex is incremented: 1 plays falling ice and
                    // 2 plays pouring juice.
                    switch (bowlIndex)
                        {
                            case 2:
                                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pouring juice.mp3"));
                                break;
                            case 1:
                                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ice cubes fall.mp3"));
                                break;
                            default:
                                break;
                        }
                        // After the ice bowl (index 1), control passes to the fruit bowl; after
                        // the fruit bowl (index 2), the step is complete.
                        if (bowlIndex < 2)
                        {
                            bowlIndex++;
                            curBowl = fruitBowlColone;
                            enableDrag(curBowl);

                        }
                        else
                        {
                        // 显示了按钮,用户已经完成了这关学习，可以进入下一个了。
                        showNextButton();
                            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good.mp3"));
                        }


                    }
                    );
            });


        }

        // override
        protected virtual void nextButtonClick()
        {
            goStep("8");
        }
    }
}
