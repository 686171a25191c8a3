using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TicketTimerTests
{
    static Dictionary<string, object> State(int qty, int max, int interval, int secondsSinceUpdate)
    {
        DateTime server = new DateTime(2026, 1, 1, 12, 0, 0);
        return new Dictionary<string, object> {
            { "qty", (long)qty }, { "max", (long)max }, { "interval", (long)interval },
            { "lastUpdate", server.AddSeconds(-secondsSinceUpdate).ToString("yyyy-MM-dd HH:mm:ss.FFF") },
            { "serverTime", server.ToString("yyyy-MM-dd HH:mm:ss.FFF") } };
    }

    [Fact]
    public void StaminaRegainsOneUnitPerIntervalUpToMax()
    {
        StaminaTimer timer = new GameObject("timers").AddComponent<StaminaTimer>();
        // 760 s since the last update, less the 10 s the local clock is held back: 750 s, 2.5 units at 300 s each.
        StaminaTimer.SetStartingData(new Dictionary<string, object> { { "Stamina", State(3, 10, 300, 760) } });
        Assert.Equal(5, StaminaTimer.Value);
        Assert.Equal(10, StaminaTimer.MaxValue);
        timer.SetState(State(3, 10, 300, 100000));
        Assert.Equal(10, StaminaTimer.Value);
        timer.SetState(State(12, 10, 300, 100000));
        Assert.Equal(12, StaminaTimer.Value);
        UnityEngine.Object.DestroyImmediate(timer.gameObject);
    }

    [Fact]
    public void TimeRepresentationSwitchesToHoursAtSixtyMinutes()
    {
        Assert.Equal("59:59", TicketTimer.RetrieveTimeRepresentation(3599));
        Assert.Equal("01:02:05", TicketTimer.RetrieveTimeRepresentation(3725));
    }
}
