/*
 * Holds the store and draw tables parsed from two JSON strings and hands out sections of them. It
 * keeps the draw table in step with later server updates. It also shows the confirm and message
 * popups used when a purchase cannot go ahead. Initialize must run first: every getter returns
 * null until it has, and also while its own dictionary is null. UpdataDarwList and
 * UpdateDrawActivation change draw entries in place, so dictionaries already handed out by the
 * draw getters see the new values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Twitchy;
using MiniJSON;
using Twitchy.Localization;

public class StoreDataManager : MonoBehaviour
{
    /// <summary>
    /// Keyed by draw event id; each value is the whole dictionary passed to UpdateDrawActivation.
    /// It stays null until the first such call.
    /// </summary>
    private Dictionary<string, object> _drawEventDatas;
    /// <summary>
    /// Draw id to that draw's entry dictionary. Every entry needs an "active" key, since
    /// GetActiveDrawDatas reads it for each one.
    /// </summary>
    private Dictionary<string, object> _drawDatas;
    private Dictionary<string, object> _storeDatas;
    private Dictionary<string, int> _purchaseCountDict; 

    #region Simulation

    private bool _initialized;

    public bool IsInitialized
    {
        get { return _initialized; }
    }

    #endregion

    public void Initialize(string drawListData, string storeData)
    {
        _initialized = true;
        SetupDrawData(drawListData);
        SetupStoreData(storeData);
    }

    #region Store Data

    /// <summary>
    /// Member names go through Enum.GetName to the localizer in ShowCurrencyNotEnoughPopup, so
    /// renaming a member changes the text key looked up.
    /// </summary>
    public enum Currency
    {
        coins,
        gems,
        giftpoints,
        cash
    }

    public enum PackageType
    {
        inventory,
        refill,
        currency
    }

    public enum PackageGrade
    {
        Gift,
        Normal,
        Gold,
        Premium
    }

    private void SetupStoreData(string storeData)
    {
        this._storeDatas = (Dictionary<string, object>)Json.Deserialize(storeData);
    }

    public Dictionary<string, object> StoreDatas
    {
        get
        {
            if (_initialized && this._storeDatas != null)
            {
                return this._storeDatas;
            }

            return null;
        }
    }

    public Dictionary<string, object> GetInventoryData()
    {
        if (_initialized && this._storeDatas != null)
        {
            // The indexer throws KeyNotFoundException when the section is missing. The cast throws
            // when the section is not a JSON object. The same holds for the other section getters.
            return (Dictionary<string, object>)this._storeDatas["LimitCost"];
        }

        return null;
    }

    public Dictionary<string, object> GetRefillStaminaData()
    {
        if (_initialized && this._storeDatas != null)
        {
            return (Dictionary<string, object>)this._storeDatas["StaminaRefill"];
        }

        return null;
    }

    public Dictionary<string, object> GetCoinsData()
    {
        if (_initialized && this._storeDatas != null)
        {
            return (Dictionary<string, object>)this._storeDatas["CoinsPackages"];
        }

        return null;
    }

    public Dictionary<string, object> GetIAPData()
    {
        if (_initialized && this._storeDatas != null)
        {
            return (Dictionary<string, object>)this._storeDatas["iapPackages"];
        }

        return null;
    }

    #endregion

    #region DarwListData
    
    private void SetupDrawData(string drawListData)
    {
        this._drawDatas = (Dictionary<string, object>)Json.Deserialize(drawListData);
    }

    /// <summary>
    /// Only touches draws already in _drawDatas. dict needs "eventData" holding "drawevent_id"; an
    /// unknown id or a missing key leaves both tables unchanged. A matched eventData must also hold
    /// "active", which is copied onto the draw entry.
    /// </summary>
    public void UpdateDrawActivation(Dictionary<string, object> dict)
    {
        if (_drawEventDatas == null)
        {
            this._drawEventDatas = new Dictionary<string, object>();
        }

        if (dict.ContainsKey("eventData"))
        {
            Dictionary<string, object> eventData = (Dictionary<string, object>)dict["eventData"];
            if (eventData.ContainsKey("drawevent_id"))
            {
                string event_ID = (string)eventData["drawevent_id"];
                if (_drawDatas.ContainsKey(event_ID))
                {
                    Dictionary<string, object> data = (Dictionary<string, object>)_drawDatas[event_ID];
                    // The entry is the same object stored in _drawDatas, so this write already
                    // updates it; the reassignment below stores the same reference.
                    data["active"] = eventData["active"];

                    _drawDatas[event_ID] = data;
                    // The whole incoming dict is stored rather than eventData, so GetDrawEvent
                    // returns this outer dictionary.
                    _drawEventDatas[event_ID] = dict;
                }
            }
        }
    }

    /// <summary>
    /// Merges a draw list by id. Example: _drawDatas holds "d1" and _data holds "d1" and "d2". The
    /// "d1" entry keeps its other keys and takes the new cost, currency and active. "d2" is added
    /// with its whole value.
    /// </summary>
    public void UpdataDarwList(Dictionary<string, object> _data)
    {
        foreach (var item in _data)
        {
            if (_drawDatas.ContainsKey(item.Key))
            {
                Dictionary<string, object> _item = (Dictionary<string, object>)item.Value;
                Dictionary<string, object> data = (Dictionary<string, object>)_drawDatas[item.Key];
                data["cost"] = _item["cost"];
                data["currency"] = _item["currency"];
                data["active"] = _item["active"];
            }
            else
            {
                _drawDatas.Add(item.Key, item.Value);
            }
        }
    }

    public Dictionary<string, object> GetDrawDatas()
    {
        if (_initialized && this._drawDatas != null)
        {
            return this._drawDatas;
        }

        return null;
    }

    /// <summary>
    /// Builds a new dictionary on each call, but its values are the same entry objects as in
    /// _drawDatas. Convert.ToBoolean treats non-zero numbers as true and parses "true"/"false"
    /// strings.
    /// </summary>
    public Dictionary<string, object> GetActiveDrawDatas()
    {
        if (_initialized && this._drawDatas != null)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            foreach (var data in _drawDatas)
            {
                Dictionary<string, object> a = (Dictionary<string, object>)data.Value;
                if (Convert.ToBoolean(a["active"]))
                {
                    dict.Add(data.Key, data.Value);
                }
            }

            return dict;
        }

        return null;
    }

    public Dictionary<string, object> DrawEventDatas
    {
        get
        {
            if (_initialized && this._drawEventDatas != null)
            {
                return this._drawEventDatas;
            }

            return null;
        }
    }

    public Dictionary<string, object> GetDrawData(string drawId)
    {
        if (_initialized && this._drawDatas != null && _drawDatas.ContainsKey(drawId))
        {
            return (Dictionary<string, object>)_drawDatas[drawId];
        }

        return null;
    }

    public Dictionary<string, object> GetDrawEvent(string drawId)
    {
        if (_initialized && this._drawEventDatas != null && _drawEventDatas.ContainsKey(drawId))
        {
            return (Dictionary<string, object>)_drawEventDatas[drawId];
        }

        return null;
    }

    #endregion

    #region Message Popup
    /// <summary>
    /// Looks up the currency's enum name as a localization key and inserts the result into the
    /// CURRENCY_NOT_ENOUGH text. callback gets true only for a Yes response; any other response
    /// gives false.
    /// </summary>
    public void ShowCurrencyNotEnoughPopup(Currency type, Action<bool> callback)
    {
        var confirmPopup = PopupController.AddConfirmPopup(string.Empty,
            string.Format(TwitchyDynamicLocalizer.Get("CURRENCY_NOT_ENOUGH"), TwitchyDynamicLocalizer.Get(Enum.GetName(typeof(StoreDataManager.Currency), type))),
            TwitchyDynamicLocalizer.Get("YES"),
            TwitchyDynamicLocalizer.Get("NO"));

        confirmPopup.onResponded = (PopupPanel.ResponseEnum _response) =>
        {
            if (_response == PopupPanel.ResponseEnum.Yes)
            {
                callback(true);
            }
            else
            {
                callback(false);
            }
        };

    }

    

    /// <summary>
    /// Same flow as the currency popup, with the StaminaType name inserted into STAMINA_NOT_ENOUGH.
    /// </summary>
    public void ShowRefillStaminaPopup(StaminaType type, Action<bool> callback)
    {
        var confirmPopup = PopupController.AddConfirmPopup(string.Empty,
            string.Format(TwitchyDynamicLocalizer.Get("STAMINA_NOT_ENOUGH"), TwitchyDynamicLocalizer.Get(Enum.GetName(typeof(StaminaType), type))),
            TwitchyDynamicLocalizer.Get("YES"),
            TwitchyDynamicLocalizer.Get("NO"));

        confirmPopup.onResponded = (PopupPanel.ResponseEnum _response) =>
        {
            if (_response == PopupPanel.ResponseEnum.Yes)
            {
                callback(true);
            }
            else
            {
                callback(false);
            }
        };
    }

    public void ShowNotStaminaPopup()
    {
        // Untitled message popup with no callback; its text comes from the PVCTICKET_NOT_ENOUGH
        // key.
        PopupController.AddMessagePopup(string.Empty, string.Format(TwitchyDynamicLocalizer.Get("PVCTICKET_NOT_ENOUGH")));
    }

    #endregion
}
