/*
 * Holds display colors, rich-text format strings and per-ability scaling numbers as public
 * instance fields. Marking it serializable lets Unity store and edit these values on whatever
 * object holds an instance.
 */
using UnityEngine;
using MiniJSON;
using System;

[System.Serializable]
public class UIStatics
{
    public Color DISPLAY_SPEED_COLOR = new Color(1, 0, 1);
    public Color DISPLAY_STABILITY_COLOR = new Color(1, 0.5f, 0);
    public Color DISPLAY_FUNCTION_COLOR = new Color(0, 1, 1);

    /// <summary>
    /// These are composite format strings. D0 needs an integer argument, so 7 gives a green ▲7. The
    /// percent forms use F1, so 12.34 gives ▲12.3%.
    /// </summary>
    public string MOD_VALUE_FORMAT_POSITIVE = "<color=#00ff00>▲{0:D0}</color>";
    public string MOD_VALUE_FORMAT_NEGATIVE = "<color=#ff0000>▼{0:D0}</color>";
    public string MOD_VALUE_FORMAT_POSITIVE_PERCENT = "<color=#00ff00>▲{0:F1}%</color>";
    public string MOD_VALUE_FORMAT_NEGATIVE_PERCENT = "<color=#ff0000>▼{0:F1}%</color>";
    public string VALUE_CHANGE_FORMAT_POSITIVE = "<color=#00ff00>{0}</color>";
    public string VALUE_CHANGE_FORMAT_NEGATIVE = "<color=#ff0000>{0}</color>";
    public int STAB_DISPLAY_FACTOR = 1000;

    /// <summary>
    /// Each …_ABILITY_FACTORS array holds ABILITY_COUNT entries. Weight and power-consumption
    /// values fall as the index rises; the others rise.
    /// </summary>
    public int ABILITY_COUNT = 5;
    public float[] SPEED_ABILITY_FACTORS = new float[] { 10, 20, 30, 40, 50 };
    public float[] FORCE_ABILITY_FACTORS = new float[] { 400, 800, 1200, 1600, 2000 };
    public float[] WEIGHT_ABILITY_FACTORS = new float[] { 350, 300, 250, 200, 150 };
    public float[] POWCONS_ABILITY_FACTORS = new float[] { 5000, 4000, 3000, 2000, 1000 };
    public float[] STABILITY_ABILITY_FACTORS = new float[] { 100, 200, 300, 400, 500 };
    public float SPEED_ABILITY_FACTOR = 7.0f;
    public float FORCE_ABILITY_FACTOR = 200;
    public float WEIGHT_ABILITY_FACTOR = 80f;
    public float POWCONS_ABILITY_FACTOR = 1000.0f;
    public float ANTI_RES_ABILITY_FACTOR = 600;
    public float STABILITY_ABILITY_FACTOR = 200f;
    public float DOWNFORCE_ABILITY_FACTOR = 1000.0f;
}
