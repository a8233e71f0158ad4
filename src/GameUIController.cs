/*
 * Drives the in-game UI overlay with DOTween. It slides the top buttons in, pops up and hides the
 * eat prompts, and loops a hand hint along a drag path. It also shows and hides a pulsing next
 * button in response to Messenger events. isNextButtonShow keeps show and hide from stacking
 * tweens. Clicking next hides the button first and then broadcasts EVENT_CLICK_NEXT_BTN for the
 * current step to handle.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class GameUIController : MonoBehaviour
{

    public RectTransform btnHome;
    public RectTransform btnStore;
    public RectTransform btnMoregame;
    public RectTransform btnNext;

    public RectTransform handTip;
    /// <summary>
    /// The hint's looping sequence; it is killed before each new hint and on hide, so only one loop
    /// runs at a time.
    /// </summary>
    private Sequence m_HandTipQue;

    public ProgressIndicator progressIndicator;
    public const string EVENT_CLICK_NEXT_BTN = "EVENT_CLICK_NEXT_BTN";
    public const string EVENT_SHOW_NEXT_BTN = "EVENT_SHOW_NEXT_BTN";
    public const string EVENT_HIDE_NEXT_BTN = "EVENT_HIDE_NEXT_BTN";


    public Transform[] scrollList;
    public RectTransform eatAgain;
    public RectTransform tapEat;

    private bool isNextButtonShow = false;
    void Awake()
    {
    }
    // Use this for initialization
    void Start()
    {
    }

    void OnEnable()
    {
        Messenger.AddListener(EVENT_SHOW_NEXT_BTN, ShowNextBtn);
        Messenger.AddListener(EVENT_HIDE_NEXT_BTN, HideNextBtn);
    }

    void OnDisable()
    {
        Messenger.RemoveListener(EVENT_SHOW_NEXT_BTN, ShowNextBtn);
        Messenger.RemoveListener(EVENT_HIDE_NEXT_BTN, HideNextBtn);
    }

    public void UnlockToolsAndDecoras()
    {
    }

    private void UnlockToolIcons(Transform icons)
    {
        if (icons)
        {
        }
    }

    public void UnlockLevels()
    {
    }

    public void HideHandTip()
    {
        m_HandTipQue.Kill(false);
        handTip.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each loop fades in over 0.2 s, moves over `during` with OutSine, fades out over 0.2 s and
    /// waits 0.2 s. With during 1.4, one cycle takes 2.0 s. The Restart loop type returns the hand
    /// to startPos every cycle. SetAsLastSibling draws it above the other UI children.
    /// </summary>
    public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during)
    {
        m_HandTipQue.Kill(false);
        handTip.gameObject.SetActive(true);
        handTip.GetComponentInChildren<Image>().color = new Color(1, 1, 1, 0);
        handTip.position = startPos;
        handTip.transform.SetAsLastSibling();

        m_HandTipQue = DOTween.Sequence();
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1, 0.2f));
        m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(0, 0.2f));
        m_HandTipQue.AppendInterval(0.2f);
        m_HandTipQue.SetLoops(-1, LoopType.Restart);
        m_HandTipQue.Play();
    }

    /// <summary>
    /// The button tweens start 0.1 s apart, store first, and the wait of one second afterwards lets
    /// a caller yielding on this coroutine resume once they have landed.
    /// </summary>
    public IEnumerator ShowUI(float delay = 0)
    {
        yield return new WaitForSeconds(delay);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1.0f);
        btnStore.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
        btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
        btnMoregame.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1.0f, 0.2f);

        yield return new WaitForSeconds(1);
    }

    public void ShowEatAgain()
    {
        eatAgain.transform.localScale = Vector3.zero;
        eatAgain.gameObject.SetActive(true);
        eatAgain.transform.DOScale(Vector3.one, 0.35f);
    }

    public void HideEatAgain()
    {
        // The object is deactivated only after the shrink finishes, so it stays visible while it
        // animates out.
        eatAgain.transform.DOScale(Vector3.zero, 0.35f).SetEase(Ease.InBack).OnComplete(() =>
        {
            eatAgain.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Pops in over 0.35 s, holds for 2 s, shrinks over 0.35 s, then deactivates itself, so no hide
    /// call is needed.
    /// </summary>
    public void ShowTapEat()
    {
        tapEat.transform.localScale = Vector3.zero;
        tapEat.gameObject.SetActive(true);
        tapEat.transform.DOScale(Vector3.one, 0.35f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            tapEat.transform.DOScale(Vector3.zero, 0.35f).SetEase(Ease.InBack).SetDelay(2f).OnComplete(() =>
            {
                tapEat.gameObject.SetActive(false);
            });
        });
    }

    public void OnHomeBtnClick()
    {
        SceneManager.LoadScene("Map");
       AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3", true), 1.0f, 0);
    }

    public void OnNextButtonClick()
    {
        // Hiding comes before the dispatch, so a listener that shows the button again during the
        // event is not undone.
        HideNextBtn();
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3", true), 1.0f, 0);
        Messenger.DispatchEvent(EVENT_CLICK_NEXT_BTN);
    }

    public void ShowNextBtn()
    {
        if (isNextButtonShow)
        {
            return;
        }
        isNextButtonShow = true;
        // Raycasts are switched on only after the slide-in ends, so the button cannot be pressed
        // while it is still moving.
        btnNext.gameObject.SetActive(true);
        btnNext.DOAnchorPosX(-20, 0.5f).OnComplete(() =>
        {
            btnNext.GetComponent<Image>().raycastTarget = true;
        });

        // The scale pulse loops forever and stops only when DOKill runs in HideNextBtn.
        btnNext.DOScale(1.2f, 0.3f).SetEase(Ease.InOutSine).SetLoops(-1,LoopType.Yoyo);
    }

    public void HideNextBtn()
    {
        if (!isNextButtonShow)
        {
            return;
        }
        isNextButtonShow = false;
        btnNext.GetComponent<Image>().raycastTarget = false;
        // Kills both the pulse and any slide still running, so the scale reset and the slide-out
        // start from a clean state.
        btnNext.DOKill();
        btnNext.DOScale(Vector3.one, 0.1f);
        btnNext.DOAnchorPosX(100, 0.5f).OnComplete(() =>
        {

        });
    }
}
