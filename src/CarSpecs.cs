/*
 * Derives a race car's physical and scoring figures from its installed parts and a set of static
 * tuning factors. The main constructor first reads each part from the car's part dictionary into
 * fields and locals. It then adjusts roller-driven resistances and stability by the roller
 * position and width setups. Next it totals every mod attribute on every part into a 27-slot
 * accumulator, and only after that adds those totals and applies the static scale factors.
 * Percentage mods are measured against values read before any mod is added, so several percentage
 * mods on one stat add up rather than compound. The display methods at the end turn the stored
 * fields back into readable figures by undoing the constructor's scalings.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CarSpecs {

    /// <summary>
    /// Tuning constants read by the main constructor and again by CarDownForce and CarTotalAntiRes;
    /// the parameterless constructor leaves it unassigned.
    /// </summary>
    public RaceStaticFactors staticFactors;

    // 來自Part的原始數據
    public float engineTorque;
    /// <summary>
    /// Stored as the motor rpm divided by 10000; CarSpeed multiplies by 10000 again.
    /// </summary>
    public float engineRpm;
    public float gearRatio;
    /// <summary>
    /// Wheel radius plus tire thickness, divided by 1000, so 9 and 3 give 0.012.
    /// </summary>
    public float wheelRadius;
    /// <summary>
    /// Sum of every part's weight after mass mods, divided by 1000; CarWeight multiplies it back.
    /// </summary>
    public float mass;
    /// <summary>
    /// Only the wheel and tire entries' weights, divided by 1000 like mass.
    /// </summary>
    public float wheelMass;
    /// <summary>
    /// Half of shape coefficient times frontal area, both taken after mods.
    /// </summary>
    public float airFactor;
    public float climbBrake;
    /// <summary>
    /// Holds the raw sum of the three stays' downforce until the end of the main constructor, which
    /// replaces it with the scaled total.
    /// </summary>
    public float downForce;
    public float jumpAngleDec;
    public float jumpSpeedDec;
    /// <summary>
    /// Set from the gearset and chassis resistanceless values, so higher part values give a smaller
    /// result.
    /// </summary>
    public float inCarResistance;
    public float tireResistance;
	/// <summary>
	/// These three start at ANTI_RESISTANCE_MAX and drop as roller resistanceless levels rise.
	/// </summary>
	public float straightResistance;
	public float cornerResistance;
	public float climbResistance;
    /// <summary>
    /// Sum of the three rollers' stabVal, scaled by the roller setups and ROLLER_STAB_FACTOR.
    /// </summary>
    public float cornerStability;

    public float stabIncRate;
    public float stabDecRate;
    /// <summary>
    /// Shares of the stability range per zone; after the main constructor the first three sum to 1
    /// and the fourth is 0.
    /// </summary>
    public float[] stabSegments;
    /// <summary>
    /// Jump chances per zone, index-aligned with stabSegments; only the main constructor fills it.
    /// </summary>
    public float[] stabFailRate;

    public float energy;
    public float enConsRate;
    /// <summary>
    /// Indexed in step with enSegments; the battery part replaces both arrays together.
    /// </summary>
    public float[] enPowers;
    public float[] enSegments;
    public float enPowerEfficiency;

    //最高速越高获得积分越多，稳定性越高获得积分越多，速度与稳定的转换基础
    public float speedScoreFactor;
    public float stabScoreFactor;
    
    /// <summary>
    /// Reward multipliers start at 1; mods add to them, so a +10% mod gives 1.1.
    /// </summary>
    public float coinFactor;
    public float expFactor;
    public float giftFactor;

    /// <summary>
    /// Neutral defaults; the main constructor chains here first, so any part that is missing keeps
    /// these values.
    /// </summary>
    public CarSpecs() {
        engineTorque = 0;
        engineRpm = 0;
        gearRatio = 0;
        wheelRadius = 0;
        wheelMass = 0;
        climbBrake = 0.2f;
        mass = 0;
        jumpAngleDec = 0;
        jumpSpeedDec = 0;
        inCarResistance = 2000;
		straightResistance = 1000;
		cornerResistance = 1000;
		climbResistance = 1000;
        stabIncRate = 1;
        stabDecRate = 1;
        cornerStability = 0;
        stabSegments = new float[] { 0.5f, 0.3f, 0.2f, 0f };
        energy = 6400;
        enConsRate = 0;
        enPowers = new float[] { 1.05f, 1, 0.8f, 0.5f };
        enSegments = new float[] { 0.01f, 0.09f, 0.6f, 0.3f };
        enPowerEfficiency = 1;
        speedScoreFactor = 0;
        stabScoreFactor = 0;
        coinFactor = 1;
        expFactor = 1;
        giftFactor = 1;
    }

    /// <summary>
    /// Builds specs from a car's parts. The order matters: chassis and front stay must set the
    /// roller angle before the rollers are read, roller setups run before the mod loop, and
    /// percentage mods read the values as they stand at that point.
    /// </summary>
    public CarSpecs(RaceCarData carData, RaceStaticFactors _staticFactors)
        : this() {
        staticFactors = _staticFactors;
        // Working values that feed derived fields but are not kept on the object.
        float _frontalArea = 0;
        float _shapeCoefficient = 0;
        float _frontValue = 0;
        float _midValue = 0;
        float _rearValue = 0;
        float _brakeLevel = 0;
        float _frontBrakeLevel = 0;
        float _rearBrakeLevel = 0;
        float _tireResi = 0;
        float _chassisResi = 0;
        float _rollerAngle = 0;
        float _frontRollerLevel = 0;
        float _midRollerLevel = 0;
        float _rearRollerLevel = 0;
        float _frontRollerStab = 0;
        float _midRollerStab = 0;
        float _rearRollerStab = 0;
        // Each part block runs only when the key exists and its value is non-null; otherwise the
        // related value stays at its default or zero.
        if (carData.partsDict.ContainsKey(EditablePartTypeEnum.body) && carData.partsDict[EditablePartTypeEnum.body] != null) {
            // Frontal area is stored divided by 10000, so 200 becomes 0.02.
            _frontalArea = ((BodyData)carData.partsDict[EditablePartTypeEnum.body]).frontalArea / 10000;
            _shapeCoefficient = ((BodyData)carData.partsDict[EditablePartTypeEnum.body]).shapeCoefficient;
        }
        if (carData.partsDict.ContainsKey(EditablePartTypeEnum.motor) && carData.partsDict[EditablePartTypeEnum.motor] != null) {
            engineTorque = ((MotorData)carData.partsDict[EditablePartTypeEnum.motor]).torque;
            engineRpm = ((MotorData)carData.partsDict[EditablePartTypeEnum.motor]).rpm / 10000;
            enConsRate = ((MotorData)carData.partsDict[EditablePartTypeEnum.motor]).currentCnsp;
        }
        if (carData.partsDict.ContainsKey(EditablePartTypeEnum.gearset) && carData.partsDict[EditablePartTypeEnum.gearset] != null) {
            _tireResi = ((GearsetData)carData.partsDict[EditablePartTypeEnum.gearset]).resistanceless;
            gearRatio = ((GearsetData)carData.partsDict[EditablePartTypeEnum.gearset]).ratio;
        }
        if (carData.partsDict.ContainsKey(EditablePartTypeEnum.chassis) && carData.partsDict[EditablePartTypeEnum.chassis] != null) {
            _chassisResi = ((ChassisData)carData.partsDict[EditablePartTypeEnum.chassis]).resistanceless;
            _brakeLevel = ((ChassisData)carData.partsDict[EditablePartTypeEnum.chassis]).brakeLevel;
            _rollerAngle = ((ChassisData)carData.partsDict[EditablePartTypeEnum.chassis]).rollerAngle;

        }
        // Radius and tire resistance are set only when both wheel and tire are present; with
        // either missing, wheelRadius stays 0 and CarSpeed and CarDriveForce behave accordingly.
        if (carData.partsDict.ContainsKey(EditablePartTypeEnum.wheel) && carData.partsDict[EditablePartTypeEnum.wheel] != null &&
            carData.partsDict.ContainsKey(EditablePartTypeEnum.tire) && carData.partsDict[EditablePartTypeEnum.tire] != null) {
            tireResistance = ((TireData)carData.partsDict[EditablePartTypeEnum.tire]).resistance;
            wheelRadius = (((WheelData)carData.partsDict[EditablePartTypeEnum.wheel]).radius + ((TireData)carData.partsDict[EditablePartTypeEnum.tire]).thickness) / 1000;
        }
        if (carData.partsDict.ContainsKey(EditablePartTypeEnum.frontstay) && carData.partsDict[EditablePartTypeEnum.frontstay] != null) {
            _frontValue = ((StayData)carData.partsDict[EditablePartTypeEnum.frontstay]).downForce;
            // A front stay replaces the chassis roller angle read above.
            _rollerAngle = ((FrontStayData)carData.partsDict[EditablePartTypeEnum.frontstay]).rollerAngle;
            _frontBrakeLevel = ((FrontStayData)carData.partsDict[EditablePartTypeEnum.frontstay]).brakeLevel;
        }
        if (carData.partsDict.ContainsKey(EditablePartTypeEnum.midstay) && carData.partsDict[EditablePartTypeEnum.midstay] != null) {
            _midValue = ((StayData)carData.partsDict[EditablePartTypeEnum.midstay]).downForce;
        }
        if (carData.partsDict.ContainsKey(EditablePartTypeEnum.rearstay) && carData.partsDict[EditablePartTypeEnum.rearstay] != null) {
            _rearValue = ((StayData)carData.partsDict[EditablePartTypeEnum.rearstay]).downForce;
            _rearBrakeLevel = ((RearStayData)carData.partsDict[EditablePartTypeEnum.rearstay]).brakeLevel;
        }
        if (carData.partsDict.ContainsKey(EditablePartTypeEnum.frontroller) && carData.partsDict[EditablePartTypeEnum.frontroller] != null) {
            _frontRollerLevel = ((RollerData)carData.partsDict[EditablePartTypeEnum.frontroller]).resistanceless;
            // The front roller alone is scaled by roller angle: resistanceless 50, angle 10 and
            // factor 0.01 give 50 × 1.1 = 55.
            _frontRollerLevel *= 1 + _rollerAngle * staticFactors.ROLLER_ANGLE_RESI_FACTOR;
            _frontRollerStab = ((RollerData)carData.partsDict[EditablePartTypeEnum.frontroller]).stabVal;
            _frontRollerStab *= 1 + _rollerAngle * staticFactors.ROLLER_ANGLE_STAB_FACTOR;
        }
        if (carData.partsDict.ContainsKey(EditablePartTypeEnum.midroller) && carData.partsDict[EditablePartTypeEnum.midroller] != null) {
            _midRollerLevel = ((RollerData)carData.partsDict[EditablePartTypeEnum.midroller]).resistanceless;
            _midRollerStab = ((RollerData)carData.partsDict[EditablePartTypeEnum.midroller]).stabVal;
        }
        if (carData.partsDict.ContainsKey(EditablePartTypeEnum.rearroller) && carData.partsDict[EditablePartTypeEnum.rearroller] != null) {
            _rearRollerLevel = ((RollerData)carData.partsDict[EditablePartTypeEnum.rearroller]).resistanceless;
            _rearRollerStab = ((RollerData)carData.partsDict[EditablePartTypeEnum.rearroller]).stabVal;
        }
        if (carData.partsDict.ContainsKey(EditablePartTypeEnum.battery) && carData.partsDict[EditablePartTypeEnum.battery] != null) {
            // Battery capacity, voltage curve and performance segments replace the defaults as a
            // set, and the efficiency resets to 1 before mods add to it.
            energy = ((BatteryData)carData.partsDict[EditablePartTypeEnum.battery]).capacity;
            enPowers = ((BatteryData)carData.partsDict[EditablePartTypeEnum.battery]).voltage;
            enSegments = ((BatteryData)carData.partsDict[EditablePartTypeEnum.battery]).performance;
            enPowerEfficiency = 1;
        }

        stabFailRate = new float[4];
        stabFailRate[0] = staticFactors.STAB_FAIL_RATE_SAFE;
        stabFailRate[1] = staticFactors.STAB_FAIL_RATE_NORMAL;
        stabFailRate[2] = staticFactors.STAB_FAIL_RATE_DANGER;
        stabFailRate[3] = staticFactors.STAB_FAIL_RATE_DEADLINE;

        // Only three segments come from static factors; the fourth keeps the array default of 0.
        stabSegments = new float[4];
        stabSegments[0] = staticFactors.STAB_SEGMENT_SAFE;
        stabSegments[1] = staticFactors.STAB_SEGMENT_NORMAL;
        stabSegments[2] = staticFactors.STAB_SEGMENT_DANGER;

        speedScoreFactor = staticFactors.VELOCITY_SCORE_FACTOR;
        stabScoreFactor = staticFactors.STAB_SCORE_FACTOR;

        RollerWidthSetUp rollerWidthSetUp = carData.GetRollerWidthSetUp();
        RollerPosSetUp rollerPosSetUp = carData.GetRollerPosSetUp();
        RollerHeight rollerHeight = carData.GetRollerHeightSetUp();

        // Worked example with a maximum of 1000 and all roller levels 100: Rear setup gives 1000 −
        // 100 = 900, Wide gives 900 × 1.05 = 945, and the common subtraction below gives 845.
        straightResistance = staticFactors.ANTI_RESISTANCE_MAX;
        cornerResistance = staticFactors.ANTI_RESISTANCE_MAX;
		climbResistance = staticFactors.ANTI_RESISTANCE_MAX;
		cornerStability = _frontRollerStab + _midRollerStab + _rearRollerStab;

        // Position setup subtracts the average of the rollers in use and, for Rear and ALL, raises
        // corner stability; Unable leaves everything unchanged.
        switch (rollerPosSetUp) {
            case RollerPosSetUp.Unable:
                break;
            case RollerPosSetUp.Side:
                straightResistance -= (_frontRollerLevel + _midRollerLevel) / 2;
                cornerResistance -= (_frontRollerLevel + _midRollerLevel) / 2;
                break;
            case RollerPosSetUp.Rear:
                straightResistance -= (_frontRollerLevel + _rearRollerLevel) / 2;
                cornerResistance -= (_frontRollerLevel + _rearRollerLevel) / 2;
                cornerStability *= 1.05f;
                break;
            case RollerPosSetUp.ALL:
                straightResistance -= (_frontRollerLevel + _midRollerLevel + _rearRollerLevel) / 3;
                straightResistance *= 1.1f;
                cornerResistance -= (_frontRollerLevel + _rearRollerLevel) / 2;
                cornerStability *= 1.1f;
                break;
        }
        // Width setup multiplies the values left after the position step, so the two setups
        // combine by multiplication.
        switch (rollerWidthSetUp) {
            case RollerWidthSetUp.Unable:
                break;
            case RollerWidthSetUp.Wide:
                straightResistance *= 1.05f;
                cornerResistance *= 1.1f;
                cornerStability *= 1.1f;
                break;
            case RollerWidthSetUp.Narrow:
                cornerResistance *= 1.05f;
                cornerStability *= 0.9f;
                break;
            case RollerWidthSetUp.Corner:
                straightResistance *= 1.1f;
                break;
            case RollerWidthSetUp.Stable:
                straightResistance *= 1.15f;
                cornerResistance *= 1.15f;
                cornerStability *= 1.2f;
                break;
        }
        // The average of all three roller levels is taken off in every setup, including Unable,
        // and climb resistance is touched only here.
        straightResistance -= (_frontRollerLevel + _midRollerLevel + _rearRollerLevel) / 3;
        cornerResistance -= (_frontRollerLevel + _midRollerLevel + _rearRollerLevel) / 3;
        climbResistance -= (_frontRollerLevel + _midRollerLevel + _rearRollerLevel) / 3;
        // Uses whichever roller angle was read last, chassis or front stay.
        jumpAngleDec = _rollerAngle * staticFactors.JUMP_ANGLE_DEC_FACTOR;
        jumpSpeedDec = _rearBrakeLevel * staticFactors.JUMP_SPEED_DEC_FACTOR;

        downForce = _frontValue + _midValue + _rearValue;
        // Slots 0–26 each collect one mod attribute's total; percentage mods multiply the pre-mod
        // base, so two +10% torque mods on torque 2 add 0.2 each for 2.4.
        float[] modAttrVal = new float[27];
        float allParsWeight = 0;

        foreach (var partData in carData.partsDict) {
            if (partData.Value != null) {
                // Per-part weight, adjusted in place by that part's mass mods before being added
                // to the totals.
                float attributeValueWeight = partData.Value.weight;

                if (partData.Value.modSlots != null) {
                    foreach (ModSlotData modSlotData in partData.Value.modSlots) {
                        if (modSlotData.attributes != null) {
                            foreach (ModAttributeData modAttrData in modSlotData.attributes) {
                                switch (modAttrData.type) {
                                    case ModAttributeType.frontalArea:
                                        // A value mod adds its number directly; a percentage mod
                                        // adds base × value / 100, so 0.02 with a 10% mod adds
                                        // 0.002.
                                        modAttrVal[0] += modAttrData.valueType == ValueType.value ? modAttrData.value : _frontalArea * (modAttrData.value / 100f);
                                        break;
                                    case ModAttributeType.shapeCoefficient:
                                        modAttrVal[1] += modAttrData.valueType == ValueType.value ? modAttrData.value : _shapeCoefficient * (modAttrData.value / 100f);
                                        break;
                                    case ModAttributeType.engineTorque:
                                        modAttrVal[2] += modAttrData.valueType == ValueType.value ? modAttrData.value : engineTorque * (modAttrData.value / 100f);
                                        break;
                                    case ModAttributeType.engineRpm:
                                        modAttrVal[3] += modAttrData.valueType == ValueType.value ? modAttrData.value : engineRpm * (modAttrData.value / 100f);
                                        break;
                                    case ModAttributeType.engineEfficiency:
                                        // Efficiency is split evenly between torque and rpm: a
                                        // value of 10 adds 5 to each, and 10% adds 5% of each
                                        // base.
                                        modAttrVal[2] += modAttrData.valueType == ValueType.value ? modAttrData.value / 2f : engineTorque * (modAttrData.value / 200f);
                                        modAttrVal[3] += modAttrData.valueType == ValueType.value ? modAttrData.value / 2f : engineRpm * (modAttrData.value / 200f);
                                        break;
                                    case ModAttributeType.gearEfficiency:
                                        modAttrVal[5] += modAttrData.valueType == ValueType.value ? modAttrData.value : _tireResi * (modAttrData.value / 100f);
                                        break;
                                    case ModAttributeType.chassisEfficiency:
                                        modAttrVal[6] += modAttrData.valueType == ValueType.value ? modAttrData.value : _chassisResi * (modAttrData.value / 100f);
                                        break;
                                    case ModAttributeType.wheelRadius:
                                        modAttrVal[7] += modAttrData.valueType == ValueType.value ? modAttrData.value : wheelRadius * (modAttrData.value / 100f);
                                        break;
                                    case ModAttributeType.mass:
                                        // Unlike the other attributes, this updates the running
                                        // weight, so on a part weighing 10 two +10% mods give 11
                                        // and then 12.1.
                                        attributeValueWeight += modAttrData.valueType == ValueType.value ? modAttrData.value : attributeValueWeight * (modAttrData.value / 100f);
                                        break;
                                    case ModAttributeType.climbBrake:
                                        // Brake mods count only on chassis, front stay and rear
                                        // stay parts, measured against that part's own brakeLevel.
                                        if (partData.Value.type == PartsType.chassis) {
                                            _brakeLevel += modAttrData.valueType == ValueType.value ? modAttrData.value : ((ChassisData)partData.Value).brakeLevel * (modAttrData.value / 100f);
                                        } else if (partData.Value.type == PartsType.frontstay) {
                                            _frontBrakeLevel += modAttrData.valueType == ValueType.value ? modAttrData.value : ((FrontStayData)partData.Value).brakeLevel * (modAttrData.value / 100f);
                                        } else if (partData.Value.type == PartsType.rearstay) {
                                            _rearBrakeLevel += modAttrData.valueType == ValueType.value ? modAttrData.value : ((RearStayData)partData.Value).brakeLevel * (modAttrData.value / 100f);
                                        }
                                        break;
                                    case ModAttributeType.jumpAngle:
                                        modAttrVal[10] += modAttrData.valueType == ValueType.value ? modAttrData.value : jumpAngleDec * (modAttrData.value / 100f);
                                        break;
                                    case ModAttributeType.jumpSpeed:
                                        modAttrVal[11] += modAttrData.valueType == ValueType.value ? modAttrData.value : jumpSpeedDec * (modAttrData.value / 100f);
                                        break;
                                    case ModAttributeType.stabSegmentSafe:
                                        // Percentages here use the segment shares from static
                                        // factors, before normalisation below.
                                        modAttrVal[12] += modAttrData.valueType == ValueType.value ? modAttrData.value : stabSegments[0] * (modAttrData.value / 100f);
                                        break;
                                    case ModAttributeType.stabSegmentNormal:
                                        modAttrVal[13] += modAttrData.valueType == ValueType.value ? modAttrData.value : stabSegments[1] * (modAttrData.value / 100f);
                                        break;
                                    case ModAttributeType.stabSegmentDanger:
                                        modAttrVal[14] += modAttrData.valueType == ValueType.value ? modAttrData.value : stabSegments[2] * (modAttrData.value / 100f);
                                        break;
                                    case ModAttributeType.straightResistance:
                                        modAttrVal[15] += modAttrData.valueType == ValueType.value ? modAttrData.value : straightResistance * (modAttrData.value / 100f);
                                        break;
                                    case ModAttributeType.cornerResistance:
                                        modAttrVal[16] += modAttrData.valueType == ValueType.value ? modAttrData.value : cornerResistance * (modAttrData.value / 100f);
                                        break;
                                    case ModAttributeType.climbResistance:
                                        modAttrVal[17] += modAttrData.valueType == ValueType.value ? modAttrData.value : climbResistance * (modAttrData.value / 100f);
                                        break;
                                    case ModAttributeType.cornerStability:
                                        modAttrVal[18] += modAttrData.valueType == ValueType.value ? modAttrData.value : cornerStability * (modAttrData.value / 100f);
                                        break;
                                    case ModAttributeType.stabIncRate:
                                        modAttrVal[19] += modAttrData.valueType == ValueType.value ? modAttrData.value : stabIncRate * (modAttrData.value / 100f);
                                        break;
                                    case ModAttributeType.stabDecRate:
                                        modAttrVal[20] += modAttrData.valueType == ValueType.value ? modAttrData.value : stabDecRate * (modAttrData.value / 100f);
                                        break;
                                    case ModAttributeType.energy:
                                        modAttrVal[21] += modAttrData.valueType == ValueType.value ? modAttrData.value : energy * (modAttrData.value / 100f);
                                        break;
                                    case ModAttributeType.enConsRate:
                                        modAttrVal[22] += modAttrData.valueType == ValueType.value ? modAttrData.value : enConsRate * (modAttrData.value / 100f);
                                        break;
                                    case ModAttributeType.enPowers:
                                        // This mod changes enPowerEfficiency, not the enPowers
                                        // array itself.
                                        modAttrVal[23] += modAttrData.valueType == ValueType.value ? modAttrData.value : enPowerEfficiency * (modAttrData.value / 100f);
                                        break;
                                    case ModAttributeType.coinFactor:
                                        modAttrVal[24] += modAttrData.valueType == ValueType.value ? modAttrData.value : coinFactor * (modAttrData.value / 100f);
                                        break;
                                    case ModAttributeType.expFactor:
                                        modAttrVal[25] += modAttrData.valueType == ValueType.value ? modAttrData.value : expFactor * (modAttrData.value / 100f);
                                        break;
                                    case ModAttributeType.giftFactor:
                                        modAttrVal[26] += modAttrData.valueType == ValueType.value ? modAttrData.value : giftFactor * (modAttrData.value / 100f);
                                        break;
                                }
                            }
                        }
                    }
                }
                allParsWeight += attributeValueWeight;
                // Wheel and tire weights also count toward the total mass above.
                if (partData.Key == EditablePartTypeEnum.wheel || partData.Key == EditablePartTypeEnum.tire) {
                    wheelMass += attributeValueWeight;
                }
            }
        }
        _frontalArea += modAttrVal[0];
        _shapeCoefficient += modAttrVal[1];
        // Example: shape 0.8 and area 0.02 give 0.5 × 0.8 × 0.02 = 0.008.
        airFactor = 0.5f * _shapeCoefficient * _frontalArea;

        engineTorque += modAttrVal[2];
        engineRpm += modAttrVal[3];
        _tireResi += modAttrVal[5];
        _chassisResi += modAttrVal[6];
        // Example: maximum 1000, tire 300, chassis 200 and factor 2 give (2000 − 500) × 2 = 3000.
        inCarResistance = (staticFactors.ANTI_RESISTANCE_MAX * 2 - (_tireResi + _chassisResi)) * staticFactors.INCAR_RESISTANCE_FACTOR;
        wheelRadius += modAttrVal[7];
        // Rear brake takes priority over chassis brake, then front brake adds on: rear 0, chassis
        // 0.3 and front 0.1 give 0.4.
        if (_rearBrakeLevel != 0) {
            climbBrake = _rearBrakeLevel;
        } else {
            climbBrake = _brakeLevel;
        }
        if (_frontBrakeLevel != 0) {
            climbBrake += _frontBrakeLevel;
        }

        jumpAngleDec += modAttrVal[10];
        jumpSpeedDec += modAttrVal[11];

        // The segments are normalised so the first three sum to 1. For example 0.5, 0.3 and 0.2
        // with a safe-segment mod of 0.06 become 0.56, 0.3 and 0.2, giving a total of 1.06 and
        // shares of about 0.528, 0.283 and 0.189. A total of zero would divide by zero.
        stabSegments[0] += modAttrVal[12];
        stabSegments[1] += modAttrVal[13];
        stabSegments[2] += modAttrVal[14];
        float segTotal = stabSegments[0] + stabSegments[1] + stabSegments[2];
        stabSegments[0] = stabSegments[0] / segTotal;
        stabSegments[1] = stabSegments[1] / segTotal;
        stabSegments[2] = stabSegments[2] / segTotal;
        stabSegments[3] = 0;

        // Mods are added before the static factor, so the factor scales the modded value too.
        straightResistance += modAttrVal[15];
        straightResistance *= staticFactors.STRAIGHT_RESISTANCE_FACTOR;
        cornerResistance += modAttrVal[16];
        cornerResistance *= staticFactors.CORNER_RESISTANCE_FACTOR;
        climbResistance += modAttrVal[17];
        climbResistance *= staticFactors.CLIMB_RESISTANCE_FACTOR;
        cornerStability += modAttrVal[18];
        cornerStability *= staticFactors.ROLLER_STAB_FACTOR;

        stabIncRate += modAttrVal[19];
        stabDecRate += modAttrVal[20];
        energy += modAttrVal[21];
        enConsRate += modAttrVal[22];
        enPowerEfficiency += modAttrVal[23];

        coinFactor += modAttrVal[24];
        expFactor += modAttrVal[25];
        giftFactor += modAttrVal[26];

        // Mass is fixed only after the loop because mass mods are applied inside it.
        mass = allParsWeight / 1000f;
        wheelMass = wheelMass / 1000f;

        // Replaces the raw stay sum: DEFAULT plus mass × MASS_DOWNFORCE_FACTOR plus stay sum ×
        // DOWNFORCE_FACTOR.
        downForce = staticFactors.DOWNFORCE_DEFAULT + this.mass * staticFactors.MASS_DOWNFORCE_FACTOR + downForce * staticFactors.DOWNFORCE_FACTOR;
    }

    #region Properties

    public float[] StabSegments {
        get { return stabSegments; }
    }

    #endregion

    /// <summary>
    /// Top speed in km/h, rounded to two decimals; 0 when gear ratio is 0. Example: radius 0.012,
    /// stored rpm 1.5 and ratio 4 give 0.012 × 15000 / 4 = 45, then × 0.10472 × 3.6 ≈ 16.9646,
    /// shown as 16.96.
    /// </summary>
    public float CarSpeed() {
        if (gearRatio == 0) {
            return 0;
        }
        return Mathf.Round(wheelRadius * engineRpm * 10000f / gearRatio * 0.10472f * 3.6f * 100f) / 100f; //最高速度km/h  
    }

    /// <summary>
    /// Torque / 1000 × ratio / radius, rounded to two decimals, then × 1000. Torque 2, ratio 4 and
    /// radius 0.012 give 0.6667 → 0.67 → 670. Returns 0 if ratio, radius or mass is 0.
    /// </summary>
    public float CarDriveForce() {
        if ((gearRatio == 0) || (wheelRadius == 0) || (mass == 0)) {
            return 0;
        }
        else {
            return (Mathf.Round(engineTorque / 1000 * gearRatio / wheelRadius * 100f) / 100f)*1000;
        }
    }

    /// <summary>
    /// Truncates toward zero, so 0.4567 becomes 456.
    /// </summary>
    public int CarStability() {
        return (int)(cornerStability * 1000);
    }

    /// <summary>
    /// Dividing by DOWNFORCE_FACTOR gives the stay sum plus the default and mass terms in the same
    /// units, truncated to an int.
    /// </summary>
    public int CarDownForce() {
        if (mass == 0) {
            return 0;
        }
        else {
            return (int)(downForce / staticFactors.DOWNFORCE_FACTOR);
        }
    }

    /// <summary>
    /// Undoes the division by 1000 done in the constructor, giving the summed part weight.
    /// </summary>
    public float CarWeight() {
        if (mass == 0) {
            return 0;
        }
        else {
            return (float)(mass * 1000);
        }
    }

	/// <summary>
	/// Divides the three static factors back out and subtracts from four times the maximum. For
	/// example, 4000 − 845 − 900 − 1500 = 755. Negative results are clamped to 0.
	/// </summary>
	public float CarTotalAntiRes() {
		float totalAntiRes = staticFactors.ANTI_RESISTANCE_MAX * 4 - straightResistance/staticFactors.STRAIGHT_RESISTANCE_FACTOR - cornerResistance/staticFactors.CORNER_RESISTANCE_FACTOR - inCarResistance/staticFactors.INCAR_RESISTANCE_FACTOR;
		return Math.Max(0, totalAntiRes);
    }
}
