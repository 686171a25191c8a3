/*
 * Creates one name label for each entry of carsDatas, lines the labels up beside the car cells,
 * and puts the focused car's label animation into cell [carAnimLayerLvl, 2] of the panel's
 * animation grid. AcceptSetCarNameLabels has to run before SetAnimations or
 * PlayViewLeaveAnimation, because both read carNameLabelAry at the focused button index.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

/// <summary>
/// Stage select car panel view.
/// </summary>
public class StageSelectCarPanelView : SelectCarPanelView
{
    [SerializeField]
    protected Text pfb_carNameLabel;

    /// <summary>
    /// One label per car, in the order carsDatas enumerates, so index n matches the car cell at
    /// focus index n.
    /// </summary>
    protected Text[] carNameLabelAry;

    protected void SetCarNameLabels()
    {
        // The array length comes from the player's car count, and the loop below fills one slot
        // for each entry of carsDatas.
        carNameLabelAry = new Text[PlayerData.MyPlayer.Cars.Count];
        int count = 0;

        foreach (KeyValuePair<string, Dictionary<string, string>> item in carsDatas)
        {
            carNameLabelAry[count] = Instantiate(pfb_carNameLabel);
            carNameLabelAry[count].text = item.Value["name"];
            // Passing false keeps the prefab's local layout under the new parent, which is the
            // parent of the cell container.
            carNameLabelAry[count].transform.SetParent(carDataCellContainer.transform.parent, false);
            // As the first sibling, the label is drawn before the cells that share its parent.
            carNameLabelAry[count].transform.SetAsFirstSibling();
            // As a mover, the label scrolls together with the car cells.
            carDataCellContainer.Movers.Add(carNameLabelAry[count].gameObject);
            // Each label moves count spacings from where it was placed, so the third label (count
            // 2) ends up two average item distances away.
            carNameLabelAry[count].transform.position += count * carDataCellContainer.AvarageWorldDistanceBetweenItems;
            count++;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // The car list is hidden after the base class has removed the listeners and destroyed the
        // decorations.
        ShowCarListVisible(false);
    }

    public void AcceptSetCarNameLabels()
    {
        SetCarNameLabels();
    }

    public override void SetAnimations()
    {
        // The default transform states are captured before cell [carAnimLayerLvl, 2] is replaced
        // below.
        SetAnimsDefaultStates();
        
        // Only the focused car's label takes part in the panel's layered animation.
        panelChangeAnimationController.LayeredAnimations[carAnimLayerLvl,2] = 
            carNameLabelAry[carDataCellContainer.CurrentFocusButtonIndex].gameObject.GetComponent<Twitchy.Animation.TwitchyCustomLineAnimation>();
        base.SetAnimations();
    }

    public override void PlayViewEnterAnimation(Action callback)
    {
        base.PlayViewEnterAnimation(callback);
    }

    public override void PlayViewLeaveAnimation(Action callback)
    {
        // The swap is done again because focus may have moved since SetAnimations ran.
        panelChangeAnimationController.LayeredAnimations[carAnimLayerLvl,2] = 
            carNameLabelAry[carDataCellContainer.CurrentFocusButtonIndex].gameObject.GetComponent<Twitchy.Animation.TwitchyCustomLineAnimation>();
        // AcceptReset is called on the focused label's animation before the base leave animation
        // starts.
        panelChangeAnimationController.LayeredAnimations[carAnimLayerLvl,2].AcceptReset();
        base.PlayViewLeaveAnimation(callback);
    }
}
