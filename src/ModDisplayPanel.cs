using System;
using Twitchy;
using Twitchy.Localization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one mod slot: its name, a background tinted by slot type, and one row per attribute
/// (interfaces[i]: txts[0] the attribute, txts[1] its value). Rows beyond the attribute count are
/// hidden. An empty slot shows the "MOD_NOW" label and no rows.
/// </summary>
public class ModDisplayPanel : UIPanelView
{
    [SerializeField]
    protected Image background;

    /// <summary>
    /// valueAry[0] takes the mod name. With _isPlayAnim the panel's enter animation plays from its
    /// start, as when the display opens; otherwise the content simply changes.
    /// </summary>
    public void SetupModData(ModSlotData _modSlotData, bool _isPlayAnim)
    {
        bool isEmpty = _modSlotData.type == ModSlotType.none || _modSlotData.subType == "NONE";

        valueAry[0].text = TwitchyDynamicLocalizer.Get(isEmpty ? "MOD_NOW" : _modSlotData.subType);

        if (background != null)
        {
            if (_modSlotData.type == ModSlotType.spd)
                background.color = GameStaticSettings.UIStatics.DISPLAY_SPEED_COLOR;
            else if (_modSlotData.type == ModSlotType.sta)
                background.color = GameStaticSettings.UIStatics.DISPLAY_STABILITY_COLOR;
            else if (_modSlotData.type == ModSlotType.fun)
                background.color = GameStaticSettings.UIStatics.DISPLAY_FUNCTION_COLOR;
            else
                background.color = Color.white;
        }

        int attributeNum = (isEmpty || _modSlotData.attributes == null) ? 0 : _modSlotData.attributes.Length;
        for (int i = 0; i < interfaces.Length; i++)
        {
            interfaces[i].gameObject.SetActive(i < attributeNum);
            if (i < attributeNum)
            {
                ModAttributeData attribute = _modSlotData.attributes[i];
                interfaces[i].Txts[0].text = TwitchyDynamicLocalizer.Get(attribute.type.GetName());
                interfaces[i].Txts[1].text = FormatAttributeValue(attribute);
            }
        }

        if (_isPlayAnim)
            PlayViewEnterAnimation();
    }

    /// <summary>
    /// A rise shows with the positive format and a fall with the negative one; a plain value is
    /// rounded to a whole number, a percent keeps one decimal (UIStatics.MOD_VALUE_FORMAT_*).
    /// </summary>
    public static string FormatAttributeValue(ModAttributeData _attribute)
    {
        var statics = GameStaticSettings.UIStatics;
        bool isRise = _attribute.value >= 0;
        float magnitude = Mathf.Abs(_attribute.value);

        if (_attribute.valueType == ValueType.percent)
            return string.Format(isRise ? statics.MOD_VALUE_FORMAT_POSITIVE_PERCENT : statics.MOD_VALUE_FORMAT_NEGATIVE_PERCENT, magnitude);

        return string.Format(isRise ? statics.MOD_VALUE_FORMAT_POSITIVE : statics.MOD_VALUE_FORMAT_NEGATIVE, Mathf.RoundToInt(magnitude));
    }
}
