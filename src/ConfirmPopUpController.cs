/*
 * Yes/no popup. CreateAlert instantiates the ConfirmPopUp prefab under /Canvas, and Show sets its
 * text, adds the callback and animates it in. A button click records the answer and calls Close,
 * which animates the popup out, invokes the callbacks with the result and destroys the object.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmPopUpController : MonoBehaviour
{
    public static ConfirmPopUpController instance;
    public Image mask;
    public RectTransform container;
    public Text txtInfo;
    public event Action<bool> OnCallBack;
    private bool m_result;
    void Awake(){
        instance = this;
        // The mask and the container start invisible so that Show's fade and scale tweens play
        // from nothing.
        var color = mask.color; color.a = 0;
        mask.color = color;
        container.localScale = Vector3.zero;
    }
    public void Show(string info, Action<bool> callBack)
    {
        // With null or empty info, the text already in the prefab is kept.
        if (!string.IsNullOrEmpty(info))
        {
            txtInfo.text = info;
        }
        Messenger.DispatchEvent("event_popup");
        container.localScale = Vector3.zero;
        // Callbacks are added with +=, so several Show calls stack them, and each one receives the
        // same result.
        this.OnCallBack += callBack;
        mask.DOFade(0.5f, 0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open", 1f, 0.5f);
        container.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutQuart).SetDelay(0.5f);
    }
    public void OnClickYES()
    {
        // Close sets enabled to false, so once the first answer is taken any further clicks are
        // ignored.
        if(enabled)
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3", true), 1f, 0f);
            m_result = true;
            Close();
        }
    }
    public void OnClickNO()
    {
        if(enabled)
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3", true), 1f, 0f);
            m_result = false;
            Close();
        }
    }
    void Close()
    {
        enabled = false;
        foreach(var each in GetComponentsInChildren<Button>())
        {
            each.enabled = false;
        }
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_close", 1f, 0.5f);
        container.DOScale(0f, 0.7f).SetDelay(0.5f).SetEase(Ease.InQuart);
        // The callbacks run when the mask fade ends at 1.3 s (1.0 delay plus 0.3). That is after
        // the container has shrunk at 1.2 s (0.5 plus 0.7).
        mask.DOFade(0, 0.3f).SetDelay(1.0f).OnComplete(()=>{
            if (OnCallBack != null) { OnCallBack(m_result); }
            OnCallBack = null;
            Destroy(gameObject);
        });
    }
    public static ConfirmPopUpController CreateAlert()
    {
        RectTransform rt = Resources.Load<RectTransform>("ConfirmPopUp");
        if(rt){
            RectTransform rectTransform = Instantiate(rt);
            rectTransform.SetParent(GameObject.Find("/Canvas").transform);
            rectTransform.localScale = Vector3.one;
            rectTransform.localPosition = Vector3.zero;
            return rectTransform.GetComponent<ConfirmPopUpController>();
        }
        // Returns null when the prefab is not found in Resources.
        return null;
    }
    void OnDestroy(){
        instance = null;
    }

}
