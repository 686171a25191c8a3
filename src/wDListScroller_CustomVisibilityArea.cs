using UnityEngine;

public class WDListScroller_CustomVisibilityArea : ListScrollerCollections.ListScroller_CustomAreaBehaviour
{
    [SerializeField]
    protected RatioSensor2D topArea;

    [SerializeField]
    protected RatioSensor2D bottomArea;

    protected bool isBtnGOHiding = false;
    
    public float RetrieveVisibilityRatioByHeight(float _yPos)
    {
        float visibilityRatio = 1f;

        // Top ratio above 1 gives 0, and 0..1 is inverted. Example: 0.25 gives 0.75. A negative
        // value falls through to the bottom area.
        visibilityRatio = topArea.RetrieveHeightWorldDistanceRatio(_yPos);

        if (visibilityRatio > 1f)
        {
            visibilityRatio = 0f;
            return visibilityRatio;
        }
        else if (visibilityRatio >= 0f)
        {
            visibilityRatio = 1f - visibilityRatio;
            return visibilityRatio;
        }

        // Bottom ratio above 1 gives 1, and 0..1 is returned as is. Negative values give 0.
        visibilityRatio = bottomArea.RetrieveHeightWorldDistanceRatio(_yPos);
        if (visibilityRatio > 1f)
        {
            visibilityRatio = 1f;
            return visibilityRatio;
        }
        else if (visibilityRatio >= 0f)
        {
            return visibilityRatio;
        }
        visibilityRatio = 0f;
        return visibilityRatio;
    }

    public float RetrieveVisibilityRatioByWidth(float _xPos)
    {
        float visibilityRatio = 1f;

        // Same rules as the height version, applied to x.
        visibilityRatio = topArea.RetrieveWidthWorldDistanceRatio(_xPos);
        if (visibilityRatio > 1f)
        {
            visibilityRatio = 0f;
            return visibilityRatio;
        }
        else if (visibilityRatio >= 0f)
        {
            visibilityRatio = 1f - visibilityRatio;
            return visibilityRatio;
        }

        visibilityRatio = bottomArea.RetrieveWidthWorldDistanceRatio(_xPos);
        if (visibilityRatio > 1f)
        {
            visibilityRatio = 1f;
            return visibilityRatio;
        }
        else if (visibilityRatio >= 0f)
        {
            return visibilityRatio;
        }

        visibilityRatio = 0f;
        return visibilityRatio;
    }
    
    protected override void NonOverridingAreaUpdate() { }    

    protected override void OverridingAreaUpdate()
    {
        foreach (ListScrollerCollections.ListScroller_Button btn in Buttons)
        {
            float visibilityRatio;

            if (listScroller.IsVerticalScroll)
            {
                visibilityRatio = RetrieveVisibilityRatioByHeight(btn.transform.position.y);
            }
            else
            {
                visibilityRatio = RetrieveVisibilityRatioByWidth(btn.transform.position.x);
            }

            // Buttons are hidden only while hiding is enabled, but any positive ratio shows them
            // again.
            if (visibilityRatio <= 0)
            {
                if (isBtnGOHiding)
                {
                    btn.gameObject.SetActive(false);
                }
            }
            else if (visibilityRatio > 0)
            {
                btn.gameObject.SetActive(true);
            }
        }
    }
        
    public void StartBtnGOHiding()
    {
        isBtnGOHiding = true;
    }

    public void StopBtnGOHiding()
    {
        isBtnGOHiding = false;
    }
}
