/*
 * Runs the rolling stage: the roll tool slides in and the player drags it to a fixed spot. Tapping
 * it then plays the rolling animation, which turns into a cone and reveals the next button.
 */
using UnityEngine;
using DG.Tweening;

public class Step7 : StepBase
{
    public GameObject roll;
    public GameObject roll2;
    public GameObject rollTool;
    public GameObject cone1;

    /// <summary>
    /// World spot the tool is moved to after any drag release; it is also the target of the
    /// finger's jump hint.
    /// </summary>
    Vector3 rollToolToPos = new Vector3(-0.58f, -1.34f, 0);

    void Start()
    {
        base.Start();

        UIManager.instance.LockScreen(2);
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
        rollTool.transform.DOMoveX(1.85f, 1f).OnComplete(()=> {
            enableDrag(rollTool);
            FingerScript.doJumpFinger(finger.transform, rollTool.transform.position, rollToolToPos, 1.4f);
        });

        // Only the drag end is handled here; the tap that starts rolling arrives through
        // OnClickSingle once SpriteTouch is enabled.
        rollTool.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;

        _nextButtonClick += nextButtonClick;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 单击事件
    /// </summary>
    public void OnClickSingle(GameObject go)
    {
        Debug.Log("go.name: " + go.name);
        switch (go.name)
        {
            case "RollTool":
                startRool();
                // Disabling touch stops a second tap from restarting the roll.
                rollTool.GetComponent<SpriteTouch>().enabled = false;
                FingerScript.HideFinger(finger);
                break;
        }
    }

    void OnDragEndAction(SpriteDrag spriteDrag)
    {
        Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
        switch (spriteDrag.gameObject.name)
        {
            case "RollTool":
                roolToolAction();
                spriteDrag.enabled = false;
                FingerScript.HideFinger(finger);
                break;
        }
    }

    void roolToolAction()
    {
        Sequence seq = DOTween.Sequence();
        // Wherever the drag ended, the tool is moved to rollToolToPos over 1s before the tap
        // becomes possible.
        seq.Append(rollTool.transform.DOMove(rollToolToPos, 1f));
        seq.AppendCallback(() =>
        {
            rollTool.GetComponent<SpriteTouch>().enabled = true;
            FingerScript.doUpdownFinger(finger.transform, rollTool.transform.position);
        });
    }

    void startRool()
    {
        roll.SetActive(true);
        rollTool.SetActive(false);
        // The roll object stays active, but its own sprite is hidden so only the Roll_Working
        // child and its animation show.
        roll.GetComponent<SpriteRenderer>().enabled = false;
        roll.transform.Find("Roll_Working").gameObject.SetActive(true);
        roll.GetComponentInChildren<Animator>().SetTrigger("StartRolling");
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Rolling pin.mp3"));
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(1);
        // After 1s the roll is replaced by cone1, which rotates to zero and scales to 1 over 1s.
        // Only then does roll2 leave upward to y = 10, and the second cone part and the next
        // button appear.
        seq.AppendCallback(()=> {
            cone1.SetActive(true);
            roll.SetActive(false);
            cone1.transform.DORotate(new Vector3(0, 0, 0), 1f);
            cone1.transform.DOScale(1f, 1f).OnComplete(()=> { 
                roll2.transform.DOMoveY(10f, 1f);
                cone1.transform.Find("Cone2").gameObject.SetActive(true);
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
