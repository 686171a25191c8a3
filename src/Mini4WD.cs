using UnityEngine;

public class Mini4WD : MonoBehaviour {

	//battery
	//aaa 400mAh/1.2V 432	1728000mJ	600~1000 0.48 kWh
	//aa	900mAh/1.2V 1080	4320000mJ	3300~3800 1.2 kWh

	//torque & energy

	[SerializeField]
	private AnimationCurve engineTorqueCurve;

	//moving parameters
	//General such as gravity , air density...etc
	[SerializeField]
	private RaceStaticFactors staticFactors;
	//resistance from air drag of estimated car
	//resistance from estimated ground tires friction
	//to get a racing car faster please use wider tires
	[SerializeField]
	private float n_air;

	[SerializeField]
	private float c_air;
	[SerializeField]
	private float n_rr = 0.02f;

	//individual car specifications
	//1. rolling resistance base
	//2. air resistance base
	//3. dimensions
	//4. gear info
	[SerializeField]
	private CarSpecs specs;
	[SerializeField]
	private float engine_torque;
	[SerializeField]
	private float engine_rpm;

	[SerializeField]
	private float weight; //[N]
	[SerializeField]
	private float air_resistance; //[N]
	[SerializeField]
	private float rolling_resistance; //[N]
	[SerializeField]
	private float gradient_resistance; //[N]

	[SerializeField]
	private float total_force; //[N]

	[SerializeField]
	private float acceleration; //[m/s^2]
	[SerializeField]
	private float velocity; //[m/s]

	//additional status factors
	[SerializeField]
	private float gradientPercent; //[%]
	[SerializeField]
	private float steerangle = 1.0f; //[factor]
	[SerializeField]
	private float stability = 1.0f; //[factor]
	[SerializeField]
	private float stabilityChangeRate; //[factor/seconds]
	[SerializeField]
	private float stabilityIncRate;
	[SerializeField]
	private float stabilityDecRate;

	//energy
	[SerializeField]
	private float energyFactor = 0.7f;
	[SerializeField]
	private float totalEnergy;
	[SerializeField]
	private float currentEnergy;
	[SerializeField]
	private float energyConsumption;

	//[W]
	[SerializeField]
	private float power;
	private float resistance;
	private bool powerOn = false; //net-negative torque for de-acceleration when powerOff=friction[N]*specs.tireWidth/2[m]*1400[rpm/s^2]
	private bool moving = false; //must be true before car release from starting gate
	private bool release = false; //controll by starting gate (StarGateController)
	private bool climbing = false; //controll by slope level
	private bool cornering = false; //cornering in or out 
	private bool waving = false; //inside line or outside line
	private bool jumping = false; //end jumping go back to normal or final collapse

	public System.Action<float> updateSpeedImmediately;

	/// <summary>
	/// Converts m/s to km/h, e.g. 10 m/s gives 36.
	/// </summary>
	public float ResultSpeed{ get { return velocity*3.6f; } }
	public float Stability{ get { return stability; } }
	/// <summary>
	/// Ratio from 0 to 1; totalEnergy of zero before Init gives NaN.
	/// </summary>
	public float CurrentEnergyPercent{ get{ return currentEnergy/totalEnergy; } }
	public float WheelRPM{
		get{
			// Below 0.1 m/s reports zero to avoid tiny nonzero readings.
			if(velocity< 0.1f) return 0f;
			return velocity / specs.wheelRadius;
		}
	}
	public float GradientPercent{
		set {
			gradientPercent = value;
			UpdateStabilityChangeRate();
		}
		get { return gradientPercent; }
	}
	public float Steerangle{
		set { 
			steerangle = value;
			UpdateStabilityChangeRate();
		}
		get { return steerangle; }
	}
	public void Straight(){
		waving = false;
		cornering = false;
		climbing = false;
		steerangle = 1.0f;
		gradientPercent = 0f;
		UpdateStabilityChangeRate();
	}
	public void Corner(float value){
		cornering = true;
		steerangle = value * staticFactors.CORNER_FACTOR;
		UpdateStabilityChangeRate();
	}
	public void Wave(float value){
		waving = true;
		steerangle = value * staticFactors.WAVE_FACTOR;
		UpdateStabilityChangeRate();
	}
	public void Climb(float gPercent){
		climbing = true;
		gradientPercent = gPercent;
		// Each call scales speed down once by the grade, e.g. climbBrake 0.5 and 0.2 keeps 90%;
		// negative results are clamped to 0.
		velocity *= 1.00f - specs.climbBrake * gPercent;
		if(velocity<0) velocity = 0;
		UpdateStabilityChangeRate();
	}
	public void Jump(){
		jumping = true;
		velocity *= 1.00f - specs.jumpSpeedDec;
		// Pushes the reduced speed to listeners at once since no physics step runs before the jump
		// arc.
		if(updateSpeedImmediately!=null) updateSpeedImmediately(ResultSpeed);
	}
	public void Landing(){
		gradientPercent = 0f;
		steerangle =1.0f;
		jumping = false;
		velocity *= 0.90f;
	}
	private void UpdateStabilityChangeRate(){
		// While airborne the rate is frozen, so steering or grade changes do not affect stability
		// until landing.
		if(jumping) return;

		// A full steerangle of 1 gives zero decay; smaller values and higher speed make stability
		// drop faster.
		stabilityDecRate = (1f - Mathf.Abs(steerangle)) * staticFactors.STEERANGLE_STAB_FACTOR * 
				(1f+velocity*staticFactors.VELOCITY_DEC_STAB_FACTOR) * specs.stabDecRate;
		stabilityChangeRate = -stabilityDecRate;
		if(cornering || waving){
			stabilityChangeRate += specs.cornerStability;
		}
	}
	
	/// <summary>
	/// Wheel force from torque: torque times gear ratio over wheel radius.
	/// </summary>
	private float DriveForce(float torque){
		return torque * specs.gearRatio / specs.wheelRadius;
	}
	
	private float RollingResistance(float velocity){
		rolling_resistance = ( staticFactors.CRF + n_rr ) * velocity;
		return rolling_resistance;
	}
	
	private float AirResistance(float velocity){
		air_resistance = velocity * velocity * (c_air + n_air);
		return air_resistance;
	}
	
	private float InertiaResistance(){
		return specs.mass * acceleration;
	}
	
	private float GradientResistance(){
		gradient_resistance = weight * gradientPercent;
		return gradient_resistance;
	}
	
	private float SituationResistance(float velocity){
		if(cornering||waving){
			return (specs.cornerResistance * (1f-steerangle) + specs.inCarResistance) * velocity;
		}else if(climbing){
			return (specs.climbResistance * (1f-gradientPercent) + specs.inCarResistance) * velocity;
		}else if(jumping){
			return 0f;
		}else{
			return (specs.straightResistance + specs.inCarResistance) * velocity;
		}
	}

	private float EngineRPM(float carSpeed){
		// 0.10472 is 2*pi/60, converting rad/s to rpm.
		float engine_rpm = carSpeed / specs.wheelRadius / 0.10472f * specs.gearRatio;
		return engine_rpm;
	}
	
	private float FindTorueInCurve(float rpm){
		if(engineTorqueCurve==null) return 0f;
		// The curve is sampled at rpm/10000 and scaled down by 1000.
		float power = engineTorqueCurve.Evaluate(rpm/10000f)/1000f;
		return power;
	}
	
	private float BatteryPowerOutput(float energyPercent){
		if(powerOn){
			// enSegments is scanned in order and the first threshold below the energy ratio picks
			// its power, so it is expected in descending order and as long as enPowers.
			for(int i =0; i<specs.enSegments.Length; i++){
				if(energyPercent>specs.enSegments[i]){
					return specs.enPowers[i];
				}
			}
			return specs.enPowers[specs.enSegments.Length-1];
		}else{
			return 0;
		}
	}

	public void Init(CarSpecs carSpecs, AnimationCurve engineCurve, RaceStaticFactors factors){
		staticFactors = factors;
		specs = carSpecs;
		// Builds a scaled copy so the shared curve asset is never modified; time is scaled by
		// engineRpm and value by engineTorque.
		engineTorqueCurve = new AnimationCurve();
		foreach(Keyframe key in engineCurve.keys){
			engineTorqueCurve.AddKey(key.time*carSpecs.engineRpm, key.value*carSpecs.engineTorque);
		}

		engine_torque = 0f;
		resistance = 0f;
		velocity = 0f;
		acceleration = 0f;
		total_force = 0f;
		weight = specs.mass * staticFactors.GRAVITY;
		c_air = specs.airFactor * staticFactors.AIR_DENSITY;

		stability = 1.0f;
		stabilityChangeRate = 0f;

		// specs.energy times 3600, e.g. 1 unit gives 3600 in the same per-second base as the
		// drain.
		totalEnergy = specs.energy * 3600f;
		currentEnergy = totalEnergy;
		energyConsumption = specs.enConsRate * 100f;

		energyFactor = 0.7f;
	}
	/// <summary>
	/// Returns to the Init state plus straight-track flags, with the car held until PowerOn
	/// releases it.
	/// </summary>
	public void Reset(){
		engine_torque = 0f;
		resistance = 0f;
		velocity = 0f;
		acceleration = 0f;
		total_force = 0f;
		weight = specs.mass * staticFactors.GRAVITY;
		c_air = specs.airFactor * staticFactors.AIR_DENSITY;
		
		stability = 1.0f;
		stabilityChangeRate = 0f;
		
		totalEnergy = specs.energy * 3600f;
		currentEnergy = totalEnergy;
		energyConsumption = specs.enConsRate * 100f;

		energyFactor = 0.7f;
		steerangle = 1.0f;
		gradientPercent = 0f;

		stabilityIncRate = 0f;
		stabilityDecRate = 0f;

		//[W]
		power = 0f;
		resistance = 0f;
		powerOn = false; //net-negative torque for de-acceleration when powerOff=friction[N]*specs.tireWidth/2[m]*1400[rpm/s^2]
		moving = false; //must be true before car release from starting gate
		release = false; //controll by starting gate (StarGateController)
		climbing = false; //controll by slope level
		cornering = false; //cornering in or out
		waving = false; //inside line or outside line
		jumping = false; //end jumping go back to normal or final collapse

	}

	public void DashSpeed(float factor){
		// Sets speed directly from the engine top rpm, bypassing forces; factor scales the result.
		velocity = specs.wheelRadius * specs.engineRpm * 10000f / specs.gearRatio
			* 0.10472f * factor;
	}

	public void ResetSpeed(){
		velocity = 0.0f;
	}

	public void PowerOn(){
		powerOn = true;
		n_rr = 0.02f;
		moving = true;
		release = true;
	}

	public void PowerOff(){
		powerOn = false;
		// Without power the rolling coefficient rises from 0.02 to 0.1 so the car coasts to a stop
		// faster.
		n_rr = 0.1f;
	}

	//物理性能：速度和能量消耗
	public void DoPhysics(float delta_t){
		// Nothing runs, energy included, until PowerOn has released the car.
		if(!release) return;
		
		power = BatteryPowerOutput(CurrentEnergyPercent);
		// Energy drains at a fixed rate regardless of load, divided by efficiency (0.7 drains
		// about 1.43 times faster).
		currentEnergy -= energyConsumption/energyFactor * delta_t;
		
		//PW=2 Pin Cimax = 14.76 Nm.
		engine_torque = FindTorueInCurve(engine_rpm)* power + specs.wheelMass * specs.wheelRadius * specs.wheelRadius / 2f * acceleration/specs.wheelRadius;
		
		//F=ma
		if(jumping){
			// Airborne only air drag applies; no drive force and no ground resistances.
			resistance = AirResistance(velocity);
			total_force = -resistance;
		}else{
			resistance = RollingResistance(velocity) + AirResistance(velocity) + 
					GradientResistance() + InertiaResistance() + SituationResistance(velocity);
			if(!powerOn){
				resistance += staticFactors.OFF_RESISTANCE_FACTOR * velocity;
			}
			// Drive force is scaled by Steerangle, so corners also cut traction.
			total_force = DriveForce(engine_torque) * Steerangle - resistance;
		}
		
		// Acceleration from this step feeds the next step's inertia resistance and torque.
		acceleration = total_force / specs.mass;
		velocity += acceleration * delta_t;
		
		engine_rpm = EngineRPM(velocity);
		if(velocity == 0.0f){
			moving = false;
		}
		
		//Stability
		stabilityIncRate = (weight * staticFactors.WEIGHT_STAB_FACTOR + Mathf.Abs(gradientPercent) * staticFactors.GRADIENT_STAB_FACTOR
			- velocity * staticFactors.VELOCITY_INC_STAB_FACTOR) * specs.stabIncRate;

		// Only a positive increase is added, for this step alone; a negative value leaves
		// stability alone rather than speeding the decay.
		if(stabilityIncRate>0){
			stability += stabilityIncRate * delta_t;
		}

		// Stability stays clamped to the range 0 to 1.
		stability += stabilityChangeRate * delta_t;
		if(stability>1f) stability = 1f;
		else if(stability<0f) stability = 0f;
	}
}
