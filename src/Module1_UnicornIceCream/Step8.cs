/*
 * Shows the mixer choice panel: machinePanel pops from zero scale back to its stored scale over
 * half a second, with a sound and a voice line. When the pop finishes, blender2's click handler is
 * set up with a video lock, and a click is routed by object name to step "9_1" or step 9.
 */
using UnityEngine;
using DG.Tweening;

namespace Module1_UnicornIceCream
{
    public class Step8 : StepBase
    {
        public GameObject machinePanel;
        public GameObject blender1;
        public GameObject blender2;

        // Use this for initialization
        void Start()
        {
            base.Start();
        }

        protected override void Comeout()
        {
            base.Comeout();

            // The scale is saved before it is zeroed so the tween can restore the scale set up in
            // the scene.
            Vector3 ls = machinePanel.transform.localScale;
            machinePanel.transform.localScale = new Vector3(0, 0, 1);
            machinePanel.SetActive(true);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Window pop up.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Try automatic food mixer to mix your food even quicker.mp3"));
            machinePanel.transform.DOScale(ls, 0.5f).OnComplete(() =>
            {
            // 注册按钮的事件

            ButtonClickHandle buttonClick = blender2.transform.GetComponent<ButtonClickHandle>();
                // Adds a ButtonClickHandle at runtime when blender2 lacks one, so the subscription
                // below always has a target.
                if (buttonClick == null)
                {
                    buttonClick = blender2.AddComponent<ButtonClickHandle>();
                }

                Transform popTrans = GameObject.Find("Canvas/ShopCanvas").transform;
                buttonClick.popCanvas = popTrans.transform;
                buttonClick.onClick += OnClickSingle;

            buttonClick.InitLock(ItemType.eUnicornFoodMachine, -1, false, LockType.eVideoLock);
            });
        }



        // Update is called once per frame
        void Update()
        {

        }
        public void OnClickSingle(GameObject go)
        {
            Debug.Log("go.name: " + go.name);
            ButtonClickHandle buttonClick = blender2.transform.GetComponent<ButtonClickHandle>();
            // The handler is removed from blender2 before navigating so a second click cannot
            // trigger another step change.
            buttonClick.onClick -= OnClickSingle;
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great choice.mp3"));
            // Blender1 leads to the hand-crank mixer "9_1" and Blender2 to the automatic mixer at
            // step 9.
            switch (go.name)
            {
                case "Blender1":
                    goStep("9_1");
                    break;
                case "Blender2":
                    goStep(9);
                    break;
                default:
                    break;
            }
        }
    }
}
