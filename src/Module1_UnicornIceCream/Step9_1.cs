/*
 * Runs the hand-crank mixer, where the mix only advances while the player drags the turn crank.
 * Comeout builds the same fruit and ice cup clones as the automatic blender; mix() then creates
 * the 16-second star sequence and all fade tweens and immediately pauses them. turnOnSpoon2 and
 * turnOffSpoon2 toggle the pause on mixSeq and on each entry in tweeners, guarded by working so on
 * and off always alternate. Drag begin starts the crank sound, each drag event spins the crank and
 * resumes the mix, and drag end pauses it. When the fourth star appears, the final callback pauses
 * everything and shows the next button, which returns to step 2.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections.Generic;

namespace Module1_UnicornIceCream
{
    public class Step9_1 : StepBase
    {
        public GameObject cup;
        public GameObject spoon2;
        public GameObject turn;
        public GameObject mixture;
        public GameObject TurnButton;
        public GameObject fruit;
        public GameObject ice;

        public GameObject fruits;
        public GameObject ices;
        GameObject icesColone;
        GameObject fruitsColone;

        Vector3 turnOriPos;
        Vector3 cupInSpoon2Pos = new Vector3(-0.14f, -2, 0);
        Vector3 cupInSpoon1Pos = new Vector3(1.36f, -1.32f, 0);
        string fruitName = "lemon";
        int iceMoldIndex = 3;

        Sequence mixSeq;

        bool working;
        List<Tweener> tweeners;
        // Use this for initialization
        void Start()
        {
            base.Start();
            // The finger hint points 1.6 units above TurnButton in its local space. The drag
            // subscriptions are made in Start, so they happen once rather than on each entry.
            Vector3 pos = TurnButton.transform.TransformPoint(Vector3.zero+new Vector3(0,1.6f,0));
            FingerScript.doUpdownFinger(finger.transform, pos);
            turn.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
            turn.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            turn.GetComponent<SpriteDrag>().OnDragAction += OnDragAction;
        }
        protected override void Comeout()
        {
            base.Comeout();
            if (GetComponentInParent<UnicornSundaeIceCream>().iceMoldIndex > 0)
                iceMoldIndex = GetComponentInParent<UnicornSundaeIceCream>().iceMoldIndex;
            if (GetComponentInParent<UnicornSundaeIceCream>().fruitName.Length > 0)
                fruitName = GetComponentInParent<UnicornSundaeIceCream>().fruitName;
            fruitsColone = Instantiate(Resources.Load<GameObject>("Prefabs/Module1_UnicornIceCream/Step9/" + fruitName + "InCup"));
            fruitsColone.transform.position = fruits.transform.position;
            fruitsColone.transform.parent = fruits.transform.parent;
            fruits.SetActive(false);

            icesColone = Instantiate(Resources.Load<GameObject>("Prefabs/Module1_UnicornIceCream/Step9/IceInCup" + iceMoldIndex));
            icesColone.transform.position = ices.transform.position;
            icesColone.transform.parent = ices.transform.parent;
            ices.SetActive(false);

            mixture.GetComponent<DynamicAsset>().url = "UNICORN/2/mix/" + fruitName + ".png";
            // The list must exist before mix() runs, because mix() fills it.
            tweeners = new List<Tweener>();
            mixSeq = mix();

            // Saved so OnDragAction can pin the crank in place while it spins.
            turnOriPos = turn.transform.position;

            //安卓机初始化太慢,需要延迟LockScreen
            UIManager.instance.LockScreen(2);

            _nextButtonClick += nextButtonClick;//按钮被注册了监听方法
        }
        protected override void ResetOriData(GameObject go)
        {
            base.ResetOriData(go);
            mixture.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        }

        // Update is called once per frame
        void Update()
        {

        }
        void OnDragBeginAction(SpriteDrag spriteDrag)
        {
            AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Handeled ice crusher.mp3"), 1, true);

        }
        void OnDragAction(SpriteDrag spriteDrag)
        {
            // Each drag event turns the crank 10 degrees clockwise, so 36 events make a full turn;
            // resetting the position cancels the drag's movement.
            turn.transform.Rotate(0, 0, -10, Space.Self);
            turn.transform.position = turnOriPos;
            // Called on every drag event; the working guard turns the repeats into no-ops.
            turnOnSpoon2();
            FingerScript.HideFinger(finger);

        }
        void OnDragEndAction(SpriteDrag spriteDrag)
        {
            AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Handeled ice crusher.mp3"));
            turnOffSpoon2();
            switch (spriteDrag.gameObject.name)
            {
                case "Turn":
                    break;

                default:
                    break;
            }

        }
        public void OnClickSingle(GameObject go)
        {
            switch (go.name)
            {
                case "TurnButton":
                    turnOnSpoon2();
                    break;

                default:
                    break;
            }

        }

        void turnAction()
        {

        }
        void turnOnSpoon2()
        {
            // Without this guard, a second call would toggle the tweens back to paused while
            // working stays true.
            if (working) return;
            working = true;
            mixSeq.TogglePause();
            for (int i = 0; i < tweeners.Count; i++)
            {
                tweeners[i].TogglePause();
            }
        }
        void turnOffSpoon2()
        {
            if (!working) return;
            working = false;
            mixSeq.TogglePause();
            for (int i = 0; i < tweeners.Count; i++)
            {
                tweeners[i].TogglePause();
            }
        }
        /// <summary>
        /// Same staging as the automatic blender: a 4-second wait, then star pStep.
        /// </summary>
        void mix(int pStep, Sequence seq)
        {
            seq.AppendInterval(4f);
            seq.AppendCallback(() =>
            {
                transform.Find("Progress/Star" + pStep).gameObject.SetActive(true);
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));
            });
        }
        Sequence mix()
        {
            Sequence seq = DOTween.Sequence();
            int step = 1;
            mix(step++, seq);
            mix(step++, seq);
            mix(step++, seq);
            mix(step++, seq);
            // Fires only after 16 seconds of unpaused time; its turnOffSpoon2 pauses everything,
            // so the drag-end call that follows returns early.
            seq.AppendCallback(() =>
            {
                turnOffSpoon2();
                //完成
                showNextButton();
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Yummy.mp3"));
            });

            tweeners.Add(mixture.GetComponent<SpriteRenderer>().DOFade(1, 16f));
            // The fade-out tween is created inside OnComplete, which can only fire while the mix
            // is running, so it starts playing like the rest; adding it to the list keeps later
            // toggles in step with it.
            tweeners.Add(fruit.GetComponent<SpriteRenderer>().DOFade(1, 4).OnComplete(
                () => { tweeners.Add(fruit.GetComponent<SpriteRenderer>().DOFade(0, 12)); }));
            tweeners.Add(ice.GetComponent<SpriteRenderer>().DOFade(1, 4).OnComplete(
                () => { tweeners.Add(ice.GetComponent<SpriteRenderer>().DOFade(0, 12)); }));

            for (int i = 0; i < fruitsColone.transform.childCount; i++)
            {
                GameObject mix = fruitsColone.transform.Find("Mix" + (i + 1)).gameObject;
                tweeners.Add(mix.GetComponent<SpriteRenderer>().DOFade(0, 4));
            }

            for (int i = 0; i < icesColone.transform.childCount; i++)
            {
                GameObject mix = icesColone.transform.Find("Mix" + (i + 1)).gameObject;
                tweeners.Add(mix.GetComponent<SpriteRenderer>().DOFade(0, 4));
            }

            // DOTween tweens start playing as soon as they are created, so everything is paused
            // here and nothing advances until the first turnOnSpoon2.
            seq.TogglePause();
            for (int i = 0; i < tweeners.Count; i++)
            {
                tweeners[i].TogglePause();
            }
            return seq;

        }


        void nextButtonClick()
        {
            goStep(2);
            transform.parent.GetComponentInChildren<Step2>().OnIceCreamMakeDone();
        }
    }
}
