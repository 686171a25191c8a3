/*
 * Extends SelectableCell with part display. SetPartIcon fills the icon, level text and grade state
 * from PartsData, and the other methods switch indexed changers: 0 for UI focus, 1 for part usage,
 * 2 for unable, 3 for grade and 4 for locked. IsUsed reads changer 1 back.
 */
using UnityEngine;
using UnityEngine.UI;
using ListScrollerCollections;
using Twitchy;
using Twitchy.UI;
using Twitchy.Localization;
using MathExt;

public class PartSelectableCell : SelectableCell
{
    [SerializeField]
    protected float smallPartIconScale;
    [SerializeField]
    protected float mediumPartIconScale;

    public void SetPartIcon(Sprite _partThumbnail, PartsData _partData)
    {
        thumbnailImgs[0].sprite = _partThumbnail;
        thumbnailImgs[0].gameObject.SetActive(true);
        txts[0].text = string.Empty;
        txts[1].text = "Lv." + _partData.level;

        // At or above maxLevel, the level shows the localized MAX text instead of a number.
        if (_partData.level >= _partData.maxLevel)
        {
            txts[1].text = TwitchyDynamicLocalizer.Get("MAX");
        }
        else
        {
            txts[1].text = "Lv." + _partData.level.ToString();
        }

        // Body parts get the body color as a tint and a second image holding the sticker icon;
        // wheels show their size name and rescale the icon.
        if (_partData is BodyData)
        {
            thumbnailImgs[0].color = ((BodyData)_partData).color;
            thumbnailImgs[1].gameObject.SetActive(true);
            thumbnailImgs[1].sprite = ResourcesManager.GetIcon(((BodyData)_partData).sticker);
        }
        else if (_partData is WheelData)
        {
            WheelData _wheeldata = (WheelData)_partData;
            txts[0].text = Util.GetName(_wheeldata.size);
            // Sizes S and none use the small scale and M uses the medium one; any other size
            // leaves the scale unchanged.
            if (_wheeldata.size == SizeType.S || _wheeldata.size == SizeType.none)
            {
                thumbnailImgs[0].transform.localScale = new Vector3(smallPartIconScale, smallPartIconScale, smallPartIconScale);
            }
            else if (_wheeldata.size == SizeType.M)
            {
                thumbnailImgs[0].transform.localScale = new Vector3(mediumPartIconScale, mediumPartIconScale, mediumPartIconScale);
            }
        }
        // grade is one-based, so grade 1 selects state index 0.
        changers[3].CurrentStateIndex = _partData.grade - 1;
    }

    public void ChangeUIStateToDefault()
    {
        changers[0].CurrentStateIndex = 0;
    }

    public void ChangeUIStateToFocused()
    {
        changers[0].CurrentStateIndex = 1;
    }

    public void ChangeUIStateToEquipped()
    {
        changers[0].CurrentStateIndex = 2;
    }

    public void ChangePartStateToDefault()
    {
        changers[1].CurrentStateIndex = 0;
    }

    public void ChangePartStateToUsed()
    {
        changers[1].CurrentStateIndex = 1;
    }

    public void ChangePartStateToEquipped()
    {
        changers[1].CurrentStateIndex = 2;
    }

    public void ChangePartStateToNew()
    {
        changers[1].CurrentStateIndex = 3;
    }

    public void ChangePartStateToUnable()
    {
        changers[2].CurrentStateIndex = 1;
    }

    public void ChangePartStateToLocked()
    {
        changers[4].CurrentStateIndex = 1;
    }

    /// <summary>
    /// States 1 (used) and 2 (equipped) both count as used.
    /// </summary>
    public bool IsUsed()
    {
        if (changers[1].CurrentStateIndex == 1 || changers[1].CurrentStateIndex == 2)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
