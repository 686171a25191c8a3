using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Prism effect.
/// </summary>
public class PrismEffect : MonoBehaviour
{

    /// <summary>
    /// Rate.
    /// </summary>
	[Range(-10, 10)]
	public float rate = 1;

    /// <summary>
    /// The m widget.
    /// </summary>
	Graphic mWidget;

    /// <summary>
    /// The m default.
    /// </summary>
	float mDefault;

    /// <summary>
    /// Caches the graphic and its material's starting _Focus value so OnDisable can restore it.
    /// </summary>
    void OnEnable()
    {
        mWidget = this.GetComponent<Graphic>();
        if (mWidget)
        {
            mDefault = mWidget.material.GetFloat("_Focus");
        }
    }

    void OnDisable()
    {
        if (mWidget)
        {
            mWidget.material.SetFloat("_Focus", mDefault);
        }
    }

    void Update()
    {
        // Swings _Focus between -100 and 100; rate sets the speed, and a negative rate reverses
        // the phase.
        var value = Mathf.Sin(Time.time * rate) * 100;

        if (mWidget)
        {
            mWidget.material.SetFloat("_Focus", value);
        }
    }
}
