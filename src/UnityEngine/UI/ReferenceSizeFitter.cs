/*
 * Resizes its own RectTransform to another rect's minimum or preferred layout size plus padding,
 * separately for each axis. It follows ContentSizeFitter's pattern. The layout system calls
 * SetLayoutHorizontal and then SetLayoutVertical. Each call locks the axis's anchor and size
 * against manual edits through the tracker, collapses the anchors, and writes the size. Enabling
 * it, changing a fit mode, or a change in its own dimensions queues a layout rebuild.
 */
using System;

using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[ExecuteInEditMode]
	[RequireComponent(typeof(RectTransform))]
	[AddComponentMenu("Layout/Reference Size Fitter", 901)]
	public class ReferenceSizeFitter : UIBehaviour, ILayoutController, ILayoutSelfController
	{
		// For sizing of this rect transform
		[SerializeField] protected RectTransform refRectTransform;
		[SerializeField] protected RectOffset padding;
		
		[SerializeField] protected FitMode m_VerticalFit;
		[SerializeField] protected FitMode m_HorizontalFit;
		
		[NonSerialized]
		private RectTransform m_Rect;

		private DrivenRectTransformTracker m_Tracker;

		protected ReferenceSizeFitter() {}

		public FitMode horizontalFit { get { return m_HorizontalFit; } set { if (SetStruct(ref m_HorizontalFit, value)) SetDirty(); } }

		private RectTransform rectTransform { get { if (m_Rect == null) m_Rect = GetComponent<RectTransform>(); return m_Rect; } }

		public FitMode verticalFit { get { return m_VerticalFit; } set { if (SetStruct(ref m_VerticalFit, value)) SetDirty(); } }

		protected override void OnDisable()
		{
			// Releasing the tracker frees the driven anchor and size properties again, and the
			// rebuild lets other layout settle without this fitter.
			m_Tracker.Clear();
			LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
			base.OnDisable();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetDirty();
		}

		protected override void OnRectTransformDimensionsChange()
		{
			SetDirty();
		}

		protected void SetDirty()
		{
			// No rebuild is queued while inactive; OnEnable queues one when it becomes active.
			if (!IsActive())
				return;

			LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
		}

		private void HandleSelfFittingAlongAxis(int axis)
		{
			FitMode fitting = (axis == 0 ? m_HorizontalFit : m_VerticalFit);
			if (fitting == FitMode.Unconstrained)
			{
				return;
			}

			// Marks this axis's anchor max and size as driven so the editor shows them as
			// controlled by this component.
			m_Tracker.Add(this, rectTransform, (axis == 0 ? DrivenTransformProperties.AnchorMaxX : DrivenTransformProperties.AnchorMaxY) | (axis == 0 ? DrivenTransformProperties.SizeDeltaX : DrivenTransformProperties.SizeDeltaY));

			Vector2 anchorMax = rectTransform.anchorMax;
			// Matching anchorMax to anchorMin on the axis makes sizeDelta equal the actual size
			// there.
			anchorMax[axis] = rectTransform.anchorMin[axis];
			rectTransform.anchorMax = anchorMax;

			// Set size to min or preferred size
			Vector2 sizeDelta = rectTransform.sizeDelta;
			if (fitting == FitMode.MinSize)
			{
				// RectOffset.horizontal is left plus right, and vertical is top plus bottom.
				sizeDelta[axis] = LayoutUtility.GetMinSize(refRectTransform, axis) + (axis == 0 ? padding.horizontal : padding.vertical);
			}
			else
			{
				sizeDelta[axis] = LayoutUtility.GetPreferredSize(refRectTransform, axis) + (axis == 0 ? padding.horizontal : padding.vertical);
			}
			rectTransform.sizeDelta = sizeDelta;

			if (axis == 0)
				rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rectTransform.sizeDelta.x);
			else
				rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rectTransform.sizeDelta.y);
		}

		public void SetLayoutHorizontal()
		{
			// The tracker is cleared only here because the horizontal pass runs before the
			// vertical one, so the vertical pass adds to the same set.
			m_Tracker.Clear();

			HandleSelfFittingAlongAxis(0);
		}

		public void SetLayoutVertical()
		{
			HandleSelfFittingAlongAxis(1);
		}

		public enum FitMode
		{
			Unconstrained,
			MinSize,
			PreferredSize,
		}

		/// <summary>
		/// static bool Helper to set a struct and return if changed.
		/// </summary>
		/// <returns><c>true</c>, if struct was set, <c>false</c> otherwise.</returns>
		/// <param name="currentValue">Current value.</param>
		/// <param name="newValue">New value.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct
		{
			// Returning false for an unchanged value lets the fit-mode setters skip a needless
			// rebuild.
			if (currentValue.Equals(newValue))
			{
				return false;
			}

			currentValue = newValue;
			return true;
		}
	}
}
