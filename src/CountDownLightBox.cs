/*
 * Sets four UI light images to one of three sprites for a countdown step; each step is a fixed
 * pattern, and no state is kept between calls.
 */
using UnityEngine;

public class CountDownLightBox : MonoBehaviour {

    [SerializeField]
    private UnityEngine.UI.Image[] lightImages;
    [SerializeField]
    private Sprite[] lightSprites;

    /// <summary>
    /// Step 0 puts sprite 2 on all four lights. Steps 1 to 3 put sprite 1 on the first (4 - step)
    /// lights and sprite 0 on the rest, so step 2 gives 1,1,0,0. Any other value, negatives
    /// included, puts sprite 0 on all four. The method needs at least four images and three sprites
    /// assigned.
    /// </summary>
    public void SetLightStep(int step)
    {
        switch(step)
        {
            case 0:
                lightImages[0].sprite = lightSprites[2];
                lightImages[1].sprite = lightSprites[2];
                lightImages[2].sprite = lightSprites[2];
                lightImages[3].sprite = lightSprites[2];
                break;

            case 1:
                lightImages[0].sprite = lightSprites[1];
                lightImages[1].sprite = lightSprites[1];
                lightImages[2].sprite = lightSprites[1];
                lightImages[3].sprite = lightSprites[0];
                break;

            case 2:
                lightImages[0].sprite = lightSprites[1];
                lightImages[1].sprite = lightSprites[1];
                lightImages[2].sprite = lightSprites[0];
                lightImages[3].sprite = lightSprites[0];
                break;

            case 3:
                lightImages[0].sprite = lightSprites[1];
                lightImages[1].sprite = lightSprites[0];
                lightImages[2].sprite = lightSprites[0];
                lightImages[3].sprite = lightSprites[0];
                break;

            default:
                lightImages[0].sprite = lightSprites[0];
                lightImages[1].sprite = lightSprites[0];
                lightImages[2].sprite = lightSprites[0];
                lightImages[3].sprite = lightSprites[0];
                break;
        }
    }
}
