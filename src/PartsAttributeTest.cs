/*
 * Estimates drive figures from per-part numbers set in the Unity inspector. The nested part
 * classes only hold raw values, and the MonoBehaviour's methods combine them. MotorTorqueLoad
 * turns weight and resistance into a load. CurrentCount and Motor.Efficiency compare a load
 * against the motor's two torque points. RPMOutputWithLoad joins battery power, efficiency and
 * gear ratio into an output speed. Every method reads the fields at call time, so results follow
 * inspector edits at once.
 */
using UnityEngine;
using System;

public class PartsAttributeTest : MonoBehaviour
{

    [Serializable]
    public class Body
    {
        public float resistance;
        public float weight;
    }

    [Serializable]
    public class Battery
    {
        public float voltage;
        public float maxCurrent;
        public float capacity;
        public float weight;
    }

    [Serializable]
    public class Motor
    {
        public float rev;
        public float maxRev;
        public float torque;
        public float maxTorque;
        public float currentCnsp;
        public float maxCurrentCnsp;
        public float weight;

        /// <summary>
        /// Stored torque fields are divided by 1000 here, so a stored torque of 2.5 reads back as
        /// 0.0025; all load comparisons use these divided values.
        /// </summary>
        public float Torque { get { return torque / 1000.0f; } }
        public float MaxTorque { get { return maxTorque / 1000.0f; } }
        /// <summary>
        /// Bands use strict comparisons: with Torque 0.002 and MaxTorque 0.006, a load of 0.001
        /// uses EfficiencyLowT, 0.002 or 0.004 uses EfficiencyNormal, and 0.006 or more uses
        /// EfficiencyMaxT.
        /// </summary>
        public float Efficiency(float torqueLoad)
        {
            if(torqueLoad < Torque)
            {
                return EfficiencyLowT;
            }
            else if(torqueLoad < MaxTorque)
            {
                return EfficiencyNormal;
            }
            return EfficiencyMaxT;
        }
        public float EfficiencyLowT
        {
            get
            {
                return Torque * rev * 0.10472f / (2.4f * currentCnsp);
            }
        }
        public float EfficiencyNormal
        {
            get
            {
                // Uses the midpoint of each pair: average torque, average rev and average current
                // between the rated and maximum points.
                return 0.5f * (Torque + MaxTorque) * 0.5f * (rev + maxRev) * 0.10472f / (2.4f * (currentCnsp + maxCurrentCnsp) * 0.5f);
            }
        }
        public float EfficiencyMaxT
        {
            get
            {
                return MaxTorque * rev * 0.10472f / (2.4f * maxCurrentCnsp);
            }
        }
        
    }

    [Serializable]
    public class Gearset
    {
        public float ratio;
        [Range(0.0f, 1.0f)]
        public float resistance;
        public float weight;
    }

    [Serializable]
    public class Tire
    {
        [Range(0.0f, 1.0f)]
        public float resistance;
        public float radius;
        public float width;
        public float weight;
    }

    [Serializable]
    public class Chassis
    {
        [Range(0.0f, 1.0f)]
        public float resistance;
        public float weight;
    }

    [Serializable]
    public class Wheel
    {
        public float radius;
        public float width;
        public float weight;
    }

    [Serializable]
    public class Bumper
    {
        public float width;
        public float weight;
    }
    
    [Serializable]
    public class Roller
    {
        public float radius;
        public float weight;
    }

    [Serializable]
    public class RollerSet
    {
        public float height;
        public float weight;
    }

    public Battery battery;
    public Motor motor;
    public Gearset gearset;
    public Tire tire;
    public Body body;
    public Chassis chassis;
    public Wheel wheel;
    public Bumper frontBumper;
    public RollerSet frontRollerSet; // front special
    public Bumper sideBumper;
    public RollerSet sideRollerSet; // side special
    public Bumper rearBumper;
    public RollerSet rearRollerSet; // rear special
    public float extraWeight;

    [Range(0.0f, 1.0f)]
    public float trackResistanceScale;

    public float trackResistance = 0.0002f;
    public float inCarResistance = 0.0001f;

    /// <summary>
    /// Caps current at battery.maxCurrent, so with voltage 7.2 and maxCurrent 3 a request of 5
    /// yields 21.6 rather than 36.
    /// </summary>
    public float BatteryPowerOutput(float current)
    {
        if(current > battery.maxCurrent)
        {
            return battery.voltage * battery.maxCurrent;
        }
        return battery.voltage * current;
    }

    /// <summary>
    /// Rated current up to Torque, linear interpolation up to MaxTorque, the same slope continued
    /// past maxCurrentCnsp, then a clamp to battery.maxCurrent. With currentCnsp 1, maxCurrentCnsp
    /// 3, Torque 0.002 and MaxTorque 0.006, a load of 0.004 needs 2 and a load of 0.008 needs 4,
    /// which a battery maxCurrent of 3.5 cuts to 3.5. Bounds here are inclusive, so a load exactly
    /// at Torque is rated here but middle-band in Motor.Efficiency.
    /// </summary>
    public float CurrentCount(float torqueLoad)
    {
        float currentReq = motor.currentCnsp;
        if(torqueLoad <= motor.Torque)
        {
            currentReq = motor.currentCnsp;
        }
        else if(torqueLoad <= motor.MaxTorque)
        {
            currentReq = motor.currentCnsp + (motor.maxCurrentCnsp - motor.currentCnsp) * (torqueLoad - motor.Torque) / (motor.MaxTorque - motor.Torque);
        }
        else
        {
            currentReq = motor.maxCurrentCnsp + (motor.maxCurrentCnsp - motor.currentCnsp) * (torqueLoad - motor.MaxTorque) / (motor.MaxTorque - motor.Torque);
        }
        if(currentReq > battery.maxCurrent)
        {
            return battery.maxCurrent;
        }
        return currentReq;
    }

    public void RPMOutputWithLoad(float torqueLoad, out float currentReq, out float rpmOut)
    {
        currentReq = CurrentCount(torqueLoad);
        // Power times efficiency over load, divided by 2π and scaled by 60, gives rotations per
        // minute before gearing; torqueLoad and gearset.ratio must be non-zero for a finite
        // result.
        rpmOut = BatteryPowerOutput(currentReq) * motor.Efficiency(torqueLoad) * 60.0f / torqueLoad / Mathf.PI / 2.0f / gearset.ratio;
    }

    public float LinearVelocity(float rpm)
    {
        return tire.radius * rpm * 0.10472f * 3.6f;
    }

    public float TotalWeight()
    {
        // Only the listed parts and extraWeight are summed; bumper and roller-set weights are left
        // out.
        return battery.weight + motor.weight + gearset.weight + tire.weight + body.weight + chassis.weight + wheel.weight + extraWeight;
    }

    public float TotalResistance()
    {
        // With trackResistanceScale 0.5 and all three in-car coefficients 0.6, this gives
        // 0.0002·0.5 + 0.6·0.0001 = 0.00016.
        return trackResistance * trackResistanceScale + (chassis.resistance * 1.0f + tire.resistance * 1.0f + gearset.resistance * 1.0f) / 3.0f * inCarResistance;
    }

    public float MotorTorqueLoad()
    {
        // Weight is divided by 1000 before applying 9.81, the force is moved to the motor through
        // tire.radius and gearset.ratio, and the result is multiplied by 1000 again.
        float torqueLoad = TotalResistance() * TotalWeight() / 1000.0f * 9.81f; // resistance * normal force
        float rollerTorque = torqueLoad * tire.radius / gearset.ratio;
        return rollerTorque * 1000.0f;
    }
}
