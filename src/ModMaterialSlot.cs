/*
 * Holds the rank star image, icon image and quantity text of one material slot, assigned in the
 * Inspector and exposed read-only so the modification confirm popup can fill them.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModMaterialSlot : MonoBehaviour
{
    [SerializeField]
    private Image rankStarImage;

    public Image RankStarImage
    {
        get
        {
            return rankStarImage;
        }
    }

    [SerializeField]
    private Image iconImage;
    
    public Image IconImage
    {
        get
        {
            return iconImage;
        }
    }

    [SerializeField]
    private Text qtyText;
    
    public Text QtyText
    {
        get
        {
            return qtyText;
        }
    }
}
