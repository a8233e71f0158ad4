/*
 * Shared behaviour for the steps of a cooking flow, each step being a sibling GameObject named
 * "Step…". Awake records the state of every GameObjectCache in the hierarchy, and each later
 * enable restores that state, so re-entering a step starts fresh. The global next-button message
 * runs whatever the subclass has subscribed to _nextButtonClick, once, and then drops it. Helpers
 * cover tool slide-in and slide-out, drag and touch toggles, a scale pulse, progress stars and
 * moving between sibling steps or scenes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class StepBase : MonoBehaviour {

    protected const float enterTime = 1f;
    protected const float exitTime = 1f;
    protected const float exitPositionX = 10f;

    protected GameObject finger;

    protected string[] voices8 = new string[] {
        "Great.mp3",
        "Nice.mp3",
        "Good job.mp3",
        "Fabulous.mp3",
        "Great choice.mp3",
        "Kids Laughing 2.mp3",
        "Kids Laughing3.mp3",
        "Good.mp3"
    };

    protected string[] voices10 = new string[] {
        "Great.mp3",
        "Nice.mp3",
        "Good job.mp3",
        "Fabulous.mp3",
        "Great choice.mp3",
        "Kids Laughing 2.mp3",
        "Kids Laughing3.mp3",
        "Good.mp3",
        "Yummy.mp3",
        "Wow you are very talented.mp3"
    };

    protected Dictionary<string, Vector3> oriPostions = new Dictionary<string, Vector3>();
    protected Dictionary<string, string> oriUrls = new Dictionary<string, string>();
    protected Dictionary<string, bool> oriActives = new Dictionary<string, bool>();
    public event Action onStepDone;
    /// <summary>
    /// Emptied after each next-button press, so a subclass has to subscribe again for every press
    /// it wants to handle.
    /// </summary>
    protected event Action _nextButtonClick;
    

    /// <summary>
    /// Unity calls Awake before the first OnEnable, so the first reset restores values that have
    /// just been cached and changes nothing.
    /// </summary>
    void Awake() {
        CacheOriData(this.gameObject);
    }

    protected void Start() {
        finger = Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/Finger/finger"));
        finger.transform.parent = transform;
    }

    /// <summary>
    /// The listener is active only while the step is enabled, so only the visible step reacts to
    /// the next button.
    /// </summary>
    protected void OnEnable () {
        Messenger.AddListener("EVENT_CLICK_NEXT_BTN",  this.onNextButtonClick);
        ResetOriData(this.gameObject);
        Comeout();
    }

    protected void OnDisable() {
        Messenger.RemoveListener("EVENT_CLICK_NEXT_BTN",  this.onNextButtonClick);
    }

    protected virtual void Comeout() {

    }

    /// <summary>
    /// Depth-first walk over every descendant, not only direct children.
    /// </summary>
    protected virtual void CacheOriData(GameObject go) {
        foreach (Transform child in go.transform) {
            GameObjectCache goCache = child.GetComponent<GameObjectCache>();
            if (goCache != null) {
                goCache.CacheData();       
            }
            this.CacheOriData(child.gameObject);
        }
    }

    protected virtual void ResetOriData(GameObject go) {
        foreach (Transform child in go.transform) {
            GameObjectCache goCache = child.GetComponent<GameObjectCache>();
            if (goCache != null) {
                goCache.ResetData();      
            }
            this.ResetOriData(child.gameObject);
        }
    }

    protected void onNextButtonClick () {
        if (_nextButtonClick != null) {
            _nextButtonClick();
        }
        // Cleared after the call, which makes each subscription fire once. Subclasses use -= then
        // += to avoid stacking duplicate handlers.
        _nextButtonClick = null;
    }

    protected void showTransform(Transform tform, Action callback = null) {
        tform.gameObject.SetActive(true);
        if (tform.name.IndexOf("tool") != -1) {
            AudioManager.Instance.PlaySoundEffect("Sounds/Tools slide in and out");
        }
        if (tform.name == "tool_knife") {
            AudioManager.Instance.PlaySoundEffect("Vo/Be careful. Don't cut your fingers", 1, 1);
        }
        // Objects left of the world origin slide 7.68 units right and the rest slide 7.68 units
        // left, both relative to where they start.
        if (tform.position.x < 0) {
            tform.DOLocalMoveX(7.68f, 1f).SetEase(Ease.OutBack).SetRelative().OnComplete(delegate () {
                if (callback != null) {
                    callback();
                }
            });
        } else {
            tform.DOLocalMoveX(-7.68f, 1f).SetEase(Ease.OutBack).SetRelative().OnComplete(delegate () {
                if (callback != null) {
                    callback();
                }
            });
        }
    }

    protected void hideTransform(Transform tform, bool toRight = true, Action callback = null) {
        // The object is destroyed when the slide finishes, so the callback must not use it
        // afterwards.
        float pos = (toRight) ? 7.68f : -7.68f;
        tform.DOLocalMoveX(pos, 0.7f).SetEase(Ease.InBack).SetRelative().OnComplete(delegate () {
            Destroy(tform.gameObject);
            if (callback != null) {
                callback();
            }
        });
    }

    protected void showNextButton() {
        Messenger.DispatchEvent("EVENT_SHOW_NEXT_BTN");
    }

    protected void hideNextButton() {
        Messenger.DispatchEvent("EVENT_HIDE_NEXT_BTN");
    }

    protected void stepDone() {
        if (onStepDone != null) {
            onStepDone();
        }
    }

    /// <summary>
    /// Deactivating this step runs its OnDisable and unsubscribes it. Activating the sibling runs
    /// that step's OnEnable and reset. The sibling has to exist, or Find returns null and the next
    /// line throws.
    /// </summary>
    protected Transform goStep(int pStep) {
        Debug.Log("goStep1: " + pStep + " from: " + gameObject.name);
        gameObject.SetActive(false);
        Transform tform = transform.parent.Find("Step" + pStep);
        tform.gameObject.SetActive(true);

        return tform;
    }

    protected void GoHome() {
        SceneManager.LoadScene ("Home");
    }

    protected void GoMap() {
        SceneManager.LoadScene ("Map");
    }

    protected Transform goStep(string pStep) {
        Debug.Log("goStep2: " + pStep + " from: " + gameObject.name);
        gameObject.SetActive(false);
        Transform tform = transform.parent.Find("Step" + pStep);
        tform.gameObject.SetActive(true);
        
        return tform;
    }

    protected void enableDrag(GameObject pGO) {
        pGO.GetComponent<SpriteDrag>().enabled = true;
        pGO.GetComponent<BoxCollider2D>().enabled = true;
    }

    protected void disableDrag(GameObject pGO) {
        pGO.GetComponent<SpriteDrag>().enabled = false;
        pGO.GetComponent<BoxCollider2D>().enabled = false;
    }

    protected void enableTouch(GameObject pGO) {
        pGO.GetComponent<SpriteTouch>().enabled = true;
        pGO.GetComponent<BoxCollider2D>().enabled = true;
    }

    protected void disableTouch(GameObject pGO) {
        pGO.GetComponent<SpriteTouch>().enabled = false;
        pGO.GetComponent<BoxCollider2D>().enabled = false;
    }

    /// <summary>
    /// Grows by 0.1 over 0.7 s and then shrinks by the same amount, so after 1.4 s the scale is
    /// back where it started.
    /// </summary>
    protected void doCompleteScale(Transform tform, Action callBack = null) {
        Sequence s = DOTween.Sequence ();
        s.Append (tform.DOScale (Vector3.one * 0.1f, 0.7f).SetRelative ().SetEase (Ease.InSine));
        s.Append (tform.DOScale (-Vector3.one * 0.1f, 0.7f).SetRelative ().SetEase (Ease.OutSine));
        s.OnComplete (delegate () {
            if (callBack != null) {
                callBack ();
            }
        });
    }

    /// <summary>
    /// Has to be run through StartCoroutine. Calling it directly does nothing.
    /// </summary>
    protected IEnumerator delayCallFunction(float delay, Action action) {
        yield return new WaitForSeconds(delay);
        if (action != null) {
            action();
        }
    }

    protected void showProgressStar(int pIndex) {
        transform.Find("Progress/Star" + pIndex).gameObject.SetActive(true);
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));
    }
}
