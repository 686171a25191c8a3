/*
 * Declares the enums and plain serializable structs used for part, mod, slot, sticker, track and
 * race data. The structs carry only public fields, typed by these enums and by Unity's Mesh,
 * Material, Color and Vector3, and have no methods.
 */
using UnityEngine;

/// <summary>
/// Numbering starts at 1, so a zero default, as in an unset field, matches no named member.
/// </summary>
public enum GradeStar
{
    START01 = 1,
    START02 = 2,
    START03 = 3,
    START04 = 4,
    START05 = 5
}

public enum LaneEventType
{
    Straight,
    Corner,
    Uphill,
    Downhill,
    EndHill,
    Wave,
    Jump,
    LapEnd,
    Goal,
    Landing,
    OffTrack
}

/// <summary>
/// Unity serializes this struct's fields and stores enum fields as integers, so reordering or
/// inserting members of ModAttributeType or ValueType changes what saved data means.
/// </summary>
[System.Serializable]
public struct ModAttributeData
{
    public ModAttributeType type;
    /// <summary>
    /// Resolves to the ValueType enum declared at the end of this file, not System.ValueType, and
    /// selects between value and percent for the value field.
    /// </summary>
    public ValueType valueType;
    public float value;
}

public enum ModAttributeType
{
    frontalArea,
    shapeCoefficient,
    engineTorque,
    engineRpm,
    engineEfficiency,
    gearEfficiency,
    chassisEfficiency,
    wheelRadius,
    mass,
    climbBrake,
    jumpAngle,
    jumpSpeed,
    stabSegmentSafe,
    stabSegmentNormal,
    stabSegmentDanger,
    straightResistance,
    cornerResistance,
    climbResistance,
    cornerStability,
    stabIncRate,
    stabDecRate,
    energy,
    enConsRate,
    enPowers,
    coinFactor,
    expFactor,
    giftFactor
}

[System.Serializable]
public struct ModSlotData
{
    public ModSlotType type;
    public string subType;
    public float value;
    /// <summary>
    /// A default(ModSlotData) leaves attributes and subType null, so readers may see null as well
    /// as an empty array.
    /// </summary>
    public ModAttributeData[] attributes;
    public int count;
}

public enum ModSlotType
{
    none,
    spd,
    sta,
    fun
}

public enum OtherFilterEnum
{
    level,
    type,
    rare,
    mod_level,
    receive_time
}

public enum PartPosition
{
    F,
    C,
    R
}

[System.Serializable]
public struct Parts3DRes
{
    public string id;
    public Mesh mesh;
    public Material mat;
    public Color color;
    /// <summary>
    /// refPos and refRot are separate arrays, and nothing here keeps their lengths equal.
    /// </summary>
    public Vector3[] refPos;
    public Vector3[] refRot;
}

public enum PartsID
{
    Body,
    Chassis,
    Motor,
    Gearset,
    LBattery,
    RBattery,
    FLWheel,
    FRWheel,
    BLWheel,
    BRWheel,
    FLTire,
    FRTire,
    BLTire,
    BRTire,
    FrontStay,
    MidStay,
    RearStay,
    FLRoller,
    FRRoller,
    MLRoller,
    MRRoller,
    RLRoller,
    RRRoller
}

[System.Serializable]
public struct PartsResData
{
    public string id;
    public string mesh;
    public string material;
    public string texture;
    public Color color;
}

public enum PartsType
{
    body,
    chassis,
    motor,
    gearset,
    wheel,
    tire,
    battery,
    frontstay,
    midstay,
    rearstay,
    roller
}

public enum RaceGroupEnum
{
    Act,
    Event,
    Pvp
}

public enum RaceMode
{
    STORY,
    ACTIVITY,
    PVC,
    PVP
}

public enum RollerHeight
{
    UNABLE,
    LOWER,
    LOW,
    MIDDLE,
    HIGH
}

public enum RollerPosSetUp
{
    Unable,
    Side,
    Rear,
    ALL
}

public enum RollerType
{
    NONE,
    SINGLE,
    STICK,
    STICK_TOP,
    DOUBLE
}

public enum RollerWidthSetUp
{
    Unable,
    Narrow,
    Wide,
    Corner,
    Stable
}

/// <summary>
/// Because none is -1, XS through XL take 0 to 4, so default(SizeType) is XS rather than none.
/// </summary>
public enum SizeType
{
    none = -1,
    XS,
    S,
    M,
    L,
    XL
}

public enum StaminaType
{
    Stamina,
    EventKey,
    PVCTicket
}

[System.Serializable]
public struct StickerResData
{
    public string id;
    public string texture;
    public Color color;
    public string target;
}

[System.Serializable]
public struct TrackPartsData
{
    /// <summary>
    /// The id is an int here, while PartsResData, StickerResData and Parts3DRes use string ids.
    /// </summary>
    public int id;
    public Vector3 position;
    public Vector3 eulerAngles;
    public TrackPartsType type;
    public bool flipped;
}

public enum TrackPartsType
{
    Straight,
    Wave,
    Knoll,
    Hill,
    Mountain,
    Corner,
    UTurnSmall,
    UTurn,
    UTurnLarge,
    UTurnSlope,
    Slope,
    SlopeLarge,
    Jump,
    Cross,
    RainbowCross
}

/// <summary>
/// The value member is 0, so an unset ValueType field reads as value, not percent.
/// </summary>
public enum ValueType
{
    value,
    percent
}

public enum WinType
{
    win_opponent,
    time_attack
}
