/*
 * Abstract base cell holding a numbered label and its RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class FriendListCell : MonoBehaviour
{
	#region VAR
	protected int cellNo;
	public int CellNo{ 
		get{ return cellNo; }
		set{ cellNo = value; 
			// Numbers below 100 are zero-padded to two digits, so 7 shows as 07.
			if (cellNo >= 100) {cellNoText.text = cellNo.ToString ();} else {cellNoText.text = cellNo.ToString ("D2");}
		}
	}

	// for cell tag
	[SerializeField] protected Text cellNoText;
	#endregion

	#region VAR
	[SerializeField] protected RectTransform rect;
	public RectTransform Rect{ get{ return rect; } }
	#endregion
}
