/*
 * Holds inspector-assigned sprite tables for badges, part types, package grades, stamina,
 * currencies and grade stars, and fills UI Image components with icons. Awake registers the
 * component as the shared instance, and every static member reads through that instance, so the
 * scene object must be awake before any call. The icon and popup helpers wait for
 * ResourcesManager's load callbacks before touching an Image, so the sprite appears only after
 * loading ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Twitchy;
using Twitchy.Account;
using System.Linq;
using TelteDex.Systems;
using Twitchy.Localization;
using ImportedLibrary;


public class UIResourceManager : TwitchySingleton<UIResourceManager>
{

    [SerializeField] protected Sprite[] badgesSprites;

    public static Sprite[] BadgesSprites
    { get { return TwitchySingleton<UIResourceManager>.instance.badgesSprites; } }

    [Serializable]
    public class EditablePartTypeSpriteDict : SerializableDictionary<EditablePartTypeEnum, Sprite> {}

    /// <summary>
    /// The getters below index these tables by enum key, so each table needs an entry for every key
    /// the UI asks for.
    /// </summary>
    [SerializeField, HideInInspector]
    protected EditablePartTypeSpriteDict editablePartTypesSprites = new EditablePartTypeSpriteDict();
    public EditablePartTypeSpriteDict EditablePartTypesSprites
    { get { return editablePartTypesSprites; } }

    [Serializable]
    public class PackageGradeSpriteDict : SerializableDictionary<StoreDataManager.PackageGrade, Sprite> {}

    [SerializeField, HideInInspector]
    protected PackageGradeSpriteDict packageGradeSprites = new PackageGradeSpriteDict();
    public PackageGradeSpriteDict PackageGradeSprites
    { get { return packageGradeSprites; } }

    [Serializable]
    public class StaminaIconDict : SerializableDictionary<StaminaType, Sprite> {}

    [SerializeField, HideInInspector]
    protected StaminaIconDict staminaIcons = new StaminaIconDict();
    public StaminaIconDict StaminaIcons
    { get { return staminaIcons; } }

    [Serializable]
    public class CurrencyIconDict : SerializableDictionary<StoreDataManager.Currency, Sprite> {}

    [SerializeField, HideInInspector]
    protected CurrencyIconDict currencyIcons = new CurrencyIconDict();
    public CurrencyIconDict CurrencyIcons
    { get { return currencyIcons; } }

    [Serializable]
    public class GradeIconDict : SerializableDictionary<GradeStar, Sprite> {}

    [SerializeField, HideInInspector]
    protected GradeIconDict gradeIcons = new GradeIconDict();
    public GradeIconDict GradeIcons
    { get { return gradeIcons; } }


#region Initialization

    protected void Awake()
    {
        // Registration makes the static accessors below resolve to this component.
        EstablishTwitchySingleton(this);
    }

#endregion


#region Public

    public static Sprite GetEditablePartTypesSprite(EditablePartTypeEnum type)
    {
        return TwitchySingleton<UIResourceManager>.instance.editablePartTypesSprites[type];
    }
    public static Sprite GetPackageGradeSprite(StoreDataManager.PackageGrade grade)
    {
        return TwitchySingleton<UIResourceManager>.instance.packageGradeSprites[grade];
    }
    public static Sprite GetStaminaIcon(StaminaType type)
    {
        return TwitchySingleton<UIResourceManager>.instance.staminaIcons[type];
    }

    public static Sprite GetCurrencyIcon(StoreDataManager.Currency currency)
    {
        return TwitchySingleton<UIResourceManager>.instance.currencyIcons[currency];
    }

    public static Sprite GetGradeIcon(GradeStar grade)
    {
        return TwitchySingleton<UIResourceManager>.instance.gradeIcons[grade];
    }

    /// <summary>
    /// The sprite arrives through a callback, so the Image may have been destroyed meanwhile;
    /// Unity's null comparison also covers destroyed objects and skips the assignment. With
    /// autoEnable, an Image kept hidden is shown only once it has its sprite.
    /// </summary>
    public static void SetImageSprite(string imgId, Image image, bool autoEnable)
    {
        ResourcesManager.GetSprite(imgId, (sp) =>
        {
            if(image != null)
            {
                image.sprite = sp;
                if (autoEnable) image.enabled = true;
            }
        });
    }
    
    /// <summary>
    /// Loads the icon set for pType first and then reads imgId from it; the success flag is not
    /// checked, so the lookup runs even when the load reports failure.
    /// </summary>
    public static void SetPartIcon(string imgId, Image iconImage, PartsType pType, bool autoEnable = true)
    {
        ResourcesManager.LoadPartsIcon(pType, (success) =>
        {
            if (iconImage != null)
            {
                iconImage.sprite = ResourcesManager.GetIcon(imgId);
                if (autoEnable) iconImage.enabled = true;
            }
        });
    }

    /// <summary>
    /// Same pattern as SetPartIcon, using the material icon set.
    /// </summary>
    public static void SetMaterialIcon(string imgId, Image iconImage, bool autoEnable = true)
    {
        ResourcesManager.LoadMaterialIcon((success) =>
        {
            if (iconImage != null)
            {
                iconImage.sprite = ResourcesManager.GetIcon(imgId);
                if (autoEnable) iconImage.enabled = true;
            }
        });
    }

    /// <summary>
    /// Same pattern as SetPartIcon, using the avatar icon set.
    /// </summary>
    public static void SetAvatarIcon(string imgId, Image iconImage, bool autoEnable = true)
    {
        ResourcesManager.LoadAvatarIcon((success) =>
        {
            if (iconImage != null)
            {
                iconImage.sprite = ResourcesManager.GetIcon(imgId);
                if (autoEnable) iconImage.enabled = true;
            }
        });
    }


    /// <summary>
    /// Shows an items popup listing material counts. Material icons are loaded before the popup
    /// opens and unloaded only after its leave animation ends. startCallback runs once icons are
    /// loaded, and endCallback runs after unloading.
    /// </summary>
    public static void ShowGotMaterialPopup(Dictionary<string, int> _data, Action startCallback = null, Action endCallback = null)
    {
        ResourcesManager.LoadMaterialIcon((success) => 
        {
            if(startCallback != null) startCallback();

            Dictionary<string, object> popupContext = new Dictionary<string, object>();
            popupContext.Add("TYPE", "Items");
            popupContext.Add("MSG", TwitchyDynamicLocalizer.Get("PARTS_DECOMPOSE_RESULT_MSG"));
            
            // Copies the keys into a list so the popup's index-based filler maps each index to a
            // key in a fixed order.
            List<string> kayList = new List<string>(_data.Keys);

            ItemMessagePopup itemPopup = (ItemMessagePopup)PopupController.AddPopup(popupContext);
            // The filler gets an index and an item view; it returns false for a zero count,
            // leaving that item unfilled, and true after setting rank, icon and count text.
            itemPopup.SetItems(kayList.Count, (idx, item) => 
            {
                string key = kayList[idx];
                int count = _data[key];
                if(count == 0) return false;

                Dictionary<string, object> data = GameDataManager.PartsDataManager.GetMaterialData(key);
                // The material's grade is converted to int and cast to GradeStar to pick the rank
                // sprite from gradeIcons.
                int grade = Convert.ToInt32(data["grade"]);
                item.rank = UIResourceManager.GetGradeIcon((GradeStar)grade);
                item.icon = ResourcesManager.GetIcon(key);
                item.Text = count.ToString();
                return true;
            });

            // Unloading here rather than right after AddPopup keeps the icon set loaded while the
            // items are on screen.
            itemPopup.OnLeaveAnimComplete += () => 
            {
                ResourcesManager.UnloadMaterialIcon();
                if(endCallback != null) endCallback();
            };
        });
    }
    
#endregion
}
