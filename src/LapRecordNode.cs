/*
 * Displays one lap row: setting Lap or Time stores the value and rewrites its label immediately.
 */
using UnityEngine;
using System;

public class LapRecordNode : MonoBehaviour {

    [SerializeField]
    private UnityEngine.UI.Text lapText;
    [SerializeField]
    private UnityEngine.UI.Text timeText;

    private int lap;
    private int time;

    public int Lap
    {
        get
        {
            return lap;
        }
        set
        {
            lap = value;
            lapText.text = "LAP " + (lap + 1);
        }
    }

    public int Time
    {
        get
        {
            return time;
        }
        set
        {
            time = value;
            // Time is in milliseconds, so 83456 shows as 01:23.456. Minutes wraps at an hour, so
            // hours are not shown.
            TimeSpan t = TimeSpan.FromMilliseconds(time);

            timeText.text = string.Format("{0:00}:{1:00}.{2:000}",
                                    t.Minutes,
                                    t.Seconds,
                                    t.Milliseconds);
        }
    }
}
