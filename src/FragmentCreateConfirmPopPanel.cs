/*
 * Fills the first interface of a confirm pop panel with a part's icon from a stored part
 * dictionary, tinting it with the part's color for body parts. SetPartsData must be called before
 * Set runs, because Set reads that dictionary.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Twitchy;
using MathExt;

public class FragmentCreateConfirmPopPanel : ConfirmPopPanel
{
    protected Sprite thumbnail;

    private Dictionary<string, object> _partData;

    protected override void Set()
    {
        string partId = (string)_partData["id"];
        PartsType partsType = PartsDataManager.GetPartsTypeByPartId(partId);
        // The color field arrives as a boxed number, so it is converted to int before
        // Util.IntToColor.
        int colorInt = Convert.ToInt32(_partData["color"]);
        Color partsColor = (Color)Util.IntToColor(colorInt);
        string modelId = partId;
        // An optional modelId key replaces the part id for the icon lookup.
        if (_partData.ContainsKey("modelId")) { modelId = (string)_partData["modelId"]; }

        UIResourceManager.SetPartIcon(modelId, Interfaces[0].imgs[0], partsType, true);
        if (partsType == PartsType.body)
        {
            string sticker = (string)_partData["sticker"];
            UIResourceManager.SetPartIcon(sticker, Interfaces[0].imgs[1], partsType, true);

            Interfaces[0].imgs[0].color = partsColor;
        }
        else
        {
            // Non-body parts show no sticker layer and use an untinted icon.
            Interfaces[0].imgs[1].enabled = false;
            Interfaces[0].imgs[0].color = Color.white;
        }

        base.Set();
    }

    public void SetPartsData(Dictionary<string, object> partData)
    {
        _partData = partData;
    }
}
