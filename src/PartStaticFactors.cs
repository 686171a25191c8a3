/*
 * Holds per-instance default roller resistance and roller angle values for serialization.
 */
using System;
using UnityEngine;

[Serializable]
public class PartStaticFactors{

    public float DEFAULT_ROLLER_RESISTANCE = 1000.0f;

    public float DEFAULT_ROLLER_ANGLE = 5.0f;

}
