using UnityEngine;
using System;
using UnityEngine.UI;
using Twitchy.Localization;

[RequireComponent(typeof(Image))]
/// <summary>
/// UI image localizer.
/// </summary>
public class UIImageLocalizer : MonoBehaviour
{
    [SerializeField]
    private Sprite[] sprites = null;

    [SerializeField]
    private string key = "IMAGE_KEY";

    /// <summary>
    /// The target image.
    /// </summary>
    /// <value>The target image.</value>
    public Image TargetImage
    {
        get
        {
            if (targetImg == null)
            {
                targetImg = GetComponent<Image>();
            }

            return targetImg;
        }
    }

    private Image targetImg = null;

    private void Start()
    {
        // The localized value must parse as an integer. The modulo keeps it inside the sprite
        // array, so 5 with 3 sprites picks index 2.
        int index = Convert.ToInt32(TwitchyDynamicLocalizer.Get(key)) % sprites.Length; // just in case.
        TargetImage.sprite = sprites[index];
    }
}
