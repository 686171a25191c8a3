/*
 * Plays a race on two Animators and turns track events into callbacks. Race starts "Move" on both
 * and Speed sets both playback rates. The private handlers forward steering points and camera
 * points to their own callbacks, and every other event to onEnterCheckPoint as a CheckPoint value
 * with an int, which is 0 except for EnterCorner.
 */
using UnityEngine;
using System;

public class TrackAnimation :MonoBehaviour{
	public enum CheckPoint{
		CounterStart,
		EnterCorner,
		ExitCorner,
		EnterCantUp,
		ExitCantUp,
		EnterCantDown,
		ExitCantDown,
		SnapCorner,
		LapEnd
	}

	public Animator anim;
	public Animator car2Anim;

	public Transform camPoint;
	public Transform carPoint;

	public Action<int> onEnterSteeringPoint;
	public Action<int> onEnterCameraPoint;
	public Action<CheckPoint,int> onEnterCheckPoint;

	/// <summary>
	/// The getter reads only the first Animator, which matches the second only while speed is
	/// changed through this setter.
	/// </summary>
	public float Speed{
		get{return anim.speed;}
		set{
			anim.speed = value;
			car2Anim.speed = value;
		}
	}

	public void Race (){
		anim.Play("Move");
		car2Anim.Play("Move");
	}

	private void SteeringPoint (int point){
		// Each handler does nothing when no subscriber is attached.
		if(onEnterSteeringPoint != null)
			onEnterSteeringPoint(point);
	}

	private void EndLap(){
		if(onEnterCheckPoint != null)
			onEnterCheckPoint(CheckPoint.LapEnd,0);
	}

	private void CamPoint (int point){
		if(onEnterCameraPoint != null)
			onEnterCameraPoint(point);
	}

	private void CounterStart(){
		if(onEnterCheckPoint != null)
			onEnterCheckPoint(CheckPoint.CounterStart,0);
	}

	private void EnterCorner(int val){
		if(onEnterCheckPoint != null)
			onEnterCheckPoint(CheckPoint.EnterCorner,val);
	}
	
	private void ExitCorner(){
		if(onEnterCheckPoint != null)
			onEnterCheckPoint(CheckPoint.ExitCorner,0);
	}

	private void EnterCantUp(){
		if(onEnterCheckPoint != null)
			onEnterCheckPoint(CheckPoint.EnterCantUp,0);
	}

	private void ExitCantUp(){
		if(onEnterCheckPoint != null)
			onEnterCheckPoint(CheckPoint.ExitCantUp,0);
	}

	private void EnterCantDown(){
		if(onEnterCheckPoint != null)
			onEnterCheckPoint(CheckPoint.EnterCantDown,0);
	}

	private void ExitCantDown(){
		if(onEnterCheckPoint != null)
			onEnterCheckPoint(CheckPoint.ExitCantDown,0);
	}

	private void SnapCorner(){
		if(onEnterCheckPoint != null)
			onEnterCheckPoint(CheckPoint.SnapCorner,0);
	}
}
