using UnityEngine;
using MiniJSON;

/// <summary>
/// Moves a car along one lane of a Track at constant arc speed. It also runs jumps, leaving the
/// track and lane events.
/// </summary>
public class MoveOnTrack : MonoBehaviour {
	public System.Action<int, LaneEventData> onEnterTrackPoint;

	[SerializeField]
	private float moveSpeedScale = 2;

	[SerializeField]
	private float downFroceSpeedScale = 4;

	[SerializeField]
	private float speed = 1;

	private float moveSpeed = 1;

	[SerializeField]
	private LaneEventData[] eventData;

	[SerializeField]
	private float offTrackDis;

	[SerializeField]
	private float gravity;

	[SerializeField]
	private int pIdx;

	[SerializeField]
	private int targetLaneIdx;

	[SerializeField]
	private float pathPos;

	[SerializeField]
	private int eventIdx;

	[SerializeField]
	private float pathLength;

	[SerializeField]
	private float timePassed;

	[SerializeField]
	private float distancePassed;

	private bool moving;

	private bool powerOn;

    [SerializeField]
	protected Vector3[] posPath;

	private Quaternion[] rotPath;

	[SerializeField]
	private Vector3 jumpPoint = Vector3.one;

	[SerializeField]
	private float jumpTime;

	[SerializeField]
	private Vector3 jumpSpeed = Vector3.zero;

	[SerializeField]
	private Vector3 rotSpeed = Vector3.zero;

	[SerializeField]
	private Vector3 carRotAngles;

	[SerializeField]
	private Vector3 lastPos;

	[SerializeField]
	private bool jumping;

	[SerializeField]
	private bool falling;

	[SerializeField]
	private bool inTrack;

	[SerializeField]
	private bool offTrack;

	[SerializeField]
	private float jumpAngle;

	[SerializeField]
	private float offDis;

	[SerializeField]
	private float offRot;

	[SerializeField]
	private float turningVal;

	private int lastEvent = -1;

	private float speedX;

    [SerializeField]
	protected double mag;

    [SerializeField]
	protected float[] sizes;

	private int numSections;

	private int loop;

	private Vector3 trackPos;

    protected int currPt = 0;
    protected float s;
    protected double u;
	protected Vector3[] targetPoints;

	private Transform cacheTransform;

    public System.Action<int> onMove;

	public LaneEventData[] EventData { get { return eventData; }}

	public Vector3[] PosPath { get { return posPath; }}

	public float TurningVal { get { return turningVal; }}

	/// <summary>
	/// Example: offDis at half of offTrackDis with offRot 5 gives 1 - 0.2 - 0.3 = 0.5. Needs a
	/// nonzero offTrackDis to stay finite.
	/// </summary>
	private float OffPercentage { get { return Mathf.Max(0, 1 - offDis / offTrackDis * 0.4f - offRot / 10 * 0.6f); }}

	/// <summary>
	/// Clamped to 0..1. Example: jumpAngle 20 and jumpSpeed.y 7.5 give 1 - (0.5 + 0.5) * 0.5 = 0.5.
	/// </summary>
	private float JumpPercentage { get { return Mathf.Max(0, Mathf.Min(1, 1 -	(jumpAngle / 40 + jumpSpeed.y / 15) * 0.5f)); }}


	public float JumpStability { get { return Mathf.Min(JumpPercentage, OffPercentage); }}

	public float Progress { get { return pathPos; }}

	public Transform CacheTransform { get {
			if (cacheTransform == null) cacheTransform = transform;
			return cacheTransform;
		}}

	/// <summary>
	/// moveSpeed is what the motion uses. Example: speed 1 with moveSpeedScale 2 gives moveSpeed 2.
	/// </summary>
	public float Speed { get { return speed; } set {
			speed = value; moveSpeed = speed * moveSpeedScale;
		}}

	public float DownFroceSpeedScale {get{ return downFroceSpeedScale;} set{ downFroceSpeedScale = value;} }

	public void Init(int laneIdx, Track track, float offTrackDistance, float gravityFcator) {
		offTrackDis = offTrackDistance;
		gravity = gravityFcator;

		eventIdx = 0;
		pathPos = 0;
		moving = false;
		powerOn = false;

        targetLaneIdx = laneIdx;
        // posPath must be assigned before CountPathMagnitude, which reads the field and not its
        // argument.
        posPath = track.GetLanePositionArray(targetLaneIdx);
        rotPath = track.GetLaneRotationArray(targetLaneIdx);
        eventData = track.GetLaneEventDataArray(targetLaneIdx);

		pathLength = track.CountPathLength();
        CountPathMagnitude(posPath);

		cacheTransform = transform;
		cacheTransform.position = posPath[0];
        cacheTransform.rotation = RotateOnPath(rotPath, 0, 0);
	}

	/// <summary>
	/// Requires a prior Init, because it reuses posPath, rotPath and cacheTransform. Lane, path,
	/// events and gravity are kept.
	/// </summary>
	public void Reset() {
		offTrackDis = 0;
		speed = 1;
		moveSpeed = 1;
		pIdx = 0;
		pathPos = 0;
		eventIdx = 0;
		timePassed = 0;
		distancePassed = 0;
		moving = false;
		powerOn = false;
		jumpPoint = Vector3.one;
		jumpSpeed = Vector3.zero;
		rotSpeed = Vector3.zero;
		jumpTime = 0;
		carRotAngles = Vector3.zero;
		lastPos = Vector3.zero;
		jumping = false;
		falling = false;
		inTrack = false;
		offTrack = false;
		jumpAngle = 0;
		offDis = 0;
		offRot = 0;
		turningVal = 0;
		speedX = 0;
		mag = 0;
		numSections = 0;
		loop = 0;
		lastEvent = -1;
		trackPos = Vector3.zero;

        CountPathMagnitude(posPath);

		cacheTransform.position = posPath[0];
        cacheTransform.rotation = RotateOnPath(rotPath, 0, 0);
	}

	/// <summary>
	/// distancePassed and loop are not cleared here, so pathPos continues from them unless Reset
	/// ran first.
	/// </summary>
	public void StartMove() {
		eventIdx = 0;
		pathPos = 0;
		pIdx = 0;
		powerOn = true;
		moving = true;
        timePassed = 0;
	}

	public void StartJump(float angle) {
		// A second jump request during a jump is ignored.
		if (jumping)
			return;
		
		falling = false;
		inTrack = false;
		jumping = true;
		jumpPoint = cacheTransform.position;
		lastPos = jumpPoint;
		carRotAngles = cacheTransform.eulerAngles;
		jumpTime = 0;
		jumpAngle = angle;
		rotSpeed = Vector3.zero;

		// Launch speed splits into vertical sin and horizontal cos parts. The horizontal part is
		// then split by yaw, with yaw 0 facing +z. Example: moveSpeed 2 and angle 30 give y 1 and
		// speedX about 1.73. Yaw 90 puts all of that on x.
		jumpSpeed.y = moveSpeed * Mathf.Sin(jumpAngle * Mathf.PI / 180);
		speedX = moveSpeed * Mathf.Cos(jumpAngle * Mathf.PI / 180);
		jumpSpeed.x = speedX * Mathf.Sin(carRotAngles.y * Mathf.PI / 180);
		jumpSpeed.z = speedX * Mathf.Cos(carRotAngles.y * Mathf.PI / 180);
	}

	private void JumpEnd() {
		jumping = false;
		carRotAngles.x = 0;
		jumpAngle = 0;
		jumpSpeed = Vector3.zero;
		rotSpeed = Vector3.zero;
	}

	private void ApplyJump(float deltaTime, int point, ref Vector3 pos, ref Quaternion rot) {
		trackPos = pos;
		jumpTime += deltaTime;

		// Vertical speed is recomputed from the total jumpTime rather than accumulated. Example:
		// moveSpeed 2, angle 30, gravity 1 and scales 2 and 4 reach the apex at jumpTime 0.125.
		jumpSpeed.y = moveSpeed * Mathf.Sin(jumpAngle * Mathf.PI / 180) - gravity * jumpTime * moveSpeedScale * downFroceSpeedScale;

		float yPos = lastPos.y + jumpSpeed.y * deltaTime;

		// falling latches once height starts dropping, and only JumpEnd or StartJump clear it.
		if (!falling && yPos < lastPos.y)
			falling = true;

		if (falling) {
			if (!offTrack && yPos <= pos.y) {
				if (onEnterTrackPoint != null) {
					onEnterTrackPoint(targetLaneIdx, new LaneEventData(point, LaneEventType.Landing, 0));

					// An event passed in mid-air is fired after the Landing event, and only if a
					// listener exists.
					if (lastEvent != -1) {
						onEnterTrackPoint(targetLaneIdx, eventData[lastEvent]);
						lastEvent = -1;
					}
				}

				JumpEnd();
			} else if (offTrack && yPos <= 0) {
				if (onEnterTrackPoint != null)
					onEnterTrackPoint(targetLaneIdx, new LaneEventData(point, LaneEventType.Landing, 0));
				
				JumpEnd();
			} else
				pos.y = yPos;
		} else
			pos.y = yPos;


		// Within 0.2 above the lane the car follows the lane's yaw and spline x/z. Otherwise it
		// keeps its launch heading.
		if (!offTrack && yPos < trackPos.y + 0.2f)
			inTrack = true;
		else
			inTrack = false;

		offRot = Mathf.Abs(carRotAngles.y - rot.eulerAngles.y);

		// Folds wrap-around yaw gaps. Example: 350 becomes 10.
		if (offRot > 90)
			offRot = Mathf.Abs(offRot - 360);

		if (inTrack) {

			jumpSpeed.x = speedX * Mathf.Sin(carRotAngles.y * Mathf.PI / 180);
			jumpSpeed.z = speedX * Mathf.Cos(carRotAngles.y * Mathf.PI / 180);

			Vector3 rotVect = rot.eulerAngles;
			rotVect.x = carRotAngles.x;
			rot.eulerAngles = rotVect;
			carRotAngles = rotVect;

		} else {
			rot.eulerAngles = carRotAngles;
			pos.x = lastPos.x + jumpSpeed.x * deltaTime;
			pos.z = lastPos.z + jumpSpeed.z * deltaTime;
		}

		if(!offTrack){
			Vector3 posCopy = pos;
			posCopy.y = 0;

			Vector3 trackPosCopy = trackPos;
			trackPosCopy.y = 0;

			offDis = Vector3.Distance(posCopy, trackPosCopy);

			// Leaving the track needs both a horizontal drift past offTrackDis and a heading gap
			// above 15 degrees. offTrack then stays set until Reset.
			if (offDis > offTrackDis && offRot > 15) {
				offTrack = true;

				if (onEnterTrackPoint != null)
					onEnterTrackPoint(targetLaneIdx, new LaneEventData(pIdx, LaneEventType.OffTrack, 0));
			}
		}

		// The next frame integrates from this position.
		lastPos = pos;
	}

	public void NextLoop() {
		loop++;
		// Restarting eventIdx makes the lane's events fire again on every lap.
		eventIdx = 0;

		if (onEnterTrackPoint != null)
			onEnterTrackPoint(targetLaneIdx, new LaneEventData(pIdx, LaneEventType.Goal, 0));
	}
		
	/// <summary>
	/// t is the fraction of total chord length along posPath. The local currPt and the pIdx
	/// parameter shadow the fields. Example: sizes 2, 2, 4 with t 0.375 give section 1 at sectionS
	/// 0.5.
	/// </summary>
	public virtual Vector3 InterpConstantSpeed(float t, ref	int pIdx, ref float st) {
		int currPt = 0;
		float addSizes = 0;
        double sectionS = 0;

		do {
            double eachS = addSizes / mag;

			var eachNextS = (addSizes + sizes[currPt]) / mag;

			sectionS = (t - eachS) / (eachNextS - eachS);

			if (sectionS < 0 || sectionS > 1) {
				addSizes += sizes[currPt];
                currPt++;
			} else {
				break;
			}
		} while(currPt < numSections + 1);

        // Neighbour indices wrap modulo posPath.Length - 1 for the Catmull-Rom segment below.
        targetPoints[0] = posPath[(int)Mathf.Repeat(currPt - 1, posPath.Length - 1)];
        targetPoints[1] = posPath[currPt];
        targetPoints[2] = posPath[(int)Mathf.Repeat(currPt + 1, posPath.Length - 1)];
        targetPoints[3] = posPath[(int)Mathf.Repeat(currPt + 2, posPath.Length - 1)];

		sectionS = Mathf.Clamp01((float)sectionS);
		st = (float)sectionS;
        pIdx = currPt;

		return 0.5f * ((-targetPoints[0] + 3f * targetPoints[1] - 3f * targetPoints[2] + targetPoints[3]) * (float)(sectionS * sectionS * sectionS) + (2f * targetPoints[0] - 5f * targetPoints[1] + 4f * targetPoints[2] - targetPoints[3]) * (float)(sectionS * sectionS) + (-targetPoints[0] + targetPoints[2]) * (float)sectionS + 2f * targetPoints[1]);
	}

	/// <summary>
	/// The last point blends toward the first. st is expected to lie in 0..1.
	/// </summary>
	public Quaternion RotateOnPath(Quaternion[] rotatePts, int currPt, float st) {
		int nextPoint = currPt + 1;

		if (nextPoint >= rotatePts.Length)
			nextPoint = 0;

		return Quaternion.Lerp(rotatePts[currPt], rotatePts[nextPoint], st);
	}

	public void CountPathMagnitude(Vector3[] pts) {
        numSections = posPath.Length - 3;
		mag = 0;
        // sizes[i] is the chord from point i to i+1, and mag is their sum.
        sizes = new float[posPath.Length - 1];

		for(var i = 0; i < posPath.Length - 1; i++) {
			var thisMag = (posPath[i+1] - posPath[i]).magnitude;
			sizes[i] = thisMag;
			mag += thisMag;
		}

		targetPoints = new Vector3[4];
	}

	public void UpdateMove(float deltaTime) {
		if (moving) {
			// The stop is recorded, but this frame still moves.
			if (!powerOn && speed <= 0)
				moving = false;

			Vector3 pos = Vector3.zero;
			Quaternion rot = Quaternion.identity;

			timePassed += deltaTime;
			distancePassed += deltaTime * moveSpeed;

			if (!offTrack || jumping) {
				Vector3 currRotAngle = cacheTransform.rotation.eulerAngles;
				float st = 0;

                // NextLoop runs on the previous frame's pathPos, so the loop count rises before
                // the lap fraction is recomputed.
                if (pathPos >= 1f) {
                    NextLoop();
                }
                
                // Lap fraction. Example: pathLength 100, loop 1 and distancePassed 150 give 0.5.
                pathPos = (distancePassed - (pathLength * loop)) / pathLength;

                pos = InterpConstantSpeed(pathPos, ref pIdx, ref st);
                rot = RotateOnPath(rotPath, pIdx, st);

				if (jumping)
					ApplyJump(deltaTime, pIdx, ref pos, ref rot);
				else {
					turningVal = currRotAngle.y - rot.eulerAngles.y;

					// Wraps to -180..180. Example: 350 - 10 = 340 becomes -20.
					if (turningVal > 180)
						turningVal -= 360;
					else if (turningVal < -180)
						turningVal += 360;
				}
				
			} else {
				// Off the track, the car coasts straight along its last yaw and is held at height
				// 0 once it reaches the ground.
				rot = cacheTransform.rotation;
				pos = cacheTransform.position;

				float speedX = moveSpeed * Mathf.Cos(jumpAngle * Mathf.PI / 180);
				jumpSpeed.x = speedX * Mathf.Sin(carRotAngles.y * Mathf.PI / 180);
				jumpSpeed.z = speedX * Mathf.Cos(carRotAngles.y * Mathf.PI / 180);

				pos.x += jumpSpeed.x * deltaTime;
				pos.z += jumpSpeed.z * deltaTime;

				if (pos.y > 0)
					pos.y += jumpSpeed.y * deltaTime;
				else {
					jumpSpeed.y = 0;
					pos.y = 0;
				}

			}

			cacheTransform.position = pos;

			// Rotation is frozen once off the track.
			if(!offTrack)
				cacheTransform.rotation = rot;

            if (onMove != null)
                onMove(pIdx);
			
			if (speed > 0) {
				// Stops at the first event beyond pIdx, so eventData must be ordered by ascending
				// point. Mid-air, only the latest passed event is kept.
				while (eventIdx < eventData.Length && eventData[eventIdx].point <= pIdx) {
					if (!jumping) {
						if (onEnterTrackPoint != null)
							onEnterTrackPoint(targetLaneIdx, eventData[eventIdx]);
					} else
						lastEvent = eventIdx;

					eventIdx++;

					if (eventIdx > eventData.Length)
						eventIdx = 0;
				}
			} else {
				// The clamp keeps indexing in range after a forward pass has consumed the whole
				// list.
				if (eventIdx >= eventData.Length && eventData.Length > 0)
					eventIdx = eventData.Length - 1;

				while (eventIdx > 0 && eventData[eventIdx].point >= pIdx) {
					if (onEnterTrackPoint != null)
						onEnterTrackPoint(targetLaneIdx, eventData[eventIdx]);

					eventIdx--;

					if (eventIdx < 0)
						eventIdx = eventData.Length - 1;
				}
			}
		}
	}


	void OnDrawGizmosSelected() {
		if (posPath != null)
			Spline.GizmoDraw(posPath, 1, EasingType.EaseInOut, false, false, posPath.Length / 2, Color.green, Color.red);
	}
}
