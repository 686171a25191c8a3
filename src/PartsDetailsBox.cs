/*
 * Shows one part's details in a Unity UI panel: its name, its level and experience, a grade icon,
 * a list of attribute rows and one button per mod slot. Menu and slot clicks go back to the owner
 * through two public callbacks. SetData is the entry point. It stores the part and fills the level
 * area, then rebuilds the attribute rows through one of the two setAttributes overloads and, when
 * a mod panel is assigned, the slot buttons through setModSlot. Each shown stat is the part's base
 * value plus the adjustments from its installed mods; when a second part is given, each comparable
 * value is wrapped in a positive or negative format depending on which part is higher. Menu
 * buttons are wired in OnEnable and unwired in OnDisable, and every enum-based lookup uses the
 * MenuBtnIdx value as an array position, so the inspector order of menuButtons must follow the
 * enum.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Twitchy;
using Twitchy.Localization;

public class PartsDetailsBox : MonoBehaviour
{
    /// <summary>
    /// Positions of the buttons in menuButtons. The integer value of each member is the array index
    /// used by GetButton and SetButtonInteractable, and it matches the index that OnClickMenuButton
    /// passes to onClickMenuButton, so Upgrade is 0, Mod is 1 and ShellEdit is 4.
    /// </summary>
    public enum MenuBtnIdx
    {
        Upgrade,
        Mod,
        Sell,
        Decompose,
        ShellEdit
    }
    /// <summary>
    /// Raised by OnClickCloseButton only when it has been set; this class never assigns it, so the
    /// owner supplies the handler.
    /// </summary>
    public Action onClickCloseButton = null;
    /// <summary>
    /// Receives the position of the clicked menu button, which lines up with MenuBtnIdx.
    /// HandleOnClickModSlot also raises it with 1, the Mod position, when an empty slot is clicked.
    /// </summary>
    public Action<int> onClickMenuButton = null;

    /// <summary>
    /// The part currently shown. SetData replaces it, and HandleOnClickModSlot later reads its
    /// modSlots by the index a slot button reports, so the buttons must have been built from this
    /// same part.
    /// </summary>
    [SerializeField]
    protected PartsData partData;

    // Display
    [SerializeField]
    Text txt_name;

    [SerializeField]
    Text levelText;

    [SerializeField]
    Slider expBar;

    [SerializeField]
    Text expBarsIndicator;

    /// <summary>
    /// Must hold one button per MenuBtnIdx member in enum order. Enum lookups index it directly and
    /// throw an out-of-range error if it is shorter than the member being looked up.
    /// </summary>
    [SerializeField]
    Button[] menuButtons;

    [SerializeField]
    Image partStars;

    /// <summary>
    /// LockParts switches this between highlight sprite 0 for unlocked and sprite 1 for locked.
    /// </summary>
    [SerializeField]
    UIHighlighter lockSign;

    // Attribute
    [SerializeField]
    protected TwitchyGeneralInterface pfbInternal_attribute;
    /// <summary>
    /// Parent of the attribute rows. buildAttribute clones the rows from pfbInternal_attribute and
    /// places them here in the order it receives the entries.
    /// </summary>
    [SerializeField]
    protected Transform attributeContainer;
    /// <summary>
    /// Rows created by the last buildAttribute call, kept so the next build can destroy them before
    /// adding new ones.
    /// </summary>
    List<TwitchyGeneralInterface> attributeList = new List<TwitchyGeneralInterface>();

    // ModSlot
    [SerializeField]
    protected IndexButton prefab_modSlotButton;
    /// <summary>
    /// Parent of the per-slot buttons that setModSlot clones from prefab_modSlotButton.
    /// </summary>
    [SerializeField]
    protected Transform modSlotContainer;

    // Mod
    [SerializeField]
    ModDisplayPanel modDisplayPanel;
    /// <summary>
    /// Slot buttons from the last setModSlot call; position i holds the button for slot i, and the
    /// next call destroys them all.
    /// </summary>
    private List<IndexButton> modIndexButtons = new List<IndexButton>();
    /// <summary>
    /// Slot whose details modDisplayPanel currently shows, or -1 when the panel is hidden.
    /// HandleOnClickModSlot compares the clicked index against it to decide between hiding and
    /// showing.
    /// </summary>
    private int displayModIdx = -1;

    /// <summary>
    /// Casts the enum member to an array index with no null or range check; for example,
    /// MenuBtnIdx.Sell reads menuButtons[2].
    /// </summary>
    public Button GetButton(MenuBtnIdx btnIdx)
    {
        return menuButtons[(int)btnIdx];
    }

    #region " initial  "
    /// <summary>
    /// Adds one click listener per menu button each time the object is enabled. OnDisable removes
    /// them, so repeated enable and disable cycles do not stack duplicate listeners.
    /// </summary>
    void OnEnable()
    {
        if (menuButtons != null && menuButtons.Length > 0)
        {
            for (int i = 0; i < menuButtons.Length; i++)
            {
                // Copies the loop counter because a C# for-loop variable is shared by all
                // iterations. If i were captured directly, every lambda would see the final value,
                // menuButtons.Length, after the loop ends.
                var idx = i;
                menuButtons[i].onClick.AddListener(() => OnClickMenuButton(idx));
            }
        }
    }

    /// <summary>
    /// RemoveAllListeners clears listeners added at runtime, including those from OnEnable, but
    /// leaves persistent listeners set up in the inspector.
    /// </summary>
    void OnDisable()
    {
        if (menuButtons != null && menuButtons.Length > 0)
        {
            foreach (var button in menuButtons)
                button.onClick.RemoveAllListeners();
        }
    }

    /// <summary>
    /// Forwards the clicked button's position to the owner; with no handler set, the click has no
    /// effect.
    /// </summary>
    private void OnClickMenuButton(int idx)
    {
        if (onClickMenuButton != null)
        {
            onClickMenuButton.Invoke(idx);
        }
    }

    /// <summary>
    /// Forwards a close request to onClickCloseButton when one is set.
    /// </summary>
    private void OnClickCloseButton()
    {
        if (onClickCloseButton != null)
        {
            onClickCloseButton.Invoke();
        }
    }

    #endregion

    #region " Mod Setting "
    /// <summary>
    /// Handles a click on slot button idx. An empty slot reports a Mod menu click (index 1) to the
    /// owner, and a filled slot toggles modDisplayPanel. For example, clicking filled slot 2 shows
    /// its details and stores 2; clicking slot 2 again hides the panel and stores -1; clicking slot
    /// 0 instead switches the panel straight to slot 0 without hiding it first.
    /// </summary>
    private void HandleOnClickModSlot(int idx)
    {
        // A slot of type none counts as empty whatever its subType holds.
        if (partData.modSlots[idx].type == ModSlotType.none)
        {
            if (onClickMenuButton != null)
                onClickMenuButton(1);
        }
        else
        {
            // A typed slot whose subType is the literal "NONE" is treated the same as an untyped
            // slot; setModSlot applies the same two tests when it picks the button label.
            if (partData.modSlots[idx].subType == "NONE")
            {
                if (onClickMenuButton != null)
                    onClickMenuButton(1);
            }
            else
            {
                // Clicking the slot already on display hides the panel and resets the marker to
                // -1, so the next click on that slot shows it again.
                if (displayModIdx == idx)
                {
                    displayModIdx = -1;
                    modDisplayPanel.gameObject.SetActive(false);
                }
                else
                {
                    displayModIdx = idx;
                    modDisplayPanel.gameObject.SetActive(true);
                    // Fills the panel after activating it, from the same partData slot that the
                    // button index refers to.
                    modDisplayPanel.SetupModData(partData.modSlots[idx], true);
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Shows _partData and, when _comparePartData is given, marks each comparable stat as higher or
    /// lower than the other part's. It stores the part, fills the name and level, sets the grade
    /// icon, rebuilds the attribute rows, then rebuilds the slot buttons. A comparison part must be
    /// of the same concrete type as _partData, because setAttributes casts it to that type.
    /// </summary>
    public void SetData(string partsName, PartsData _partData, PartsData _comparePartData = null)
    {
        // Stored first because HandleOnClickModSlot reads partData when a slot button is clicked
        // later.
        partData = _partData;

        // The displayed name comes from looking up the part id as a localization key.
        txt_name.text = TwitchyDynamicLocalizer.Get(_partData.partsId);

        // Setup directly
        if (levelText != null)
        {
            // A part at or past maxLevel shows the localized "MAX" text and hides the experience
            // bar. The Upgrade button is disabled here, and re-enabled in the other branch, only
            // when expBar is assigned, because both calls sit inside the expBar check.
            if (partData.level >= partData.maxLevel)
            {
                levelText.text = TwitchyDynamicLocalizer.Get("MAX");
                if (expBar != null)
                {
                    expBar.gameObject.SetActive(false);
                    SetButtonInteractable(MenuBtnIdx.Upgrade, false);
                }
            }
            else
            {
                // The level is shown as a plain number, built by string concatenation.
                levelText.text = "" + _partData.level;
                if (expBar != null)
                {
                    expBar.gameObject.SetActive(true);
                    // Fill fraction of the experience bar. For example, currentExp 30 and maxExp
                    // 120 give 0.25 and the label "30/120". The casts make this a float division,
                    // so a maxExp of zero yields infinity or NaN instead of throwing.
                    var percentage = (float)_partData.currentExp / (float)_partData.maxExp;
                    expBar.value = percentage;
                    expBarsIndicator.text = _partData.currentExp + "/" + _partData.maxExp;
                    SetButtonInteractable(MenuBtnIdx.Upgrade, true);
                }
            }
        }

        if (partStars != null)
        {
            // The numeric grade is reinterpreted as a GradeStar value to choose the star icon.
            partStars.sprite = UIResourceManager.GetGradeIcon((GradeStar)_partData.grade);
        }
        // With a comparison part, every numeric row is wrapped by AddCompareString; without one,
        // the rows show plain values with the same rounding.
        if (_comparePartData != null)
        {
            setAttributes(_partData, _comparePartData);
        }
        else
        {
            setAttributes(_partData);
        }

        // Slot buttons are rebuilt only when a mod panel is assigned, because filled-slot clicks
        // show their details in that panel; otherwise the previous buttons stay as they were.
        if (modDisplayPanel != null)
            setModSlot(_partData.modSlots);
    }

    /// <summary>
    /// Index 1 selects the locked highlight sprite and 0 the unlocked one.
    /// </summary>
    public void LockParts(bool isLock)
    {
        lockSign.SetSpriteHighlight(isLock ? 1 : 0);
    }
    
    /// <summary>
    /// Locking disables both Sell and Decompose, and unlocking enables them, overriding whatever
    /// interactable state they had before.
    /// </summary>
    public void LockSellAndDecom(bool isLock)
    {
        SetButtonInteractable(MenuBtnIdx.Sell, !isLock);
        SetButtonInteractable(MenuBtnIdx.Decompose, !isLock);
    }

    /// <summary>
    /// MenuButton index 
    /// 0: Upgrade
    /// 1: mod
    /// 2: sell
    /// 3: decompose
    /// </summary>
    /// <param name="idx"></param>
    /// <param name="_isShow"></param>
    public void SetButtonInteractable(MenuBtnIdx idx, bool _isShow)
    {
        // Does nothing when no buttons are assigned, but an index beyond the end of a non-empty
        // array still throws. ShellEdit, position 4, maps the same way even though it is not
        // listed above.
        if (menuButtons != null && menuButtons.Length > 0)
        {
            menuButtons[(int)idx].interactable = _isShow;
        }
    }

    /// <summary>
    /// Replaces all attribute rows with one row per dictionary entry. The key is localized into the
    /// label and the value is shown as given, so an entry with an empty value, as used for
    /// DOUBLESHAFT, produces a label-only row. An empty dictionary just clears the rows.
    /// </summary>
    protected void buildAttribute(Dictionary<string, string> attributeData)
    {
        // Removes rows from the front until the list is empty. Unity's Destroy takes effect at the
        // end of the frame, so the old rows stay in the hierarchy for the rest of this frame while
        // the new ones are added.
        while (attributeList.Count > 0)
        {
            Destroy(attributeList[0].gameObject);
            attributeList.RemoveAt(0);
        }
        foreach (var pair in attributeData)
        {
            // Clones the row prefab. Each clone is activated explicitly below, so the prefab
            // itself can stay inactive.
            var attribute = (TwitchyGeneralInterface)Instantiate(pfbInternal_attribute);
            // Slot 0 of the row's text array holds the localized label and slot 1 the value, so
            // the prefab needs at least two texts.
            attribute.txts[0].text = TwitchyDynamicLocalizer.Get(pair.Key);
            attribute.txts[1].text = pair.Value;
            attribute.gameObject.SetActive(true);
            // The object name is built from the key, for example "WEIGHT_Attribute", which makes
            // each row identifiable in the hierarchy.
            attribute.gameObject.name = pair.Key + "_Attribute";
            // Passing false for worldPositionStays keeps the prefab's local layout values instead
            // of preserving its world position under the new parent.
            attribute.transform.SetParent(attributeContainer, false);
            attributeList.Add(attribute);
        }
    }

    /*
     *  MOD Slot Setting
     */
    private void setModSlot(ModSlotData[] modSlots)
    {
        // Clears the buttons from the previous part first, so switching parts never leaves stale
        // slot buttons behind.
        while (modIndexButtons.Count > 0)
        {
            Destroy(modIndexButtons[0].gameObject);
            modIndexButtons.RemoveAt(0);
        }

        // A null slot array disables the Mod button and returns after the existing slot buttons
        // are cleared, without rebuilding them.
        if (modSlots == null)
        {
            displayModIdx = -1;
            modDisplayPanel.gameObject.SetActive(false);
            SetButtonInteractable(MenuBtnIdx.Mod, false);
            return;
        }

        // Builds one button per slot in array order, so button i always refers to modSlots[i]. An
        // empty array leaves the container empty but, unlike null, leaves the Mod button and the
        // panel as they were.
        for (int i = 0; i < modSlots.Length; i++)
        {
            var modSlotObj = (IndexButton)Instantiate(prefab_modSlotButton);
            // Index is the value the button reports when clicked, so HandleOnClickModSlot receives
            // i and reads partData.modSlots[i].
            modSlotObj.Index = i;
            modSlotObj.onClickButton = HandleOnClickModSlot;
            // Empty slots, of type none or with subType "NONE", show the localized "MOD_NOW" text;
            // filled slots show their subType, also looked up as a localization key.
            if (modSlots[i].type == ModSlotType.none)
            {
                modSlotObj.ButtonName.text = TwitchyDynamicLocalizer.Get("MOD_NOW");
            }
            else
            {
                if (modSlots[i].subType == "NONE")
                {
                    modSlotObj.ButtonName.text = TwitchyDynamicLocalizer.Get("MOD_NOW");
                }
                else
                {
                    modSlotObj.ButtonName.text = TwitchyDynamicLocalizer.Get(modSlots[i].subType);
                }
            }
            // The background color follows the slot type. Speed, stability and function each use a
            // configured color, and any other type, including none, falls back to white.
            if (modSlots[i].type == ModSlotType.spd)
            {
                modSlotObj.ButtonBG.color = GameStaticSettings.UIStatics.DISPLAY_SPEED_COLOR;
            }
            else if (modSlots[i].type == ModSlotType.sta)
            {
                modSlotObj.ButtonBG.color = GameStaticSettings.UIStatics.DISPLAY_STABILITY_COLOR;
            }
            else if (modSlots[i].type == ModSlotType.fun)
            {
                modSlotObj.ButtonBG.color = GameStaticSettings.UIStatics.DISPLAY_FUNCTION_COLOR;
            }
            else
            {
                modSlotObj.ButtonBG.color = Color.white;
            }
            // The button is parented and activated before it is recorded, so the next setModSlot
            // call can find and destroy it.
            modSlotObj.transform.SetParent(modSlotContainer, false);
            modSlotObj.gameObject.SetActive(true);
            modIndexButtons.Add(modSlotObj);
        }
    }

    /// <summary>
    /// Add compare data to origin string.
    /// </summary>
    /// <param name="diff">Difference between origin and comparing one.</param>
    /// <param name="str">Origin String.</param>
    /// <returns></returns>
    private string AddCompareString(float diff, string str)
    {
        // The sign of diff, current minus comparison, picks the wrapper: zero returns str
        // unchanged, a negative diff uses the negative format and a positive diff the positive
        // format, each with str as argument {0}. For example, a current weight of 12.5 against 13
        // gives -0.5 and the negative format. The test is exact, so any nonzero float difference
        // counts as a change, however small.
        if (diff == 0.0f)
        {
            return str;
        }
        else if (diff < 0.0f)
        {
            return string.Format(GameStaticSettings.UIStatics.VALUE_CHANGE_FORMAT_NEGATIVE, str);
        }
        else
        {
            return string.Format(GameStaticSettings.UIStatics.VALUE_CHANGE_FORMAT_POSITIVE, str);
        }
    }

    /// <summary>
    /// Builds comparison rows, picking a branch by the runtime type of _partData and casting
    /// _comparePartData to that same type. A comparison part of another type throws
    /// InvalidCastException. Each branch applies both parts' mods to their own base stats, then
    /// compares current against comparison. A type that matches no branch yields an empty list,
    /// which clears the rows.
    /// </summary>
    protected void setAttributes(PartsData _partData, PartsData _comparePartData)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();

        // Mod arithmetic: a flat attribute (ValueType.value) adds its value, and any other value
        // type adds that percentage of the unmodified base. For example, a base frontal area of 20
        // with a +5 flat mod and a 10 percent mod gives 20 + 5 + 2 = 27. Percentages always come
        // from the base, not the running total, so two 10 percent mods add 20 percent.
        if (_partData is BodyData)
        {
            var bData = (BodyData)_partData;
            var fArea = bData.frontalArea;
            var sCoefficient = bData.shapeCoefficient;
            var weight = bData.weight;

            // Add Mod's atttribute
            if (bData.modSlots != null)
            {
                // Slots with null attributes are skipped, and attribute types other than the three
                // handled here leave the values unchanged.
                foreach (var slot in bData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.frontalArea)
                            {
                                fArea += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : bData.frontalArea * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.shapeCoefficient)
                            {
                                sCoefficient += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : bData.shapeCoefficient * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.mass)
                            {
                                weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : bData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }
            // The comparison part gets the same mod adjustments, so both sides are compared after
            // mods.
            var _bData = (BodyData)_comparePartData;
            var _fArea = _bData.frontalArea;
            var _sCoefficient = _bData.shapeCoefficient;
            var _weight = _bData.weight;

            // Add Mod's atttribute
            if (_bData.modSlots != null)
            {
                foreach (var slot in _bData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.frontalArea)
                            {
                                _fArea += (attribute.valueType == ValueType.value)
                                ? attribute.value
                                    : _bData.frontalArea * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.shapeCoefficient)
                            {
                                _sCoefficient += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : _bData.shapeCoefficient * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.mass)
                            {
                                _weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : _bData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }

            // Keys double as localization keys for the labels, and each key is added only once per
            // branch because Dictionary.Add throws on a duplicate. Frontal area and coefficient
            // are shown in general format without rounding; weight is rounded to two decimals
            // first. string.Format uses the current culture's decimal separator.
            data.Add("F_AREA", AddCompareString((fArea - _fArea), string.Format("{0:G}", fArea)));
            data.Add("AERO", AddCompareString((sCoefficient - _sCoefficient), string.Format("{0:G}", sCoefficient)));
            data.Add("WEIGHT", AddCompareString((weight - _weight), string.Format("{0:G}", System.Math.Round(weight, 2))));
        }
        else if (_partData is ChassisData)
        {
            // Only brake and weight take mod adjustments here; resistanceless and roller angle
            // come straight from the data on both sides.
            var cData = (ChassisData)_partData;
            var resistanceless = cData.resistanceless;
            var rollerAngle = cData.rollerAngle;
            var brake = cData.brakeLevel;
            var weight = cData.weight;

            // Add Mod's atttribute
            if (cData.modSlots != null)
            {
                foreach (var slot in cData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.climbBrake)
                            {
                                brake += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : cData.brakeLevel * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.mass)
                            {
                                weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : cData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }
            var _cData = (ChassisData)_comparePartData;
            var _resistanceless = _cData.resistanceless;
            var _rollerAngle = _cData.rollerAngle;
            var _brake = _cData.brakeLevel;
            var _weight = _cData.weight;

            // Add Mod's atttribute
            if (_cData.modSlots != null)
            {
                foreach (var slot in _cData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.climbBrake)
                            {
                                _brake += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : _cData.brakeLevel * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.mass)
                            {
                                _weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : _cData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }
            // Resistanceless is floored for display, but the comparison sign uses the unfloored
            // difference. For example, 7.9 against 7.2 shows 7 and is still marked higher.
            data.Add("RESISTANCELESS", AddCompareString((resistanceless - _resistanceless), string.Format("{0:G}", Mathf.FloorToInt(resistanceless))));
            data.Add("BRAKE", AddCompareString((brake - _brake), string.Format("{0:G}", System.Math.Round(brake, 2))));
            data.Add("ROLLERANGLE", AddCompareString((rollerAngle - _rollerAngle), rollerAngle.ToString()));
            // Motor position is shown by name with no comparison.
            data.Add("MOTORCENTER", cData.motorPosition.GetName());
            data.Add("WEIGHT", AddCompareString((weight - _weight), string.Format("{0:G}", System.Math.Round(weight, 2))));
            // DOUBLESHAFT is added only when the flag is set, as a label with an empty value; it
            // is never compared.
            if (cData.doubleShaft)
            {
                data.Add("DOUBLESHAFT", string.Empty);
            }
        }
        else if (_partData is FrontStayData)
        {
            // Brake and weight take mod adjustments; down force and roller angle are compared on
            // their base values.
            var ffData = (FrontStayData)_partData;
            var brake = ffData.brakeLevel;
            var weight = ffData.weight;

            // Add Mod's atttribute
            if (ffData.modSlots != null)
            {
                foreach (var slot in ffData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.climbBrake)
                            {
                                brake += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : ffData.brakeLevel * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.mass)
                            {
                                weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : ffData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }
            var _ffData = (FrontStayData)_comparePartData;
            var _brake = _ffData.brakeLevel;
            var _weight = _ffData.weight;

            // Add Mod's atttribute
            if (_ffData.modSlots != null)
            {
                foreach (var slot in _ffData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.climbBrake)
                            {
                                _brake += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : _ffData.brakeLevel * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.mass)
                            {
                                _weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : _ffData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }

            // Down force is floored for display, so 3.6 shows 3. SIZE is shown by name without
            // comparison.
            data.Add("DOWNFORCE", AddCompareString((ffData.downForce - _ffData.downForce), string.Format("{0:G}", Mathf.FloorToInt(ffData.downForce))));
            data.Add("SIZE", ffData.size.GetName());
            data.Add("BRAKE", AddCompareString((brake - _brake), string.Format("{0:G}", System.Math.Round(brake, 2))));
            data.Add("ROLLERANGLE", AddCompareString((ffData.rollerAngle - _ffData.rollerAngle), string.Format("{0:G}", ffData.rollerAngle)));
            data.Add("WEIGHT", AddCompareString((weight - _weight), string.Format("{0:G}", System.Math.Round(weight, 2))));
        }
        else if (_partData is MidStayData)
        {
            // Only mass mods apply to this type.
            var fData = (MidStayData)_partData;
            float weight = fData.weight;

            // Add Mod's atttribute
            if (fData.modSlots != null)
            {
                foreach (var slot in fData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.mass)
                            {
                                weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : fData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }
            var _fData = (MidStayData)_comparePartData;
            float _weight = _fData.weight;

            // Add Mod's atttribute
            if (_fData.modSlots != null)
            {
                foreach (var slot in _fData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.mass)
                            {
                                _weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : _fData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }
            // Same down force, size and weight rows as the front stay, without brake or roller
            // angle.
            data.Add("DOWNFORCE", AddCompareString((fData.downForce - _fData.downForce), string.Format("{0:G}", Mathf.FloorToInt(fData.downForce))));
            data.Add("SIZE", fData.size.GetName());
            data.Add("WEIGHT", AddCompareString((weight - _weight), string.Format("{0:G}", System.Math.Round(weight, 2))));
        }
        else if (_partData is RearStayData)
        {
            // Treated like the front stay without roller angle: brake and weight take mods, and
            // down force is compared on base values.
            var bData = (RearStayData)_partData;
            var brake = bData.brakeLevel;
            var weight = bData.weight;

            // Add Mod's atttribute
            if (bData.modSlots != null)
            {
                foreach (var slot in bData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.climbBrake)
                            {
                                brake += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : bData.brakeLevel * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.mass)
                            {
                                weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : bData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }

            // The cast assumes the comparison part is also a rear stay; its brake and weight are
            // adjusted by its own mods below.
            var _bData = (RearStayData)_comparePartData;
            var _brake = _bData.brakeLevel;
            var _weight = _bData.weight;

            // Add Mod's atttribute
            if (_bData.modSlots != null)
            {
                foreach (var slot in _bData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.climbBrake)
                            {
                                _brake += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : _bData.brakeLevel * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.mass)
                            {
                                _weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : _bData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }

            data.Add("DOWNFORCE", AddCompareString((bData.downForce - _bData.downForce), string.Format("{0:G}", Mathf.FloorToInt(bData.downForce))));
            data.Add("SIZE", bData.size.GetName());
            data.Add("BRAKE", AddCompareString((brake - _brake), string.Format("{0:G}", System.Math.Round(brake, 2))));
            data.Add("WEIGHT", AddCompareString((weight - _weight), string.Format("{0:G}", System.Math.Round(weight, 2))));
        }
        else if (_partData is RollerData)
        {
            // Only weight takes mod adjustments; resistanceless, stabVal and size come straight
            // from the data.
            var cData = (RollerData)_partData;
            var weight = cData.weight;

            // Add Mod's atttribute
            if (cData.modSlots != null)
            {
                foreach (var slot in cData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.mass)
                            {
                                weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : cData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }

            var _cData = (RollerData)_comparePartData;
            var _weight = _cData.weight;

            // Add Mod's atttribute
            if (_cData.modSlots != null)
            {
                foreach (var slot in _cData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.mass)
                            {
                                _weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : _cData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }

            // The roller type name is itself passed through the localizer here, unlike the SIZE
            // name, which is shown exactly as returned.
            data.Add("TYPE", TwitchyDynamicLocalizer.Get(cData.rollerType.GetName()));
            data.Add("SIZE", cData.size.GetName());
            data.Add("RESISTANCELESS", AddCompareString((cData.resistanceless - _cData.resistanceless), string.Format("{0:G}", Mathf.FloorToInt(cData.resistanceless))));
            // Stab is floored for display, so 4.99 shows 4, while the comparison sign uses the
            // unfloored values.
            data.Add("STAB", AddCompareString((cData.stabVal - _cData.stabVal), string.Format("{0:G}", Mathf.FloorToInt(cData.stabVal))));
            data.Add("WEIGHT", AddCompareString((weight - _weight), string.Format("{0:G}", System.Math.Round(weight, 2))));
        }
        else if (_partData is GearsetData)
        {
            // Weight takes mass mods. Resistanceless is copied into a local but takes no mods, and
            // the ratio is compared on base values.
            var cData = (GearsetData)_partData;
            var weight = cData.weight;
            var resistanceless = cData.resistanceless;

            // Add Mod's atttribute
            if (cData.modSlots != null)
            {
                foreach (var slot in cData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.mass)
                            {
                                weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : cData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }

            var _cData = (GearsetData)_comparePartData;
            var _weight = _cData.weight;
            var _resistanceless = _cData.resistanceless;

            // Add Mod's atttribute
            if (_cData.modSlots != null)
            {
                foreach (var slot in _cData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.mass)
                            {
                                _weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : _cData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }

            // The ratio is shown as a proportion to one, for example 3.5 becomes "3.5:1", before
            // the compare format wraps it.
            data.Add("RATIO", AddCompareString((cData.ratio - _cData.ratio), string.Format("{0:G}:1", cData.ratio)));
            data.Add("RESISTANCELESS", AddCompareString((resistanceless - _resistanceless), string.Format("{0:G}", Mathf.FloorToInt(resistanceless))));
            data.Add("WEIGHT", AddCompareString((weight - _weight), string.Format("{0:G}", System.Math.Round(weight, 2))));
            if (cData.doubleShaft)
            {
                data.Add("DOUBLESHAFT", string.Empty);
            }
        }
        else if (_partData is MotorData)
        {
            // Four stats take mods here: enConsRate adjusts currentCnsp, engineRpm adjusts rpm,
            // engineTorque adjusts torque and mass adjusts weight.
            var cData = (MotorData)_partData;
            var currentCnsp = cData.currentCnsp;
            var rpm = cData.rpm;
            var torque = cData.torque;
            var weight = cData.weight;

            // Add Mod's atttribute
            if ((_partData as MotorData).modSlots != null)
            {
                foreach (var slot in cData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.enConsRate)
                            {
                                currentCnsp += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : cData.currentCnsp * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.engineRpm)
                            {
                                rpm += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : cData.rpm * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.engineTorque)
                            {
                                torque += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : cData.torque * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.mass)
                            {
                                weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : cData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }

            var _cData = (MotorData)_comparePartData;
            var _currentCnsp = _cData.currentCnsp;
            var _rpm = _cData.rpm;
            var _torque = _cData.torque;
            var _weight = _cData.weight;

            // Add Mod's atttribute
            if (_cData.modSlots != null)
            {
                foreach (var slot in _cData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.enConsRate)
                            {
                                _currentCnsp += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : _cData.currentCnsp * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.engineRpm)
                            {
                                _rpm += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : _cData.rpm * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.engineTorque)
                            {
                                _torque += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : _cData.torque * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.mass)
                            {
                                _weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : _cData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }

            data.Add("RPM", AddCompareString((rpm - _rpm), string.Format("{0:G}", Mathf.FloorToInt(rpm))));
            // Torque is multiplied by 1000 before flooring, so 0.0125 shows as 12. The comparison
            // uses the unscaled difference, which has the same sign.
            data.Add("TORQUE", AddCompareString((torque - _torque), string.Format("{0:G}", Mathf.FloorToInt(torque * 1000f))));
            data.Add("CURRENTSNSP", AddCompareString((currentCnsp - _currentCnsp), string.Format("{0:G}", Mathf.FloorToInt(currentCnsp))));
            data.Add("WEIGHT", AddCompareString((weight - _weight), string.Format("{0:G}", System.Math.Round(weight, 2))));
            if (cData.doubleShaft)
            {
                data.Add("DOUBLESHAFT", string.Empty);
            }
        }
        else if (_partData is TireData)
        {
            // Only weight takes mods; thickness and resistance are compared on base values.
            var cData = (TireData)_partData;
            var weight = cData.weight;

            // Add Mod's atttribute
            if ((_partData as TireData).modSlots != null)
            {
                foreach (var slot in cData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.mass)
                            {
                                weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : cData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }

            var _cData = (TireData)_comparePartData;
            var _weight = _cData.weight;

            // Add Mod's atttribute
            if (_cData.modSlots != null)
            {
                foreach (var slot in _cData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.mass)
                            {
                                _weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : _cData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }

            // Thickness is rounded to two decimals and resistance is floored, so a resistance of
            // 9.7 shows 9.
            data.Add("THICKNESS", AddCompareString((cData.thickness - _cData.thickness), string.Format("{0:G}", System.Math.Round(cData.thickness, 2))));
            data.Add("RESISTANCE", AddCompareString((cData.resistance - _cData.resistance), string.Format("{0:G}", Mathf.FloorToInt(cData.resistance))));
            data.Add("WEIGHT", AddCompareString((weight - _weight), string.Format("{0:G}", System.Math.Round(weight, 2))));
        }
        else if (_partData is WheelData)
        {
            // Radius and weight take mods, through wheelRadius and mass attributes; size is shown
            // by name without comparison.
            var cData = (WheelData)_partData;
            var radius = cData.radius;
            var weight = cData.weight;

            // Add Mod's atttribute
            if ((_partData as WheelData).modSlots != null)
            {
                foreach (var slot in cData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.wheelRadius)
                            {
                                radius += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : cData.radius * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.mass)
                            {
                                weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : cData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }

            var _cData = (WheelData)_comparePartData;
            var _radius = _cData.radius;
            var _weight = _cData.weight;

            // Add Mod's atttribute
            if (_cData.modSlots != null)
            {
                foreach (var slot in _cData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.wheelRadius)
                            {
                                _radius += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : _cData.radius * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.mass)
                            {
                                _weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : _cData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }

            // Radius is rounded to two decimals after mods, for example a modded 1.2345 shows
            // about 1.23, while the sign still uses the unrounded difference.
            data.Add("RADIUS", AddCompareString((radius - _radius), string.Format("{0:G}", System.Math.Round(radius, 2))));
            data.Add("SIZE", cData.size.GetName());
            data.Add("WEIGHT", AddCompareString((weight - _weight), string.Format("{0:G}", System.Math.Round(weight, 2))));
        }
        // Runs even when no branch matched, so an unknown part type clears the previous rows. Rows
        // appear in the dictionary's enumeration order.
        buildAttribute(data);
    }

    /// <summary>
    /// Builds rows for a single part with no comparison. It uses the same branch per runtime type
    /// and the same mod arithmetic as the comparison overload, but stores each value as a plain
    /// string.
    /// </summary>
    protected void setAttributes(PartsData _partData)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();

        // For example, a base weight of 10 with a +2 flat mass mod and a 10 percent mass mod shows
        // 10 + 2 + 1 = 13.
        if (_partData is BodyData)
        {
            var bData = (BodyData)_partData;
            var fArea = bData.frontalArea;
            var sCoefficient = bData.shapeCoefficient;
            var weight = bData.weight;

            // Add Mod's atttribute
            if (bData.modSlots != null)
            {
                foreach (var slot in bData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.frontalArea)
                            {
                                fArea += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : bData.frontalArea * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.shapeCoefficient)
                            {
                                sCoefficient += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : bData.shapeCoefficient * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.mass)
                            {
                                weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : bData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }

            // Formatting matches the comparison overload: frontal area and coefficient are not
            // rounded, and weight is rounded to two decimals.
            data.Add("F_AREA", string.Format("{0:G}", fArea));
            data.Add("AERO", string.Format("{0:G}", sCoefficient));
            data.Add("WEIGHT", string.Format("{0:G}", System.Math.Round(weight, 2)));
        }
        else if (_partData is ChassisData)
        {
            // Brake and weight include mods. Resistanceless is floored and converted with
            // ToString, and roller angle is shown as stored.
            var cData = (ChassisData)_partData;
            var resistanceless = cData.resistanceless;
            var rollerAngle = cData.rollerAngle;
            var brake = cData.brakeLevel;
            var weight = cData.weight;

            // Add Mod's atttribute
            if (cData.modSlots != null)
            {
                foreach (var slot in cData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.climbBrake)
                            {
                                brake += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : cData.brakeLevel * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.mass)
                            {
                                weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : cData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }
            data.Add("RESISTANCELESS", Mathf.FloorToInt(resistanceless).ToString());
            data.Add("BRAKE", string.Format("{0:G}", System.Math.Round(brake, 2)));
            data.Add("ROLLERANGLE", rollerAngle.ToString());
            data.Add("MOTORCENTER", cData.motorPosition.GetName());
            data.Add("WEIGHT", string.Format("{0:G}", System.Math.Round(weight, 2)));
            // Adds a label-only row, with an empty value, only when the part has a double shaft.
            if (cData.doubleShaft)
            {
                data.Add("DOUBLESHAFT", string.Empty);
            }
        }
        else if (_partData is FrontStayData)
        {
            // Brake and weight include mods; down force is floored, so 3.6 shows 3.
            var ffData = (FrontStayData)_partData;
            var brake = ffData.brakeLevel;
            var weight = ffData.weight;

            // Add Mod's atttribute
            if (ffData.modSlots != null)
            {
                foreach (var slot in ffData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.climbBrake)
                            {
                                brake += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : ffData.brakeLevel * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.mass)
                            {
                                weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : ffData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }

            data.Add("DOWNFORCE", Mathf.FloorToInt(ffData.downForce).ToString());
            data.Add("SIZE", ffData.size.GetName());
            data.Add("BRAKE", string.Format("{0:G}", System.Math.Round(brake, 2)));
            data.Add("ROLLERANGLE", ffData.rollerAngle.ToString());
            data.Add("WEIGHT", string.Format("{0:G}", System.Math.Round(weight, 2)));
        }
        else if (_partData is MidStayData)
        {
            // Only mass mods apply; down force is floored and size is shown by name.
            var tData = (MidStayData)_partData;
            float weight = tData.weight;

            // Add Mod's atttribute
            if (tData.modSlots != null)
            {
                foreach (var slot in tData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.mass)
                            {
                                weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : tData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }

            data.Add("DOWNFORCE", Mathf.FloorToInt(tData.downForce).ToString());
            data.Add("SIZE", tData.size.GetName());
            data.Add("WEIGHT", string.Format("{0:G}", System.Math.Round(weight, 2)));
        }
        else if (_partData is RearStayData)
        {
            // Brake and weight include mods; down force is floored and size is shown by name.
            var bData = (RearStayData)_partData;
            var brake = bData.brakeLevel;
            var weight = bData.weight;

            // Add Mod's atttribute
            if (bData.modSlots != null)
            {
                foreach (var slot in bData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.climbBrake)
                            {
                                brake += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : bData.brakeLevel * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.mass)
                            {
                                weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : bData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }

            data.Add("DOWNFORCE", Mathf.FloorToInt(bData.downForce).ToString());
            data.Add("SIZE", bData.size.GetName());
            data.Add("BRAKE", string.Format("{0:G}", System.Math.Round(brake, 2)));
            data.Add("WEIGHT", string.Format("{0:G}", System.Math.Round(weight, 2)));
        }
        else if (_partData is RollerData)
        {
            // Only weight includes mods; the roller type name is localized, while resistanceless
            // and stab are floored.
            var tData = (RollerData)_partData;
            var weight = tData.weight;

            // Add Mod's atttribute
            if (tData.modSlots != null)
            {
                foreach (var slot in tData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.mass)
                            {
                                weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : tData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }

            data.Add("TYPE", TwitchyDynamicLocalizer.Get(tData.rollerType.GetName()));
            data.Add("SIZE", tData.size.GetName());
            data.Add("RESISTANCELESS", Mathf.FloorToInt(tData.resistanceless).ToString());
            data.Add("STAB", Mathf.FloorToInt(tData.stabVal).ToString());
            data.Add("WEIGHT", string.Format("{0:G}", System.Math.Round(weight, 2)));
        }
        else if (_partData is GearsetData)
        {
            // Resistanceless is copied into a local but takes no mods; only weight is adjusted.
            var tData = (GearsetData)_partData;
            var weight = tData.weight;
            var resistanceless = tData.resistanceless;
            // Add Mod's atttribute
            if (tData.modSlots != null)
            {
                foreach (var slot in tData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.mass)
                            {
                                weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : tData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }

            // Shown as a proportion to one, so 3.5 becomes "3.5:1".
            data.Add("RATIO", string.Format("{0:G}:1", tData.ratio));
            data.Add("RESISTANCELESS", Mathf.FloorToInt(resistanceless).ToString());
            data.Add("WEIGHT", string.Format("{0:G}", System.Math.Round(weight, 2)));
            if (tData.doubleShaft)
            {
                data.Add("DOUBLESHAFT", string.Empty);
            }
        }
        else if (_partData is MotorData)
        {
            // The loop reads _partData.modSlots, the same array as cData.modSlots, and adjusts
            // currentCnsp, rpm, torque and weight.
            var cData = (MotorData)_partData;
            var currentCnsp = cData.currentCnsp;
            var rpm = cData.rpm;
            var torque = cData.torque;
            var weight = cData.weight;

            // Add Mod's atttribute
            if (_partData.modSlots != null)
            {
                foreach (var slot in _partData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.enConsRate)
                            {
                                currentCnsp += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : cData.currentCnsp * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.engineRpm)
                            {
                                rpm += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : cData.rpm * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.engineTorque)
                            {
                                torque += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : cData.torque * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.mass)
                            {
                                weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : cData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }

            data.Add("RPM", Mathf.FloorToInt(rpm).ToString());
            // Torque is scaled by 1000 and then floored, so 0.0125 shows as 12.
            data.Add("TORQUE", Mathf.FloorToInt(torque * 1000.0f).ToString());
            data.Add("CURRENTSNSP", Mathf.FloorToInt(currentCnsp).ToString());
            data.Add("WEIGHT", string.Format("{0:G}", System.Math.Round(weight, 2)));
            if (cData.doubleShaft)
            {
                data.Add("DOUBLESHAFT", string.Empty);
            }
        }
        else if (_partData is TireData)
        {
            // Only weight includes mods; thickness and resistance come straight from the data.
            var cData = (TireData)_partData;
            var weight = cData.weight;

            // Add Mod's atttribute
            if ((_partData as TireData).modSlots != null)
            {
                foreach (var slot in _partData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.mass)
                            {
                                weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : cData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }

            data.Add("THICKNESS", string.Format("{0:G}", System.Math.Round(cData.thickness, 2)));
            // Resistance is floored before formatting, so 9.7 shows 9.
            data.Add("RESISTANCE", string.Format("{0:G}", Mathf.FloorToInt(cData.resistance)));
            data.Add("WEIGHT", string.Format("{0:G}", System.Math.Round(weight, 2)));
        }
        else if (_partData is WheelData)
        {
            // Radius and weight include mods; size is shown by name.
            var cData = (WheelData)_partData;
            var radius = cData.radius;
            var weight = cData.weight;

            // Add Mod's atttribute
            if (_partData.modSlots != null)
            {
                foreach (var slot in _partData.modSlots)
                {
                    if (slot.attributes != null)
                    {
                        foreach (var attribute in slot.attributes)
                        {
                            if (attribute.type == ModAttributeType.wheelRadius)
                            {
                                radius += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : cData.radius * (attribute.value / 100.0f);
                            }
                            else if (attribute.type == ModAttributeType.mass)
                            {
                                weight += (attribute.valueType == ValueType.value)
                                    ? attribute.value
                                        : cData.weight * (attribute.value / 100.0f);
                            }
                        }
                    }
                }
            }

            // Radius and weight are rounded to two decimals after mods are applied.
            data.Add("RADIUS", string.Format("{0:G}", System.Math.Round(radius, 2)));
            data.Add("SIZE", cData.size.GetName());
            data.Add("WEIGHT", string.Format("{0:G}", System.Math.Round(weight, 2)));
        }

        // Runs even when no branch matched, so an unrecognized part type leaves the attribute list
        // empty.
        buildAttribute(data);
    }

}
