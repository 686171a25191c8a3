using UnityEngine;

//*********************************************************************
namespace ListScrollerCollections
{
	//*********************************************************************
	// Where a list scroller's buttons fade: fully shown between the top and bottom areas, fading out across each
	// area toward its outer edge, hidden beyond. Its span, from the top area's top to the bottom area's bottom,
	// tells a looping list how many buttons it needs.
	public class ListScroller_VisibilityChangeArea : MonoBehaviour
	//*********************************************************************
	{
		[SerializeField] protected RatioSensor2D topArea;
		[SerializeField] protected RatioSensor2D bottomArea;

		public Vector2 GetTopAreaTopBoundary()
		{
			return topArea.TopRightWorldCorner;
		}

		public Vector2 GetBottomAreaBottomBoundary()
		{
			return bottomArea.BottomLeftWorldCorner;
		}

		public float RetrieveVisibilityRatioByHeight(float _yPos)
		{
			return RetrieveVisibilityRatio(topArea.RetrieveHeightWorldDistanceRatio(_yPos), bottomArea.RetrieveHeightWorldDistanceRatio(_yPos));
		}

		// For horizontal lists the top area is the right one and the bottom area the left one.
		public float RetrieveVisibilityRatioByWidth(float _xPos)
		{
			return RetrieveVisibilityRatio(topArea.RetrieveWidthWorldDistanceRatio(_xPos), bottomArea.RetrieveWidthWorldDistanceRatio(_xPos));
		}

		// Example: halfway up the top area the ratios are 0.5 and above 1, which gives 0.5.
		protected float RetrieveVisibilityRatio(float _topAreaRatio, float _bottomAreaRatio)
		{
			if(_topAreaRatio > 1f)
			{
				return 0f;
			}
			if(_topAreaRatio >= 0f)
			{
				return 1f - _topAreaRatio;
			}
			if(_bottomAreaRatio > 1f)
			{
				return 1f;
			}
			if(_bottomAreaRatio >= 0f)
			{
				return _bottomAreaRatio;
			}
			return 0f;
		}
	}
}
