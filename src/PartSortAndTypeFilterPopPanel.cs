/*
 * Popup with two button groups. Group 0 toggles part types in a multi-select filter, and group 1
 * picks one of five sort filters using the same mapping as the other-filter popup.
 * SetStartingState must run first, because it copies the given type list into partTypesFilter and
 * highlights both groups. Each type click toggles that type, rehighlights group 0 and raises
 * OnClickPartTypeFilterBtn with the list itself. The two static methods map type button indexes 0
 * to 9 to part types and back.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class PartSortAndTypeFilterPopPanel : PopPanel
{
	/// <summary>
	/// The same list object is passed to every OnClickPartTypeFilterBtn call, so a receiver that
	/// keeps it sees later toggles.
	/// </summary>
	private List<PartsType> partTypesFilter;
	public Action<List<PartsType>> OnClickPartTypeFilterBtn;
	public Action<OtherFilterEnum> OnClickOtherFilterBtn;



	protected void setSelectedPartTypesFilter(List<PartsType> _partTypesFilter)
	{
		// Each type becomes a button index, and types mapping to the same index collapse in the
		// set. Any type outside the ten, such as battery, lights button 9 together with wheel.
		HashSet <int> btnIdxSet = new HashSet<int>();
		for(int i = 0; i < _partTypesFilter.Count; i ++)
		{
			btnIdxSet.Add (ConvertPartTypeToPartTypeSubBtnIdx(_partTypesFilter [i]));
		}
		for(int i = 0; i < internalButtonAry[0].Btns.Count; i ++)
		{
			if(btnIdxSet.Contains(i))
			{
				internalButtonAry[0] [i].TwitchyChangerAry [0].CurrentStateIndex = 1;
			}
			else
			{
				internalButtonAry[0] [i].TwitchyChangerAry [0].CurrentStateIndex = 0;
			}
		}
	}
	public void changeSelectedOtherFilter (OtherFilterEnum _otherFilter)
	{
		// An unlisted filter lights button 0 of group 1.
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

		for (int i = 0; i < internalButtonAry[1].Btns.Count; i++) {
			if (i == btnIdx) {
				internalButtonAry [1] [i].TwitchyChangerAry [0].CurrentStateIndex = 1;
			} else {
				internalButtonAry [1] [i].TwitchyChangerAry [0].CurrentStateIndex = 0;
			}
		}
	}
	protected void handleOnClickPartTypeSubBtn(int _idx)
	{
		PartsType changedPartType = ConvertPartTypeSubBtnIdxToPartType (_idx);
		// With a filter of [motor], clicking button 1 removes motor and leaves the list empty;
		// clicking button 0 then appends gearset.
		if (partTypesFilter.Contains (changedPartType)) {
			partTypesFilter.Remove (changedPartType);
		}
		else {
			partTypesFilter.Add (changedPartType);
		}
		setSelectedPartTypesFilter (partTypesFilter);
		if (OnClickPartTypeFilterBtn != null) {
			OnClickPartTypeFilterBtn (partTypesFilter);
		}
	}



	// override methods.
	protected override void SetInternalBtns ()
	{
		internalButtonAry[0].onSubBtnClicked += handleOnClickPartTypeSubBtn;
		internalButtonAry[1].onSubBtnClicked += (int _idx) => {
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
	public void SetStartingState(List<PartsType> _partTypesFilter, OtherFilterEnum _otherFilter)
	{
		// Copied, so toggles here change only this list and not the one the caller passed in.
		partTypesFilter = new List<PartsType> (_partTypesFilter);
		setSelectedPartTypesFilter (partTypesFilter);
		changeSelectedOtherFilter (_otherFilter);
	}
	/// <summary>
	/// Indexes outside 0 to 9 fall back to wheel, the same as index 9.
	/// </summary>
	public static PartsType ConvertPartTypeSubBtnIdxToPartType(int _idx)
	{
		if (_idx == 0) {
			return PartsType.gearset;
		}
		else if (_idx == 1) {
			return PartsType.motor;
		}
		else if (_idx == 2) {
			return PartsType.rearstay;
		}
		else if (_idx == 3) {
			return PartsType.chassis;
		}
		else if (_idx == 4) {
			return PartsType.body;
		}
		else if (_idx == 5) {
			return PartsType.midstay;
		}
		else if (_idx == 6) {
			return PartsType.roller;
		}
		else if (_idx == 7) {
			return PartsType.tire;
		}
		else if (_idx == 8) {
			return PartsType.frontstay;
		}
		else if (_idx == 9) {
			return PartsType.wheel;
		}

        return PartsType.wheel;
	}
	/// <summary>
	/// Inverse of the method above; any type not listed, such as battery, returns 9.
	/// </summary>
	public static int ConvertPartTypeToPartTypeSubBtnIdx(PartsType _partsType)
	{
		if (_partsType == PartsType.gearset) {
			return 0;
		}
		else if (_partsType == PartsType.motor) {
			return 1;
		}
		else if (_partsType == PartsType.rearstay) {
			return 2;
		}
		else if (_partsType == PartsType.chassis) {
			return 3;
		}
		else if (_partsType == PartsType.body) {
			return 4;
		}
		else if (_partsType == PartsType.midstay) {
			return 5;
		}
		else if (_partsType == PartsType.roller) {
			return 6;
		}
		else if (_partsType == PartsType.tire) {
			return 7;
		}
		else if (_partsType == PartsType.frontstay) {
			return 8;
		}
		else if (_partsType == PartsType.wheel) {
			return 9;
		}
        return 9;
	}
}
