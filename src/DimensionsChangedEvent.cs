using System;
using UnityEngine.EventSystems;

/// <summary>
/// Reports each change of its RectTransform's size.
/// </summary>
public class DimensionsChangedEvent : UIBehaviour
{
    public Action RectTransformDimensionsChanged;

    protected override void OnRectTransformDimensionsChange()
    {
        if (RectTransformDimensionsChanged != null)
        {
            RectTransformDimensionsChanged();
        }
    }
}
