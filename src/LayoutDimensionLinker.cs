/*
 * Sizes a target from a reference RectTransform plus padding whenever a dimensions-changed event
 * fires. OnEnable installs the handler. The handler then writes each linked axis either into the
 * LayoutElement minimums or straight into the target's sizeDelta.
 */
using UnityEngine;
using UnityEngine.UI;

public class LayoutDimensionLinker : MonoBehaviour
{
    [SerializeField]
    DimensionsChangedEvent dimensionsChangedEvent;
    [SerializeField]
    LayoutElement targetLayout;
    [SerializeField]
    RectTransform targetTransform;
    [SerializeField]
    RectTransform refTransform;
    [SerializeField]
    Vector2 paddingSize;
    [SerializeField]
    bool linkWidth;
    [SerializeField]
    bool linkHeight = true;
    [SerializeField]
    bool setLayout = true;

    protected virtual void OnEnable ()
    {
        // Plain assignment replaces any handler already stored on the event.
        dimensionsChangedEvent.RectTransformDimensionsChanged = OnRectTransformDimensionsChanged;
    }

    protected virtual void OnRectTransformDimensionsChanged()
    {
        if (setLayout)
        {
            if (linkHeight)
                targetLayout.minHeight = refTransform.sizeDelta.y + paddingSize.y;
            if (linkWidth)
                targetLayout.minWidth = refTransform.sizeDelta.x + paddingSize.x;
        }
        else
        {
            // Starting from the current sizeDelta keeps an unlinked axis unchanged; e.g. with only
            // linkHeight, ref height 50 and padding 10, y becomes 60 and x stays as it was.
            Vector2 sizeDelta = targetTransform.sizeDelta;
            if (linkHeight)
                sizeDelta.y = refTransform.sizeDelta.y + paddingSize.y;
            if (linkWidth)
                sizeDelta.x = refTransform.sizeDelta.x + paddingSize.x;
            targetTransform.sizeDelta = sizeDelta;
        }
    }
}
