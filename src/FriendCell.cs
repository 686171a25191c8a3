/*
 * Friend list cell that adds a rank label and a pending state, whose change switches the pending
 * objects on or off.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendCell : FriendListPlayerCell
{
	#region CELL_STATE

	public enum State {Default, Pending}
	protected State currentState;
	public State CurrentState {
		get{ return currentState; }
		// Assigning the current value returns early, so ReportState runs only on a real change; a
		// new cell already holds Default.
		set{ if (value == currentState) {
				return;
			}
			currentState = value;
			ReportState ();
		}
	}

	#endregion

	#region VAR
	protected int rank;
	public int Rank {
		get{ return rank; }
		set{ rank = value; rankText.text = rank.ToString(); }
	}

	// for pending state
	[SerializeField] protected GameObject[] pendingUIGOAry;

	// for rank
	[SerializeField] protected Text rankText;
	#endregion

	#region UI
	protected void ReportState() 
	{
		switch (currentState) 
		{
		case State.Pending:
			foreach (GameObject go in pendingUIGOAry) 
			{
				go.SetActive (true);
			}
			break;

		default:
			foreach (GameObject go in pendingUIGOAry) 
			{
				go.SetActive (false);
			}
			break;
		}
	}
	#endregion

	#region DATA_SET

	public override void AcceptSetData (PlayerData _playerData)
	{
		base.AcceptSetData (_playerData);
		Rank = _playerData.Rank;
	}

	#endregion
}
