/*
 * Puts the localized string for key into the attached Text at Start. When handelLanguageChange is
 * on, it does so again on every TwitchyLocalizeBase.onLocalize event while enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Twitchy.Localization;

[RequireComponent(typeof(Text))]
[AddComponentMenu("UI/Text Localizer", 103)]

/// <summary>
/// UI text localizer.
/// </summary>
public class UITextLocalizer : MonoBehaviour
{
    [SerializeField]
    private string key;

    /// <summary>
    /// Checked separately in OnEnable and OnDisable, so subscribing and unsubscribing depend on its
    /// value at each of those moments.
    /// </summary>
    [SerializeField]
    private bool handelLanguageChange = false;

    /// <summary>
    /// The target text.
    /// </summary>
    /// <value>The target text.</value>
    public Text TargetText
    {
        get
        {
            // Looked up on first use and cached.
            if (targetText == null)
            {
                targetText = GetComponent<Text>();
            }

            return targetText;
        }
    }

    private Text targetText = null;

    private void OnEnable()
    {
        if (handelLanguageChange)
        {
            TwitchyLocalizeBase.onLocalize += HandleLanguageChange;
        }
    }

    private void OnDisable()
    {
        if (handelLanguageChange)
        {
            TwitchyLocalizeBase.onLocalize -= HandleLanguageChange;
        }
    }

    private void HandleLanguageChange()
    {
        TargetText.text = TwitchyDynamicLocalizer.Get(key);
    }

    private void Start()
    {
        TargetText.text = TwitchyDynamicLocalizer.Get(key);
    }
}
