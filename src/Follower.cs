/*
 * Each LateUpdate, smoothly moves this transform toward a target, or only turns toward one, using
 * SmoothDamp with a shared velocity. Start disables the component when no target is set.
 */
using UnityEngine;

public class Follower : MonoBehaviour
{
	public Transform target;
	public Transform cacheTransform;
	public bool lookAtTarget=false;
	public float smoothTime = 0.3f;
	public Vector3 velocity = Vector3.zero;

	void Start(){
		cacheTransform = transform;
		if(target==null) this.enabled = false;
	}

	public void UpdateFollow(){
		if(lookAtTarget){
			Vector3 angle0 = cacheTransform.eulerAngles;
			Vector3 smoothPos = Vector3.SmoothDamp(cacheTransform.position, target.position, ref velocity, smoothTime);

			cacheTransform.LookAt(smoothPos);
			Vector3 res = cacheTransform.eulerAngles;
			// Keeps the pitch and roll, so only the yaw turns toward the smoothed point.
			res.x = angle0.x;
			res.z = angle0.z;
			cacheTransform.eulerAngles = res;

		}else{
			// The offset is in the target's local space, so the follow point turns with the
			// target.
			Vector3 targetPosition = target.TransformPoint(new Vector3(0, 5.0f, -10.0f));
			cacheTransform.position = Vector3.SmoothDamp(cacheTransform.position, targetPosition, ref velocity, smoothTime);
			cacheTransform.LookAt(target.position);
		}
	}

	void LateUpdate(){
		UpdateFollow();
	}
}
