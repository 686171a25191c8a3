/*
 * Shows a part's name, grade, level and experience, plus one mod slot button for each slot the
 * part has. SetStartingState stores the part and fills these fields, and slot buttons past the
 * part's slot count are hidden and show their empty layer. Clicking a filled slot, or calling
 * ForceModSlot, passes the slot index to OnModPartBtnClicked.
 */
using UnityEngine;
using UnityEngine.UI;
using static Delegate;

public class PartModPanel : UIPanelView
{
    [SerializeField]
    protected PartsData partData;
    
    [SerializeField]
    private Text txt_name;
    
    [SerializeField]
    private Image img_grade;
    
    [SerializeField]
    private Text levelText;
    
    [SerializeField]
    private Slider expBar;

    [SerializeField]
    private Text expBarsIndicator;
    
    [SerializeField]
    protected ModeIndexButton[] modSlotButtons;

    [SerializeField]
    protected Sprite[] modSlotBGSprites;

    public ModeIndexButton[] ModSlotButtons
    {
        get
        {
            return modSlotButtons;
        }
    }

    //OnModPartBtnClicked(int _curModPartIdx)
    public System.Action<int> OnModPartBtnClicked;

    protected override void OnEnable()
    {
        base.OnEnable();
        FlurryTopManager.LogEnterPage("Edit", "Part Mod");
    }

    protected override void Set()
    {
        base.Set();
    }
    


    public void SetStartingState(PartsData _partData)
    {
        partData = _partData;
        txt_name.text = Twitchy.Localization.TwitchyDynamicLocalizer.Get(_partData.partsId);

        //set grade
        img_grade.sprite = UIResourceManager.GetGradeIcon((GradeStar)_partData.grade);

        if (levelText != null)
        {
            // At or above max level the level text shows the localized MAX key and the experience
            // bar is hidden. Otherwise the bar shows current experience over max experience.
            if (partData.level >= partData.maxLevel)
            {
                levelText.text = Twitchy.Localization.TwitchyDynamicLocalizer.Get("MAX");
                if (expBar != null)
                {
                    expBar.gameObject.SetActive(false);
                }
            }
            else
            {
                levelText.text = string.Empty + _partData.level;
                if (expBar != null)
                {
                    expBar.gameObject.SetActive(true);
                    // Cast to float so that 30 of 120 experience gives 0.25 rather than the
                    // integer result 0.
                    float expPercent = (float)_partData.currentExp / (float)_partData.maxExp;
                    expBar.value = expPercent;
                    expBarsIndicator.text = _partData.currentExp + "/" + _partData.maxExp;
                }
            }
        }

        setModSlot(_partData.modSlots);
    }

    private void setModSlot(ModSlotData[] modSlots)
    {
        // A null slot array returns at once and leaves every button as it was.
        if (modSlots == null)
            return;

        for (int i = 0; i < modSlotButtons.Length; i += 1)
        {
            // Example: with 2 slots and 4 buttons, buttons 0 and 1 get slot data and the click
            // handler, and buttons 2 and 3 are hidden and show their empty layer.
            if (i < (modSlots.Length))
            {
                modSlotButtons[i].Index = i;
                modSlotButtons[i].onClickButton = HandleOnClickModSlot;
                modSlotButtons[i].ModDataDisplay.SetupModData(modSlots[i], false);
                modSlotButtons[i].TargetButton.gameObject.SetActive(true);
                modSlotButtons[i].ContentLayer.SetActive(true);
                modSlotButtons[i].EmptyLayer.SetActive(false);
            }
            else
            {
                modSlotButtons[i].Index = i;
                modSlotButtons[i].TargetButton.gameObject.SetActive(false);
                modSlotButtons[i].ContentLayer.SetActive(false);
                modSlotButtons[i].EmptyLayer.SetActive(true);
            }
        }


    }

    private void HandleOnClickModSlot(int idx)
    {
        // There is no null check here, so OnModPartBtnClicked must be assigned before any slot is
        // clicked or forced.
        OnModPartBtnClicked(idx);
    }

    public void ForceModSlot(int idx)
    {
        OnModPartBtnClicked(idx);
    }
}
