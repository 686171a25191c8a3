using System;
using UnityEngine;

/// <summary>
/// Colour picker: the hue comes from its hue slider (a ColorHuePicker below it sends SetHue), while saturation and
/// brightness stay those of the starting colour; every new hue is reported through OnColorPicked.
/// </summary>
public class TwitchyColorPicker : MonoBehaviour
{
    [SerializeField]
    protected RectTransform cacheTransform;

    protected HSBColor currentColor = new HSBColor(0f, 1f, 1f, 1f);

    public Action<Color> OnColorPicked { get; set; }

    public RectTransform CacheTransform
    {
        get
        {
            if (cacheTransform == null)
            {
                cacheTransform = transform as RectTransform;
            }
            return cacheTransform;
        }
    }

    /// <summary>
    /// Shows the colour to start from; the hue slider is moved to it. Nothing is reported.
    /// </summary>
    public void SetStartingColor(Color color)
    {
        currentColor = HSBColor.FromColor(color);
        gameObject.BroadcastMessage("SetColor", currentColor, SendMessageOptions.DontRequireReceiver);
    }

    void SetHue(float hue)
    {
        currentColor.h = Mathf.Clamp01(hue);

        if (OnColorPicked != null)
        {
            OnColorPicked(currentColor.ToColor());
        }
    }
}
