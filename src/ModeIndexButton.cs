/*
 * Extends an index button with Inspector-assigned references to a mod display panel and to content
 * and empty layers. They are exposed read-only so a slot list can switch each button between its
 * filled and empty look.
 */
using UnityEngine;

public class ModeIndexButton : IndexButton
{
    [SerializeField]
    private ModDisplayPanel modDataDisplay;

    public ModDisplayPanel ModDataDisplay
    {
        get
        {
            return modDataDisplay;
        }
    }

    [SerializeField]
    private GameObject contentLayer;

    public GameObject ContentLayer
    {
        get
        {
            return contentLayer;
        }
    }

    [SerializeField]
    private GameObject emptyLayer;
    
    public GameObject EmptyLayer
    {
        get
        {
            return emptyLayer;
        }
    }
}
