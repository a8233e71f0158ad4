/*
 * Runs the eating step: once the player chooses to eat, the items in eatItems are made eatable one
 * at a time, and the screen capture follows the current item. Every TapEat reports back through
 * onEatDone, which moves on to the next item or, after the last, shows the "eat again" prompt and
 * subscribes the next button to leave for the Map scene. Serving instead keeps smallFood alive
 * across a load of the Serve scene.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StepEatFood : StepBase {

    public Transform[] eatItems;

    /// <summary>
    /// Position of the item currently being eaten. When it equals eatItems.Length, everything has
    /// been eaten.
    /// </summary>
    int currentEatIndex = 0;
    TapEat nowTapEat;

    public ScreenCaptureRect screenCaptureRect;
    public GameObject smallFood;

    public RectTransform eatAgain;
    public RectTransform tapEat;
    public GameObject BtnEat;
    public GameObject BtnServe;

    IEnumerator Start() {
        // Start is a coroutine here, so the base Start that creates the finger has to be called
        // explicitly.
        base.Start();
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Window pop up.mp3"));
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath( "Do you want to eat the food.mp3"));
        Transform food = smallFood.transform.Find("Food");
        
        foreach (Transform item in eatItems) {
            item.GetComponent<TapEat>().onEateDone += onEatDone;
            // Eating stays off until OnClickEatIt or OnClickEatAgain calls ResetTapEat.
            item.GetComponent<TapEat>().enableEat = false;
        }

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Needs at least one item. Disables whichever item was active and restarts eating from the
    /// first.
    /// </summary>
    private void ResetTapEat() {
        currentEatIndex = 0;
        if (nowTapEat == null) {
            nowTapEat = eatItems[0].GetComponent<TapEat>();
            nowTapEat.enableEat = true;
        } else {
            nowTapEat.enableEat = false;
            nowTapEat = eatItems[0].GetComponent<TapEat>();
            nowTapEat.enableEat = true;
        }

        screenCaptureRect.ClearAllCaptureTarget();
        screenCaptureRect.ClearAllTransparentPercent();
        screenCaptureRect.AddCaptureTarget(eatItems[currentEatIndex].transform);
    }

    public void ShowEatAgain () {
        eatAgain.transform.localScale = Vector3.zero;
        eatAgain.gameObject.SetActive(true);
        eatAgain.transform.DOScale(Vector3.one, 0.5f).SetDelay(0.2f);
    }

    public void HideEatAgain () {
        eatAgain.gameObject.SetActive(false);
    }

    public void ShowTapEat () {
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath( "Please tap to eat.mp3"));
        tapEat.transform.localScale = Vector3.zero;
        tapEat.gameObject.SetActive(true);
        // Pops in after 0.5 s, holds for 1 s, shrinks and then deactivates.
        tapEat.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).OnComplete(delegate() {
            tapEat.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(delegate() {
                tapEat.gameObject.SetActive(false);
            }).SetDelay(1.0f);
        }).SetDelay(0.5f);
    }

    private void onEatDone () {
        currentEatIndex++;
        if (currentEatIndex == eatItems.Length) {
            // step done
            // show tip
            ShowEatAgain();
            showNextButton();
            // Removing before adding keeps exactly one subscription even if this runs more than
            // once.
            this._nextButtonClick -= this.OnNextButtonClick;
            this._nextButtonClick += this.OnNextButtonClick;
        } else {
            // show next template
            NextEatTarget();
        }

        // Clears the item that was just finished. For example, with two items, the first
        // completion clears item 0 and the second clears item 1.
        eatItems[currentEatIndex - 1].GetComponent<TapEat>().ClearPainter();
    }

    private void OnNextButtonClick () {
        stepDone();
        foreach (Transform item in eatItems) {
            item.GetComponent<TapEat>().enableEat = false;
        }
        HideEatAgain();
        GoMap();
    }

    private void NextEatTarget () {
        nowTapEat.enableEat = false;
        nowTapEat = eatItems[currentEatIndex].GetComponent<TapEat>();
        nowTapEat.enableEat = true;

        screenCaptureRect.ClearAllCaptureTarget();
        screenCaptureRect.AddCaptureTarget(eatItems[currentEatIndex].transform);
    }

    public void OnClickEatAgain () {
        HideEatAgain();

        // Indexes 0 and 1 are fixed here, so at least two eat items are required. Erase is turned
        // off around ShowScribbleComplete and turned back on afterwards.
        eatItems[0].GetComponent<RenderTexturePainter>().isErase = false;
        eatItems[1].GetComponent<RenderTexturePainter>().isErase = false;

        eatItems[0].GetComponent<RenderTexturePainter>().ShowScribbleComplete();
        eatItems[1].GetComponent<RenderTexturePainter>().ShowScribbleComplete();

        eatItems[0].GetComponent<RenderTexturePainter>().isErase = true;
        eatItems[1].GetComponent<RenderTexturePainter>().isErase = true;

        ShowTapEat();
        ResetTapEat();
        showNextButton();
        this._nextButtonClick -= this.OnNextButtonClick;
        this._nextButtonClick += this.OnNextButtonClick;
    }

    public void OnClickEatIt () {
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath( "Voila cant wait to try.mp3"));
        ShowTapEat();
        ResetTapEat();
        BtnEat.SetActive(false);
        BtnServe.SetActive(false);
    }

    public void OnClickServe () {
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));
        this.GoServe();
    }

    private void GoServe() {
        // DontDestroyOnLoad only works on root objects, so the food is detached first and then
        // kept alive for the Serve scene through GameData.
        smallFood.transform.parent = null;
        DontDestroyOnLoad (smallFood);
        GameData.instance.smallFood = smallFood;
        SceneManager.LoadScene ("Serve");
    }
}
