/*
 * Tracks three server-driven counters that regain units over time, each with its own singleton
 * MonoBehaviour sharing the TicketTimer logic. A server snapshot gives the stored quantity, the
 * maximum, the refill interval, the last update and the server time. From these TicketTimer works
 * out the current value and the seconds to the next unit from the clock, rather than counting.
 * Each singleton runs TicketTimer.timer as a coroutine that reports onTick every frame and
 * onValueChange when the value moves. TimeOffset is static, so all three share one server-clock
 * correction, taken from whichever snapshot was applied last.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Twitchy;
using System;
using MiniJSON;
using FastList = System.Collections.Generic.List<object>;
using FastMap = System.Collections.Generic.Dictionary<string, object>;

public class EventKeyTimer : TwitchySingleton<EventKeyTimer>
{
    /// <summary>
    /// Created in SetState, or for StaminaTimer also in Start. Until then Value, MaxValue, OnTick
    /// and OnValueChange throw NullReferenceException.
    /// </summary>
    private TicketTimer Timer;
    public static EventKeyTimer Instance
    {
        get
        {
            return TwitchySingleton<EventKeyTimer>.instance;
        }
    }

    private void Awake()
    {
        EstablishTwitchySingleton(this);
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    public static int Value
    {
        get
        {
            return Instance.Timer.CurrentValue;
        }
    }

    public static int MaxValue
    {
        get
        {
            return Instance.Timer.MaxValue;
        }
    }

    public static void SetStartingData(FastMap _data)
    {
        // Reads the "EventKey" section. A missing key throws; a value that is not a dictionary
        // becomes null and makes TicketTimer.SetState throw.
        Instance.SetState(_data["EventKey"] as FastMap);
    }

    public void SetState(FastMap _data)
    {
        if (Timer == null)
        {
            Timer = new TicketTimer();
        }
        Timer.SetState(_data);

        // Stopping first keeps a single loop running. Each new snapshot restarts it, so listeners
        // get a fresh onValueChange.
        StopAllCoroutines();
        StartCoroutine(Timer.timer());

    }

    public static System.Action<int> OnTick
    {
        set
        {
            TwitchySingleton<EventKeyTimer>.instance.Timer.onTick = value;
        }
        get
        {
            return TwitchySingleton<EventKeyTimer>.instance.Timer.onTick;
        }
    }

    public static System.Action OnValueChange
    {
        set
        {
            TwitchySingleton<EventKeyTimer>.instance.Timer.onValueChange = value;
        }
        get
        {
            return TwitchySingleton<EventKeyTimer>.instance.Timer.onValueChange;
        }
    }
}


public class PVCTicketTimer : TwitchySingleton<PVCTicketTimer> 
{
    private TicketTimer Timer;
    public static PVCTicketTimer Instance
    {
        get
        {
            return TwitchySingleton<PVCTicketTimer>.instance;
        }
    }

    private void Awake()
    {
        EstablishTwitchySingleton(this);
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    public static int Value
    {
        get
        {
            return Instance.Timer.CurrentValue;
        }
    }

    public static int MaxValue
    {
        get
        {
            return Instance.Timer.MaxValue;
        }
    }

    public static void SetStartingData(FastMap _data)
    {
        // Same as EventKeyTimer but reads the "PVCTicket" section.
        Instance.SetState(_data["PVCTicket"] as FastMap);
    }

    public void SetState(FastMap _data)
    {
        if (Timer == null)
        {
            Timer = new TicketTimer();
        }
        Timer.SetState(_data);

        StopAllCoroutines();
        StartCoroutine(Timer.timer());

    }

    public static System.Action<int> OnTick
    {
        set
        {
            TwitchySingleton<PVCTicketTimer>.instance.Timer.onTick = value;
        }
        get
        {
            return TwitchySingleton<PVCTicketTimer>.instance.Timer.onTick;
        }
    }

    public static System.Action OnValueChange
    {
        set
        {
            TwitchySingleton<PVCTicketTimer>.instance.Timer.onValueChange = value;
        }
        get
        {
            return TwitchySingleton<PVCTicketTimer>.instance.Timer.onValueChange;
        }
    }

}


public class StaminaTimer : TwitchySingleton<StaminaTimer>
{
    private TicketTimer Timer;
    public static StaminaTimer Instance
    {
        get
        {
            return TwitchySingleton<StaminaTimer>.instance;
        }
    }

    private void Awake()
    {
        EstablishTwitchySingleton(this);
    }

    /// <summary>
    /// Here the loop starts once on Start, and SetState does not restart it. The loop reads the
    /// timer's fields on every frame, so later snapshots still take effect.
    /// </summary>
    private void Start()
    {
        if (Timer == null)
        {
            Timer = new TicketTimer();
        }
        StartCoroutine(Timer.timer());
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    public static int Value
    {
        get
        {
            return Instance.Timer.CurrentValue;
        }
    }

    public static int MaxValue
    {
        get
        {
            return Instance.Timer.MaxValue;
        }
    }

    public static void SetStartingData(FastMap _data)
    {
        Instance.SetState(_data["Stamina"] as FastMap);
    }

    public void SetState(FastMap _data)
    {
        if (Timer == null)
        {
            Timer = new TicketTimer();
        }
        Timer.SetState(_data);
    }

    public static System.Action<int> OnTick
    {
        set
        {
            TwitchySingleton<StaminaTimer>.instance.Timer.onTick = value;
        }
        get
        {
            return TwitchySingleton<StaminaTimer>.instance.Timer.onTick;
        }
    }

    public static System.Action OnValueChange
    {
        set
        {
            TwitchySingleton<StaminaTimer>.instance.Timer.onValueChange = value;
        }
        get
        {
            return TwitchySingleton<StaminaTimer>.instance.Timer.onValueChange;
        }
    }
}

public class TicketTimer
{
    public enum TicketTypeEnum
    {
        Stamina,
        EventKey,
        PVCTicket
    }

    /// <summary>
    /// Shared by every TicketTimer and overwritten by each SetState; added to DateTime.UtcNow to
    /// approximate server time.
    /// </summary>
    public static TimeSpan TimeOffset = new TimeSpan(0);

    /// <summary>
    /// Order matters for TimeOffset: the EventKey snapshot is applied last, so its serverTime sets
    /// the shared offset.
    /// </summary>
    public static void SetAllTimerStartingStates(FastMap _ticketData)
    {
        StaminaTimer.SetStartingData(_ticketData);
        PVCTicketTimer.SetStartingData(_ticketData);
        EventKeyTimer.SetStartingData(_ticketData);
    }

    /// <summary>
    /// Splits seconds into mm:ss, switching to hh:mm:ss at an hour or more. Example: 125 gives
    /// "02:05". 3725 gives 62 minutes, which becomes 1 hour and 2 minutes, so "01:02:05".
    /// </summary>
    public static string RetrieveTimeRepresentation(int _time)
    {
        int minutes = _time / 60;
        int seconds = _time % 60;
        string time_str = minutes.ToString("00") + ":" + seconds.ToString("00");
        if (minutes >= 60)
        {
            int hours = minutes / 60;
            minutes %= 60;
            time_str = hours.ToString("00") + ":" + minutes.ToString("00") + ":" + seconds.ToString("00");
        }

        return time_str;
    }

    public static int GetCurrentTime()
    {
        DateTime now = DateTime.UtcNow + TimeOffset;
        return GetDateTimeTotalSeconds(now);
    }

    /// <summary>
    /// Subtracts the Unix epoch without regard to DateTime.Kind and truncates to int, so the caller
    /// must pass a UTC-based value.
    /// </summary>
    public static int GetDateTimeTotalSeconds(DateTime _dateTime)
    {
        return (int)(_dateTime - new DateTime(1970, 1, 1)).TotalSeconds;
    }

    protected double lastValue;
    protected double maxValue;
    protected int interval;//in seconds
    protected DateTime lastUpdateTime;

    public void SetState(FastMap dict)
    {
        // ParseExact throws FormatException on text that does not match the pattern; the null
        // provider means the current culture.
        DateTime _lastUpdate =
            DateTime.ParseExact((string)dict["lastUpdate"], "yyyy-MM-dd HH:mm:ss.FFF", null);

        DateTime _serverTime =
            DateTime.ParseExact((string)dict["serverTime"], "yyyy-MM-dd HH:mm:ss.FFF", null);
        

        SetState(

            System.Convert.ToDouble(dict["qty"]),
            System.Convert.ToDouble(dict["max"]),
            System.Convert.ToInt32(dict["interval"]),
            _lastUpdate,
            _serverTime
            );
    }

    public void SetState(double lastVal, double maxVal, int itv, DateTime lastUpdate, DateTime serverNow)
    {
        lastValue = lastVal;
        maxValue = maxVal;
        interval = itv;
        lastUpdateTime = lastUpdate;

        // Holds the adjusted clock ten seconds behind the server's. Example: server at 12:00:30
        // while UtcNow reads 12:00:00 gives an offset of 20 seconds.
        TimeOffset = serverNow - DateTime.UtcNow - System.TimeSpan.FromSeconds(10);
    }

    public Action<int> onTick;

    public Action onValueChange;

    public int CurrentValue
    {
        get
        {
            DateTime now = DateTime.UtcNow + TimeOffset;
            // Regains one unit per interval seconds since lastUpdate. Example: qty 3, max 10,
            // interval 300 and 750 seconds elapsed give floor(3 + 2.5) = 5. An interval of zero
            // gives infinity or NaN. The clock held back may stand before lastUpdate; no time has
            // passed then.
            double diff = Math.Max(0, now.Subtract(lastUpdateTime).TotalSeconds);
            if (lastValue >= maxValue)
            {
                return (int)Math.Floor(lastValue);
            }
            return (int)Math.Floor(Math.Min(maxValue, lastValue + (diff / interval)));
        }
    }

    public int MaxValue
    {
        get
        {
            // Rounded here, while CurrentValue floors; Refill stores this rounded value as the new
            // quantity.
            return (int)Math.Round(maxValue);
        }
    }

    /// <summary>
    /// Time left until CurrentValue rises by one, using the same elapsed-time formula. Example: qty
    /// 3, max 10, interval 300, 750 seconds elapsed: CurrentValue 5, next 6, 300 × (6 − 3) − 750 =
    /// 150. At or above max, next is capped at max, so the result is 0.
    /// </summary>
    public int SecondsToIncrement
    {
        get
        {
            DateTime now = DateTime.UtcNow + TimeOffset;
            double diff = now.Subtract(lastUpdateTime).TotalSeconds;
            double nextVal = Math.Min(maxValue, CurrentValue + 1);
            return (int)Math.Ceiling(Math.Max(0, interval * (nextVal - lastValue) - diff));
        }
    }

    public void Refill()
    {
        // Restarts regeneration from full at the server-adjusted time; the timer loop notices the
        // new value on a later frame.
        lastValue = MaxValue;
        lastUpdateTime = DateTime.UtcNow + TimeOffset;
    }

    /// <summary>
    /// Never ends on its own; the owning MonoBehaviour stops it with StopAllCoroutines. Each pass
    /// reads SecondsToIncrement and then polls it every frame until it reaches zero. Meanwhile it
    /// reports the rounded-up seconds through onTick and calls onValueChange whenever CurrentValue
    /// moves.
    /// </summary>
    public IEnumerator timer()
    {
        while (true)
        {
            float _t = SecondsToIncrement;
            int _v = CurrentValue;

            // allow for empty listeners
            if (onValueChange != null) { onValueChange(); }
            // Skipped when nothing is left to wait for, including at full. There the outer loop
            // fires onValueChange and onTick(0) on every frame.
            while (_t > 0f)
            {
                _t = SecondsToIncrement;

                // allow for empty listeners
                if (onTick != null) { onTick((int)Math.Ceiling(_t)); }

                if (CurrentValue != _v)
                {
                    _v = CurrentValue;

                    // allow for empty listeners
                    if (onValueChange != null) { onValueChange(); }
                }

                yield return null;
            }

            // allow for empty listeners
            if (onTick != null) { onTick(0); }

            yield return null;
        }
    }
}
