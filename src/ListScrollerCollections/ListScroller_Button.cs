using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using Twitchy.UI;

//*********************************************************************
namespace ListScrollerCollections
{
	//*********************************************************************
	// A button of a list scroller, made from the template button: it shows its data (or, as a clone, the look of
	// the button it copies), is scaled and faded by the container as it moves, and is highlighted when focused.
	public class ListScroller_Button : TwitchyButton
	//*********************************************************************
	{
		[SerializeField] protected float atBackScale = 0.8f;
		[SerializeField] protected float atFrontScale = 1.0f;
		[SerializeField] protected List<Image> imgs = new List<Image>();
		[SerializeField] protected List<Text> txts = new List<Text>();

		protected ListScroller_ButtonData data;
		protected bool isClone;
		protected ListScroller_Button clonedFrom;
		protected float originalScale = 1.0f;
		protected float currentRequestedScale = 1.0f;

		// when the button is highlighted by the container
		public Delegate.GameObjectDelegate onHighlighted;

		public float AtBackScale { get { return atBackScale; }}
		public float AtFrontScale { get { return atFrontScale; }}
		public float OriginalScale { get { return originalScale; }}
		public List<Image> Imgs { get { return imgs; }}
		public List<Text> Txts { get { return txts; }}
		public ListScroller_ButtonData Data { get { return data; }}
		public bool IsClone { get { return isClone; }}
		public ListScroller_Button ClonedFrom { get { return clonedFrom; }}

		public float CurrentRequestedScale
		{
			get { return currentRequestedScale; }
			set
			{
				currentRequestedScale = value;
				transform.localScale = new Vector3(value, value, value);
			}
		}

		// Shows the data: its text in the first text, its picture (if any) in the first image.
		public void AcceptCreation(ListScroller_ButtonData _data)
		{
			data = _data;
			isClone = false;
			clonedFrom = null;
			originalScale = transform.localScale.x;

			if(txts.Count > 0)
			{
				txts[0].text = _data.Text;
			}

			if(imgs.Count > 0 && _data.Sprite != null)
			{
				imgs[0].sprite = _data.Sprite;
			}
		}

		// Takes the look of _button, texts and images alike, and stands for it.
		public void AcceptCreateAsClone(ListScroller_Button _button)
		{
			data = _button.Data;
			isClone = true;
			clonedFrom = _button;
			originalScale = transform.localScale.x;

			for(int i = 0; i < txts.Count && i < _button.Txts.Count; i++)
			{
				txts[i].text = _button.Txts[i].text;
			}

			for(int i = 0; i < imgs.Count && i < _button.Imgs.Count; i++)
			{
				imgs[i].sprite = _button.Imgs[i].sprite;
				imgs[i].enabled = _button.Imgs[i].enabled;
			}
		}

		// 1 shows the button fully and 0 hides it: the alpha of its images and texts follows the ratio.
		public void AcceptSetVisibilityRatio(float _ratio)
		{
			float alpha = Mathf.Clamp01(_ratio);

			foreach(Image img in imgs)
			{
				Color color = img.color;
				color.a = alpha;
				img.color = color;
			}

			foreach(Text txt in txts)
			{
				Color color = txt.color;
				color.a = alpha;
				txt.color = color;
			}
		}

		// A highlighted button shows state 1 of its changers and animations, any other state 0.
		public void Highlight(bool _isHighlighted)
		{
			SetState(_isHighlighted ? 1 : 0, true);

			if(_isHighlighted)
			{
				Delegate.SafeCall(onHighlighted, gameObject);
			}
		}
	}
}
