/*
 * Popup with one button group for the non-type sort filter, where buttons 0 to 4 stand for level,
 * type, rare, mod_level and receive_time. A click highlights the chosen button and then raises
 * OnClickOtherFilterBtn with the filter; SetStartingState only highlights.
 */
using System;

public class PartOtherFilterPopPanel : PopPanel
{
	public Action<OtherFilterEnum> OnClickOtherFilterBtn;



	public void changeSelectedOtherFilter (OtherFilterEnum _otherFilter)
	{
		// A filter not among the five falls back to button 0.
		int btnIdx = 0;
		if (_otherFilter == OtherFilterEnum.level) {
			btnIdx = 0;
		}
		else if (_otherFilter == OtherFilterEnum.type) {
			btnIdx = 1;
		}
		else if (_otherFilter == OtherFilterEnum.rare) {
			btnIdx = 2;
		}
		else if (_otherFilter == OtherFilterEnum.mod_level) {
			btnIdx = 3;
		}
		else if (_otherFilter == OtherFilterEnum.receive_time) {
			btnIdx = 4;
		}

		for (int i = 0; i < internalButtonAry[0].Btns.Count; i++) {
			if (i == btnIdx) {
				internalButtonAry [0] [i].TwitchyChangerAry [0].CurrentStateIndex = 1;
			} else {
				internalButtonAry [0] [i].TwitchyChangerAry [0].CurrentStateIndex = 0;
			}
		}
	}



	// override methods.
	protected override void SetInternalBtns ()
	{
		// The event field is read when a button is clicked, so it may be assigned after this runs.
		internalButtonAry[0].onSubBtnClicked += (int _idx) => {
			// An index outside 0 to 4 falls back to level, and the highlight and the event both
			// use that value.
			OtherFilterEnum changedOtherFilter = OtherFilterEnum.level;
			if (_idx == 0) {
				changedOtherFilter = OtherFilterEnum.level;
			} else if (_idx == 1) {
				changedOtherFilter = OtherFilterEnum.type;
			} else if (_idx == 2) {
				changedOtherFilter = OtherFilterEnum.rare;
			} else if (_idx == 3) {
				changedOtherFilter = OtherFilterEnum.mod_level;
			} else if (_idx == 4) {
				changedOtherFilter = OtherFilterEnum.receive_time;
			}
			changeSelectedOtherFilter (changedOtherFilter);
			if (OnClickOtherFilterBtn != null) {
				OnClickOtherFilterBtn (changedOtherFilter);
			}
		};
		base.SetInternalBtns ();
	}



	// public methods.
	public void SetStartingState(OtherFilterEnum _otherFilter)
	{
		changeSelectedOtherFilter (_otherFilter);
	}
}
