/*
 * Top bar that shows the player's name, level, exp, coins, gems and one resource counter. The
 * counter follows one ticket timer at a time: stamina, event key or PvC ticket. ChangeTicketType
 * detaches tick and value callbacks from all three timers and attaches only the chosen one. Its
 * ticks drive the replenish countdown and its value changes rewrite current/max. ShowGiftPoints
 * detaches the timers the same way and puts gift points in the counter slot, and UpdateGiftPoints
 * writes only while that mode is on. OnDestroy clears every timer callback so the timers stop
 * reaching a destroyed bar.
 */
using UnityEngine;
using Twitchy;
using UnityEngine.UI;
using Twitchy.GameData;
using Twitchy.Localization;

public class PlayerInfoBar : UIPanelView 
{
    /// <summary>
    /// The bar's buttons, by their place in buttonList: the avatar and the energy (ticket) display.
    /// </summary>
    public enum UIIdx { Avt, Energy }

    public Sprite[] sps_avaterThumb;         //玩家的大頭貼

    public Image img_avatarThumb;

    public Slider expBar;

    /// <summary>
    /// Last type passed to ChangeTicketType.
    /// </summary>
    protected TicketTimer.TicketTypeEnum currentTicketTimer;
    /// <summary>
    /// Flags for whether this bar's value-change handler is attached to each timer, so removal runs
    /// only when attached.
    /// </summary>
    private bool staminaHandleAdded = false;
    private bool eventKeyHandleAdded = false;
    private bool pvcTicketHandleAdded = false;
    /// <summary>
    /// True while the counter shows gift points instead of a ticket value.
    /// </summary>
    private bool showingGiftPoints = false;

	public void UpdatePlayerName(string name)
	{
        valueAry[0].text = name;
	}
    public void UpdateAvatarIcon(Sprite _icon)
    {
        img_avatarThumb.sprite = _icon;
    }
	/// <summary>
	/// A max of 0 means the level cap: it shows the localized max text and an empty bar. Otherwise
	/// 30 of 120 shows 30/120 with fill 0.25.
	/// </summary>
	public void UpdataPlayerExp(int level, int exp,int max)
	{ 
		valueAry[1].text = string.Empty + level;
        if (max == 0)
        {
            valueAry[6].text = TwitchyDynamicLocalizer.Get("LEVEL_MAX");
            expBar.value = 0;
        }
        else
        {
            valueAry[6].text = string.Empty + exp + "/" + max;
            expBar.value = (float)exp / (float)max;
        }
	}

    public void UpdataPlayerCurrency(int coinVal, int gemVal)
    {
        // "G" is general format, so no group separators appear.
        valueAry[2].text = coinVal.ToString("G");
        valueAry[3].text = gemVal.ToString("G");
    }

    public void UpdatePlayerCoin(int coinVal)
    {
        valueAry[2].text = coinVal.ToString("G");
    }

    public void UpdatePlayerGem(int gemVal)
    {
        valueAry[3].text = gemVal.ToString("G");
    }

    /// <summary>
    /// Overload for values beyond the int range.
    /// </summary>
    public void UpdataPlayerCurrency(long coinVal, long gemVal)
    {
        valueAry[2].text = coinVal.ToString("G");
        valueAry[3].text = gemVal.ToString("G");
    }

    public void UpdataPlayerEnergy(int current, int max)
    {
        // Written as current/max, for example 3/5.
        valueAry[4].text = string.Empty + current + "/" + max;
    }

    public void UpdateReplenishTime(string _timeLeft)
    {
        valueAry[5].text = _timeLeft;
    }

    protected void HandleValueChange(int _currentValue, int _maxValue)
    {
        UpdataPlayerEnergy(_currentValue, _maxValue);
    }
    /// <summary>
    /// A remaining time of 0 hides the timer display (interface 1) and clears its text; any other
    /// value shows it with TicketTimer's formatted time.
    /// </summary>
    protected void HandleTimerChange(int _timeLeft)
    {
        if (_timeLeft == 0)
        {
            Interfaces[1].gameObject.SetActive(false);
            UpdateReplenishTime(string.Empty);
        }
        else
        {
            Interfaces[1].gameObject.SetActive(true);
            UpdateReplenishTime(TicketTimer.RetrieveTimeRepresentation (_timeLeft));
        }
    }

    public void ChangeTicketType(TicketTimer.TicketTypeEnum _newTicketTimer)
    {
        // Leaving gift-point mode stops UpdateGiftPoints from overwriting the ticket value.
        showingGiftPoints = false;
        currentTicketTimer = _newTicketTimer;
        // remove all handlers
        StaminaTimer.OnTick = null;
        // Removal runs only when the flag says the handler was added. Resetting the flag keeps a
        // later call from removing it again.
        if (staminaHandleAdded)
        {
            StaminaTimer.OnValueChange -= HandleOnUpdataStamina;
            staminaHandleAdded = false;
        }
        EventKeyTimer.OnTick = null;
        if (eventKeyHandleAdded)
        {
            EventKeyTimer.OnValueChange -= HandleOnUpdataEventKey;
            eventKeyHandleAdded = false;
        }
        PVCTicketTimer.OnTick = null;
        if (pvcTicketHandleAdded)
        {
            PVCTicketTimer.OnValueChange -= HandleOnUpdataPVCTicket;
            pvcTicketHandleAdded = false;
        }

        // force update without delay
        HandleTimerChange(0);

        // update status of selected ticket
        if (_newTicketTimer == TicketTimer.TicketTypeEnum.Stamina)
        {
            // Each branch sets the type's icon, writes its current value at once, then subscribes
            // so later ticks and value changes keep the bar current. A type matching no branch
            // leaves all timers detached and the icon and value as they were.
            Interfaces[0].Imgs[0].sprite = UIResourceManager.GetStaminaIcon(StaminaType.Stamina);
            HandleValueChange(StaminaTimer.Value, StaminaTimer.MaxValue);
            // OnTick is assigned, replacing any other listener, while OnValueChange is added to.
            StaminaTimer.OnTick = (remainingTime) => { HandleTimerChange(remainingTime); };
            StaminaTimer.OnValueChange += HandleOnUpdataStamina;
            staminaHandleAdded = true;
        }
        else if (_newTicketTimer == TicketTimer.TicketTypeEnum.EventKey)
        {
            Interfaces[0].Imgs[0].sprite = UIResourceManager.GetStaminaIcon(StaminaType.EventKey);

            HandleValueChange(EventKeyTimer.Value, EventKeyTimer.MaxValue);
            EventKeyTimer.OnTick = (remainingTime) => { HandleTimerChange(remainingTime); };
            EventKeyTimer.OnValueChange += HandleOnUpdataEventKey;
            eventKeyHandleAdded = true;
        }
        else if(_newTicketTimer == TicketTimer.TicketTypeEnum.PVCTicket)
        {
            Interfaces[0].Imgs[0].sprite = UIResourceManager.GetStaminaIcon(StaminaType.PVCTicket);

            HandleValueChange(PVCTicketTimer.Value, PVCTicketTimer.MaxValue);
            PVCTicketTimer.OnTick = (remainingTime) => { HandleTimerChange(remainingTime); };
            PVCTicketTimer.OnValueChange += HandleOnUpdataPVCTicket;
            pvcTicketHandleAdded = true;
        }
    }

    public void UpdateGiftPoints(int _giftPoints)
    {
        if(showingGiftPoints)
        {
            valueAry[4].text = string.Empty + _giftPoints;
        }
    }

    /// <summary>
    /// Unlike ChangeTicketType, this leaves the handle flags set after removing handlers, so a
    /// later ChangeTicketType runs -= again. Removing a handler that is not attached has no effect
    /// in C#.
    /// </summary>
    public void ShowGiftPoints(int giftpoints)
    {
        showingGiftPoints = true;
        StaminaTimer.OnTick = null;
        if (staminaHandleAdded)
        {
            StaminaTimer.OnValueChange -= HandleOnUpdataStamina;
        }
        EventKeyTimer.OnTick = null;
        if (eventKeyHandleAdded)
        {
            EventKeyTimer.OnValueChange -= HandleOnUpdataEventKey;
        }
        PVCTicketTimer.OnTick = null;
        if (pvcTicketHandleAdded)
        {
            PVCTicketTimer.OnValueChange -= HandleOnUpdataPVCTicket;
        }

        HandleTimerChange(0);

        // Swaps the counter icon to the gift-point currency icon; the value goes into the same
        // text slot the ticket count uses.
        Interfaces[0].Imgs[0].sprite = UIResourceManager.GetCurrencyIcon(StoreDataManager.Currency.giftpoints);
        valueAry[4].text = string.Empty + giftpoints;
    }

    protected void OnApplicationPause(bool _pauseStatus)
    {
        if (_pauseStatus)
        {
            return;
        }
    }

    /// <summary>
    /// Clears tick callbacks and removes this bar's handlers on all three timers regardless of the
    /// flags; -= of an unattached handler has no effect.
    /// </summary>
    private void OnDestroy()
    {
        StaminaTimer.OnTick = null;
        StaminaTimer.OnValueChange -= HandleOnUpdataStamina;
        EventKeyTimer.OnTick = null;
        EventKeyTimer.OnValueChange -= HandleOnUpdataEventKey;
        PVCTicketTimer.OnTick = null;
        PVCTicketTimer.OnValueChange -= HandleOnUpdataPVCTicket;
    }

    /// <summary>
    /// The value-change handlers re-read the timer's value and max instead of taking them as
    /// arguments.
    /// </summary>
    void HandleOnUpdataStamina()
    {
        HandleValueChange(StaminaTimer.Value, StaminaTimer.MaxValue);
    }
    void HandleOnUpdataEventKey()
    {
        HandleValueChange(EventKeyTimer.Value, EventKeyTimer.MaxValue);
    }
    void HandleOnUpdataPVCTicket()
    {
        HandleValueChange(PVCTicketTimer.Value, PVCTicketTimer.MaxValue);
    }
}
