/*
 * Tracks one drag gesture frame by frame. The constructor seeds the running totals with the first
 * delta. Each AddFrameDelta call adds to the whole-drag sums and to a sliding window of recent
 * deltas with their Time.time stamps. The Retrieve methods derive averages, window sums and window
 * span from that shared state. Whole-drag figures count every frame since construction, while
 * window figures only see the retained samples.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Twitchy.Math
{
	public class DragAnalyser
	{
		private float startTime;
		/// <summary>
		/// Sum of per-frame lengths, i.e. path length, not the length of totalDelta: deltas (3,0)
		/// then (-3,0) give 6 while totalDelta is zero.
		/// </summary>
		private float totalMagnitude;
		private Vector2 totalDelta;
		private Vector2 lastDelta;

		private int sampleSize;
		private int frame;

		/// <summary>
		/// Holds one more entry than sampleDeltas, the first being the drag start time, so its
		/// first and last entries bound the window's span.
		/// </summary>
		private List<float> sampleStartTime = new List<float>();
		private List<Vector2> sampleDeltas = new List<Vector2>();

		public DragAnalyser(Vector2 _delta)
		{
			Constructor(_delta, 10);
		}

		public DragAnalyser(Vector2 _delta, int _sampleSize)
		{
			Constructor(_delta, _sampleSize);
		}

		public float StartTime
		{
			get { return startTime; }
		}

		public List<float> SampleStartTime
		{
			get { return sampleStartTime; }
		}

		public float TotalMagnitude
		{
			get { return totalMagnitude; }
		}

		public Vector2 TotalDelta
		{
			get { return totalDelta; }
		}

		public Vector2 LastDelta
		{
			get { return lastDelta; }
		}

		public List<Vector2> SampleDeltas
		{
			get { return sampleDeltas; }
		}

		public int SampleSize
		{
			get { return sampleSize; }
		}

		public int Frame
		{
			get { return frame; }
		}



		public void Constructor(Vector2 _delta, int _sampleSize)
		{
			totalDelta = _delta;
			totalMagnitude = Mathf.Sqrt(_delta.sqrMagnitude);
			startTime = Time.time;

			SampleStartTime.Add(Time.time);

			frame = 1;
			sampleSize = _sampleSize;
		}

		public void AddFrameDelta(Vector2 _frameDelta)
		{
			totalDelta.x += _frameDelta.x;
			totalDelta.y += _frameDelta.y;
			totalMagnitude += Mathf.Sqrt(_frameDelta.sqrMagnitude);

			lastDelta = _frameDelta;

			frame++;
			
			// Trims before adding, so the window holds up to sampleSize + 1 deltas; with the
			// default 10, eleven remain after the twelfth call.
			if (SampleDeltas.Count > SampleSize)
			{
				SampleDeltas.RemoveAt(0);
				SampleStartTime.RemoveAt(0);
			}

			SampleDeltas.Add(_frameDelta);
			SampleStartTime.Add(Time.time);
		}

		public Vector2 RetrieveAverageFrameDelta()
		{
			// frame counts the constructor's delta too: initial (2,0) plus one added (4,0) gives
			// frame 2 and average (3,0).
			Vector2 average = new Vector2()
			{
				x = totalDelta.x / frame,
				y = totalDelta.y / frame
			};

			return average;
		}

		public Vector2 RetrieveSampleTotalDelta()
		{
			Vector2 total = new Vector2(0f, 0f);

			foreach(Vector2 dragDelta in sampleDeltas)
			{
				total.x += dragDelta.x;
				total.y += dragDelta.y;
			}

			return total;
		}

		public Vector2 RetrieveSampleAverageDelta()
		{
			Vector2 average = new Vector2();
			Vector2 total = RetrieveSampleTotalDelta();

			// Divides by the configured SampleSize rather than the stored count: with SampleSize
			// 10 and two stored deltas of (4,0), this gives (0.8,0).
			average.x = total.x / SampleSize;
			average.y = total.y / SampleSize;

			return average;
		}

		public float RetrieveSampleTime()
		{
			return SampleStartTime[SampleStartTime.Count - 1] - SampleStartTime[0];
		}
	}
}
