/*
 * Declares a pop panel that adds nothing to what it inherits.
 */
using UnityEngine;

public class PartElementPanel : PopPanel
{
}
