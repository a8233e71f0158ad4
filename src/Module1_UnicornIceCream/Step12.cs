using UnityEngine;
using DG.Tweening;

namespace Module1_UnicornIceCream
{
    /// <summary>
    /// 加冰淇淋球 (add the ice cream): a scoop with a ball of ice cream in the flavour poured slides in,
    /// and a tap on it (its SpriteTouch's onClick bound to OnClickSingle) puts the ball on top of the
    /// slushy and ice from Step11. The next button hands the water, the ice and the ice cream on to
    /// Step13.
    /// </summary>
    public class Step12 : StepBase
    {
        public GameObject cup;
        public GameObject waterInCup;
        public GameObject iceInCup;
        public GameObject scoop;
        public GameObject icecreamInScoop;
        public GameObject icecreamInCup;
        public string waterFilePath = string.Empty;
        public string iceFilePath = string.Empty;

        private string icecreamFilePath = "UNICORN/12/icecream/lemon.png";

        void Start()
        {
            base.Start();
            // Start runs after Step11 has set the paths on the step it switched to.
            string cupFilePath = GetComponentInParent<UnicornSundaeIceCream>().cupFilePath1;
            if (!string.IsNullOrEmpty(cupFilePath))
            {
                cup.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(cupFilePath);
            }
            if (waterFilePath.Length > 0)
            {
                waterInCup.GetComponent<DynamicAsset>().url = waterFilePath;
            }
            if (iceFilePath.Length > 0)
            {
                iceInCup.GetComponent<DynamicAsset>().url = iceFilePath;
            }
            // The ice cream takes the flavour of the slushy poured (its file name), which need not be the last one made.
            if (waterFilePath.Length > 0)
            {
                icecreamFilePath = "UNICORN/12/icecream/" + System.IO.Path.GetFileName(waterFilePath);
            }
            icecreamInScoop.GetComponent<DynamicAsset>().url = icecreamFilePath;
            icecreamInCup.GetComponent<DynamicAsset>().url = icecreamFilePath;
            icecreamInScoop.SetActive(true);
            icecreamInCup.SetActive(false);

            disableTouch(scoop);
            UIManager.instance.LockScreen(1f);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            scoop.transform.DOBlendableMoveBy(new Vector3(-4, 0, 0), 1).OnComplete(() =>
            {
                enableTouch(scoop);
                FingerScript.doUpdownFinger(finger.transform, scoop.transform.position);
            });

            _nextButtonClick += nextButtonClick;
        }

        void Update()
        {

        }

        public void OnClickSingle(GameObject go)
        {
            Debug.Log("go.name: " + go.name);
            switch (go.name)
            {
                case "Scoop":
                    FingerScript.HideFinger(finger);
                    disableTouch(scoop);
                    scoopAction();
                    break;

                default:
                    break;
            }
        }

        private void scoopAction()
        {
            Sequence sequence = DOTween.Sequence();
            sequence.Append(scoop.transform.DOMove(new Vector3(cup.transform.position.x + 1f, cup.transform.position.y + 2.5f, 0), 1));
            sequence.Append(scoop.transform.DORotate(new Vector3(0, 0, 45), 0.5f));
            sequence.AppendCallback(() =>
            {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Spoon jam.mp3"));
                icecreamInScoop.SetActive(false);
                icecreamInCup.SetActive(true);
            });
            sequence.Append(scoop.transform.DORotate(Vector3.zero, 0.5f));
            sequence.Append(scoop.transform.DOMoveX(exitPositionX, exitTime));
            sequence.AppendCallback(() =>
            {
                showNextButton();
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Yummy.mp3"));
            });
        }

        private void nextButtonClick()
        {
            Step13 step13 = goStep(13).GetComponent<Step13>();
            step13.waterFilePath = waterFilePath;
            step13.iceFilePath = iceFilePath;
            step13.icecreamFilePath = icecreamFilePath;
        }
    }
}
