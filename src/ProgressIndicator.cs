/*
 * Runs a fill bar driven by Messenger events for keyed tasks. A key must first be registered by
 * showProgress; setProgress ignores keys that are not registered. For the current key, Update
 * eases the fill upward by a fixed step each frame until it catches up with the requested percent.
 * Once the fill reaches about 1, the bar hides and resets, and the key is dropped, so it has to be
 * shown again before it can be reused.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ProgressIndicator : MonoBehaviour
{
    public const string EVENT_SHOW_PROGRESS = "event_show_progress_indicator";
    public const string EVENT_HIDE_PROGRESS = "event_hide_progress_indicator";
    public const string EVENT_SET_PROGRESS = "event_set_progress_indicator_progress";
    public const string EVENT_RESET_PROGRESS = "event_reset_progress_indicator_progress";

    public Image background;
    public Image progress;
    public Image mark;

    /// <summary>
    /// Fill that is still waiting to be added; Update uses it up m_speed at a time.
    /// </summary>
    private float m_tempAddPercent;
    private float m_speed = 0.008f;
    private string m_currentProgressKey = string.Empty;
    /// <summary>
    /// Only whether a key is present matters; every stored value stays 0.
    /// </summary>
    private Dictionary<string, float> progressDic = new Dictionary<string, float>();

    private void resetProgress()
    {
        progress.fillAmount = 0;
        m_tempAddPercent = 0;
        m_currentProgressKey = string.Empty;
    }

    private void resetProgress(string key)
    {
        removeProgressKey(key);
        resetProgress();

    }

    /// <summary>
    /// An unknown key is registered, and the key becomes current either way.
    /// </summary>
    public void showProgress(string key)
    {
        float tempPercent = 0.0f;
        if (!progressDic.TryGetValue(key, out tempPercent))
        {
            addProgressKey(key);
        }

        m_currentProgressKey = key;
        background.gameObject.SetActive(true);
    }

    void swithProgress(string key, float percent)
    {
        m_currentProgressKey = key;
        progress.fillAmount = percent;
        m_tempAddPercent = 0;
    }

    void addProgressKey(string key)
    {
        // An empty key is never registered, because empty is what marks "no current key".
        if (key == string.Empty)
        {
            return;
        }
        progressDic.Add(key, 0f);
        m_currentProgressKey = key;
    }

    void removeProgressKey(string key)
    {
        if (key == string.Empty)
        {
            Debug.Log("this was something wrong with the key: " + key);
            return;
        }
        progressDic.Remove(key);
    }

    public void hideProgress()
    {
        mark.gameObject.SetActive(false);
        background.gameObject.SetActive(false);
    }

    /// <summary>
    /// Switching to another key sets the fill at once. For the same key, a higher percent queues
    /// the difference: with fill 0.2 and percent 0.5, 0.3 is queued, and Update adds it as 37 steps
    /// of 0.008. A lower percent is ignored.
    /// </summary>
    public void setProgress(string key, float percent)
    {
        float tempPercent = 0.0f;
        if (!progressDic.TryGetValue(key, out tempPercent))
        {
            return;
        }

        if (m_currentProgressKey != key)
        {
            swithProgress(key, percent);
        }
        else
        {
            if (percent > progress.fillAmount)
            {
                m_tempAddPercent = percent - progress.fillAmount;
            }
        }
    }


    /// <summary>
    /// Listeners are added in OnEnable and removed in OnDisable, so a disabled bar never receives
    /// events.
    /// </summary>
    void OnEnable()
    {
        Messenger.AddListener<string>(EVENT_SHOW_PROGRESS, showProgress);
        Messenger.AddListener(EVENT_HIDE_PROGRESS, hideProgress);
        Messenger.AddListener<string, float>(EVENT_SET_PROGRESS, setProgress);
        Messenger.AddListener<string>(EVENT_RESET_PROGRESS, resetProgress);
    }

    void OnDisable()
    {
        Messenger.RemoveListener<string>(EVENT_SHOW_PROGRESS, showProgress);
        Messenger.RemoveListener(EVENT_HIDE_PROGRESS, hideProgress);
        Messenger.RemoveListener<string, float>(EVENT_SET_PROGRESS, setProgress);
        Messenger.RemoveListener<string>(EVENT_RESET_PROGRESS, resetProgress);
    }

    void Update()
    {
        // A leftover smaller than one step (0.004 in the example above) stays queued and is never
        // applied.
        if (m_currentProgressKey == string.Empty)
        {
            return;
        }
        float remainValue = m_tempAddPercent - m_speed;
        if (remainValue >= 0)
        {
            m_tempAddPercent = remainValue;
            progress.fillAmount += m_speed;
            // Stops within 0.01 of full, since repeated float steps of 0.008 may never equal
            // exactly 1.
            if (Math.Abs(progress.fillAmount - 1) < 0.01f)
            {
                hideProgress();
                removeProgressKey(m_currentProgressKey);
                resetProgress();
            }
        }
    }
}
