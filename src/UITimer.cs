/*
 * Shows a countdown to expireTime on the attached Text. It refreshes itself with Invoke, more
 * often as expiry gets closer. SetCountDownTimer cancels any pending refresh, draws once and
 * activates the object. DisableTimer stops refreshing, clears the text and deactivates the object.
 * At expiry the text is cleared and OnExpiredTimer is raised, with no further refresh scheduled.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Twitchy.Localization;

[RequireComponent(typeof(Text))]
[AddComponentMenu("UI/Timer", 104)]

/// <summary>
/// UI time.
/// </summary>
public class UITimer : MonoBehaviour
{
    #region PublicVariables

    /// <summary>
    /// The timer localized format.
    /// </summary>
    public string timerLocalizedFormat = string.Empty;

    /// <summary>
    /// The delegate of the callback on expired timer.
    /// </summary>
    public Action OnExpiredTimer;

    #endregion

    #region PrivateVariables

    private Text targetText = null;

    private string TimerText
    {
        get
        {
            return this.TargetText.text; ;
        }
        set
        {
            // With a format key set, the value goes into placeholder {0} of the localized format
            // string.
            if (Util.IsNullOrEmpty(timerLocalizedFormat))
            {
                TargetText.text = value;
            }
            else
            {
                TargetText.text = string.Format(TwitchyDynamicLocalizer.Get(this.timerLocalizedFormat), value);
            }
        }
    }

    #endregion

    /// <summary>
    /// The target text.
    /// </summary>
    /// <value>The target text.</value>
    public Text TargetText
    {
        get
        {
            if (this.targetText == null)
            {
                this.targetText = this.GetComponent<Text>();
            }

            return this.targetText;
        }
    }

    /// <summary>
    /// Stop coroutine and deactivate attached gameobject.
    /// </summary>
    public void DisableTimer()
    {
        StopAllCoroutines();
        CancelInvoke("ExpiredTimer");
        this.TargetText.text = string.Empty;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Set the countdown timer.
    /// </summary>
    /// <param name="_expireTime">Expire time for coutdown.</param>
    public void SetCountDownTimer(DateTime _expireTime)
    {
        this.expireTime = _expireTime;
        CancelInvoke("ExpiredTimer");
        // Called directly so the text is drawn at once. It schedules its own next refresh.
        this.ExpiredTimer();

        gameObject.SetActive(true);
    }

    #region DateTime expired Timer

    private DateTime expireTime;

    /// <summary>
    /// Run the expired timer loop.
    /// </summary>
    protected void ExpiredTimer()
    {
        // Compared with DateTime.UtcNow, so expireTime must be in UTC.
        TimeSpan expire = expireTime - DateTime.UtcNow;

        expire = expireTime - DateTime.UtcNow;

        // Over one day shows whole days, refreshed every 60 s. Over one hour shows whole hours
        // every 10 s. Over one second shows minutes and seconds every 0.5 s. Example: 3725 s is
        // 1.03 hours, so it shows 1.
        if (expire.TotalDays > 1.0f)
        {
            TimerText = string.Format(TwitchyDynamicLocalizer.Get("DAYS_FORMAT"), Mathf.FloorToInt((float)expire.TotalDays));
            Invoke("ExpiredTimer", 60.0f);
        }
        else if (expire.TotalHours > 1.0f)
        {
            TimerText = string.Format(TwitchyDynamicLocalizer.Get("HOURS_FORMAT"), Mathf.FloorToInt((float)expire.TotalHours));
            Invoke("ExpiredTimer", 10.0f);
        }
        else if (expire.TotalSeconds > 1.0f)
        {
            int seconds = (Mathf.FloorToInt((float)expire.TotalSeconds));
            // Example: 125 s gives minutes 02 and seconds 05. Below an hour, minutes stay under
            // 60.
            TimerText = string.Format(TwitchyDynamicLocalizer.Get("MINUTES_FORMAT"), (seconds / 60).ToString("00"), (seconds % 60).ToString("00"));
            Invoke("ExpiredTimer", 0.5f);
        }
        else
        {
            // Reached at one second or less. The text is cleared directly, without the format, and
            // nothing is scheduled again.
            TargetText.text = string.Empty;

            if (OnExpiredTimer != null)
                OnExpiredTimer();
        }
    }

    #endregion
}
