/*
 * Declares a panel view that adds nothing to UIPanelView.
 */
using ListScrollerCollections;

using Twitchy.Localization;
using UnityEngine;
using UnityEngine.UI;

public class SocietyPanelView : UIPanelView
{
}
