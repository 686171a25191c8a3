using UnityEngine;

public class CarSpeedSimulator : MonoBehaviour {
		//battery,motor,gearset,tire are public variable
		[System.Serializable]
		public class Battery
		{
				public float voltage;
				public float capacity;
				public float weight;
		}
		[System.Serializable]
		public class Motor
		{
				public float rpm;//Rotation per minute, Unit:Rpm
				public float torque;//Unit:N*m
				public float torqueToRpm;
				public float rpmToTorque;
				public float currentCnsp;
				public float weight;

		}
		[System.Serializable]
		public class Gearset
		{
				public float ratio;
				[Range (0, 1)]public float resistance;
				public float weight;

		}
		[System.Serializable]
		public class Tire
		{
				[Range (0, 1)]public float resistance;
				public float radius;//mm
				public float width;//mm
				public float weight;

		}
		public AnimationCurve underTorqueFactorCurve;
		public AnimationCurve overTorqueFactorCurve;
		public Battery battery;
		public Motor motor;
		public Gearset gearset;
		public Tire tire;


		[Range (0, 200)]public float extraWeight;
		[Range (0, 30)]public float slopeAngle;
		[Range (0, 1)]public float trackResistanceScale;
		[Range (0, 1)]public float cornerResistanceScale;
		[Range (0.1f, 1)]public float carResistanceScale;
		//resitanceForce
		public float trackResistanceFactor = 0.0002f;
		public float cornerResistanceFactor = 0.0002f;
		public float inCarResistanceFactor = 0.0002f;
		public float slopeResistanceFactor = 0.0002f;
		//magicFactor,need change according to game
		public float torqueFacor =0.5f;
		public float weightFactor = 0.5f;

		public float TotalWeight()
		{
				return battery.weight + motor.weight + gearset.weight + tire.weight + extraWeight;
		}

		/// <summary>
		/// 9549 is about 60000/2π, which relates torque and rpm to kilowatts.
		/// </summary>
		public float MaxPowerOutput()
		{
				//pw=tN
				return motor.torque / 1000f * motor.rpm / 9549f;
		}

		/// <summary>
		/// TotalWeight must be nonzero, since the result divides by it.
		/// </summary>
		public float Acceleration()
		{
				float deltaTorque = motor.torque - TorqueLoad ();
				if (deltaTorque > 0) {
						return deltaTorque / 1000 / (tire.radius / 1000) / (TotalWeight () / 1000f);
				} else {
						return deltaTorque / 1000 / (tire.radius / 1000) / (TotalWeight () / 1000f);
				}

		}

		public float PowerInput()
		{
				return battery.voltage * motor.currentCnsp;
		}
		/// <summary>
		/// Load has a fixed base of 0.5 plus a weight term. The slope is given in degrees, so it is
		/// converted to radians for Sin. gearset.ratio must be nonzero.
		/// </summary>
		public float TorqueLoad ()
		{
				//Tl=Totalweight*factor
				return 0.5f + TotalWeight() / 1000f * weightFactor * (1 + trackResistanceFactor * trackResistanceScale + inCarResistanceFactor * carResistanceScale + slopeResistanceFactor * Mathf.Sin (slopeAngle * Mathf.PI / 180)) / gearset.ratio;
				
				
		}
	//rotation to meter
		public float MaxLinearSpeed ()
		{
			// The sign of the torque surplus picks which motor factor shifts the rpm.
			float deltaTorque = motor.torque - TorqueLoad ();
			if (deltaTorque > 0) { 
				// 0.10472 is 2π/60, turning rpm into rad/s, and 3.6 turns m/s into km/h. For
				// example, 6000 rpm with a 20 mm tyre and ratio 4 gives about 11.3 km/h.
				return (motor.rpm + motor.torqueToRpm * deltaTorque ) * 0.10472f * 3.6f * (tire.radius / 1000) / gearset.ratio;
				
			} else {
				return (motor.rpm + motor.rpmToTorque * deltaTorque ) * 0.10472f * 3.6f * (tire.radius / 1000) / gearset.ratio;
				
			}
				
				
		}
}
