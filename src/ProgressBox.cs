/*
 * Shows race progress as markers along a background bar, placing each marker at the bar width
 * times a 0-to-1 progress value. SetCarPoint first swaps the player's marker and shows one marker
 * per car; UpdateCarPoint then moves a marker by index.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProgressBox : MonoBehaviour {

    [SerializeField]
    private UnityEngine.UI.Image bgImage;
    [SerializeField]
    private UnityEngine.UI.Image[] carPoints;
    [SerializeField]
    private UnityEngine.UI.Image[] lapPoints;

    public void SetPlayerCarIndex(int carIdx)
    {
        // Index 0 needs no swap. Otherwise entries 0 and carIdx trade places, so the image that
        // was first now sits at carIdx. Because the array is replaced, swaps from repeated calls
        // build on each other.
        if(carIdx == 0)
        {
            return;
        }

        List<UnityEngine.UI.Image> cars = new List<UnityEngine.UI.Image>(carPoints);
        Util.Swap<UnityEngine.UI.Image>(cars, 0, carIdx);
        carPoints = cars.ToArray();
    }

    public void SetLapPoints(float[] lapProgs)
    {
        for(int i = 0; i < lapPoints.Length; i++)
        {
            if(i < lapProgs.Length)
            {
                lapPoints[i].enabled = true;
                // A 400-wide bar at progress 0.25 puts the marker at x 100. Markers beyond the
                // length of lapProgs are hidden.
                lapPoints[i].rectTransform.anchoredPosition = Vector2.right * (bgImage.rectTransform.sizeDelta.x) * (lapProgs[i]);
            }
            else
            {
                lapPoints[i].enabled = false;
            }
        }
    }

    public void SetCarPoint(int numOfCar, int playerIdx)
    {
        SetPlayerCarIndex(playerIdx);
        for(int i = 0; i < carPoints.Length; i++)
        {
            if(i < numOfCar)
            {
                carPoints[i].enabled = true;
            }
            else
            {
                carPoints[i].enabled = false;
            }
        }
    }

    public void UpdateCarPoint(int idx, float progress)
    {
        // Indices past the marker array are ignored.
        if(idx < carPoints.Length)
        {
            carPoints[idx].rectTransform.anchoredPosition = Vector2.right * (bgImage.rectTransform.sizeDelta.x) * (progress);
        }
    }
}
