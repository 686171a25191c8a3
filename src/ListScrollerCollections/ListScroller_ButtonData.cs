using UnityEngine;

//*********************************************************************
namespace ListScrollerCollections
{
	//*********************************************************************
	// What one button of a list shows: its text and, if given, its picture.
	public class ListScroller_ButtonData
	//*********************************************************************
	{
		protected string text;
		protected Sprite sprite;

		public string Text { get { return text; }}
		public Sprite Sprite { get { return sprite; }}

		public ListScroller_ButtonData(string _text)
		{
			text = _text;
		}

		public ListScroller_ButtonData(string _text, Sprite _sprite)
		{
			text = _text;
			sprite = _sprite;
		}
	}
}
