//*********************************************************************
namespace ListScrollerCollections
{
	//*********************************************************************
	// The data of a clone button, which a looping list adds to fill its visibility area: it shows what the data it
	// copies shows, and stands for it (clicks and focus report the copied button's index).
	public class ListScroller_CloneButtonData : ListScroller_ButtonData
	//*********************************************************************
	{
		protected ListScroller_ButtonData cloneOf;

		public ListScroller_ButtonData CloneOf { get { return cloneOf; }}

		public ListScroller_CloneButtonData(ListScroller_ButtonData _cloneOf) : base(_cloneOf.Text, _cloneOf.Sprite)
		{
			cloneOf = _cloneOf;
		}
	}
}
