using UnityEngine;
using UnityEngine.UI;

namespace Twitchy.UI
{
	/// <summary>
	/// Shows a picture inside the frame's rectangle, as large as fits without changing the picture's proportions.
	/// </summary>
	public class TwitchyPhotoFrame : MonoBehaviour
	{
		[SerializeField]
		protected RectTransform frame;

		[SerializeField]
		protected Image photo;

		public void FrameSprite(Sprite _sprite)
		{
			photo.sprite = _sprite;

			RectTransform area = frame != null ? frame : (RectTransform)transform;
			Vector2 areaSize = area.rect.size;
			Vector2 spriteSize = _sprite != null ? _sprite.rect.size : Vector2.zero;

			if (spriteSize.x <= 0f || spriteSize.y <= 0f)
			{
				return;
			}

			// For example a 200x100 picture in a 100x100 frame is shown at 100x50.
			float scale = Mathf.Min(areaSize.x / spriteSize.x, areaSize.y / spriteSize.y);
			photo.rectTransform.sizeDelta = spriteSize * scale;
		}
	}
}
