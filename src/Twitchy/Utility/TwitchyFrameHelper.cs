/*
 * Defers a callback until the game runs at or above a target frame rate, giving up after a set
 * number of frames, so the callback runs once in either case. The first TwitchyFrameHelper to be
 * enabled becomes the shared Instance.
 */
using System.Collections;
using UnityEngine;

namespace Twitchy.Utility
{
	public class TwitchyFrameHelper : TwitchyObject
	{
		//Members:::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::/
		//Variables::/
		[SerializeField] protected bool isEnabled = true;
		[SerializeField] protected float smoothFPS = 15f;
		[SerializeField] protected int frameTriesNum = 5;
		protected static TwitchyFrameHelper instance = null;
		
		
		//Properties:::::::/
		public static TwitchyFrameHelper Instance
		{
			get
			{
				return instance;
			}
		}
		
		//Functions:::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::/
		//Unity Defined Functions:::::::/
		void OnEnable()
		{
			if (instance == null)
			{
				instance = this;
			}
		}
		
		// Use this for initialization
		void Start()
		{
			
		}
		
		// Update is called once per frame
		void Update()
		{

		}
		
		//Custom Defined Functions:::::::/
		protected IEnumerator FPSWait(float _aboveFPS, int _frameTriesNum, Delegate.VoidDelegate _callee)
		{
			// Skips one frame first, then checks up to _frameTriesNum frames. For example, with a
			// 15 FPS target, a 0.05 s frame (20 FPS) runs the callback at once. With zero tries,
			// the callback runs after that single skipped frame.
			yield return null;
			for (int i = 0; i < _frameTriesNum; i++)
			{
				if (1f / Time.deltaTime >= _aboveFPS)
				{
					_callee();
					yield break;
				}
				yield return null;
			}
			
			_callee();
		}
		
		public void AcceptRun(float _aboveFPS, int _frameTriesNum, Delegate.VoidDelegate _callee)
		{
			if (isEnabled == true)
			{
				StartCoroutine(FPSWait(_aboveFPS, _frameTriesNum, _callee));
			}
			else
			{
				// When disabled, the callback runs synchronously inside this call.
				_callee();
			}
		}
		
		public void AcceptRun(Delegate.VoidDelegate _callee)
		{
			AcceptRun(smoothFPS, frameTriesNum, _callee);
		}
	}
}
