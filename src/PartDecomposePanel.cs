/*
 * Declares a UI panel view that adds nothing to what it inherits.
 */
using UnityEngine;

public class PartDecomposePanel : UIPanelView
{

}
