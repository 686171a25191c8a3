/*
 * A pop-up filter panel whose first internal button group has one toggle button per part type.
 * SetStartingState copies the initial selection and displays it. Each sub-button click then
 * toggles its part type in the list, redraws every button's state, and passes the list to
 * OnClickPartTypeFilterBtn. The two static methods translate between button index and part type.
 */
using System.Collections.Generic;
using System.Linq;

public class PartTypeFilterPopPanel : PopPanel {
	/// <summary>
	/// Null until SetStartingState runs, which must happen before any sub-button click.
	/// </summary>
	private List<PartsType> partTypesFilter;
	public System.Action<List<PartsType>> OnClickPartTypeFilterBtn;

	/// <summary>
	/// For [motor, tire], the indexes {1, 7} are collected, so buttons 1 and 7 get state 1 and
	/// every other button gets state 0.
	/// </summary>
	protected void setSelectedPartTypesFilter(List<PartsType> _partTypesFilter) {
		HashSet <int> hashPartTypesIdx = new HashSet<int>();
		for (int i = 0; i < _partTypesFilter.Count; ++i) {
			hashPartTypesIdx.Add(ConvertPartTypeToPartTypeSubBtnIdx(_partTypesFilter[i]));	
		}
		
		for (int i = 0; i < internalButtonAry[0].Btns.Count; ++i) {
			if (hashPartTypesIdx.Contains(i)) {
				internalButtonAry[0][i].TwitchyChangerAry[0]
					.CurrentStateIndex = 1;				
			} else {
				internalButtonAry[0][i].TwitchyChangerAry[0]
					.CurrentStateIndex = 0;
			}
		}	
	}
	
	protected void handleOnClickPartTypeSubBtn(int _idx) {
		PartsType partsType = ConvertPartTypeSubBtnIdxToPartType(_idx);
		if(partTypesFilter.Contains(partsType)) {
			partTypesFilter.Remove(partsType);
		}
		else {
			partTypesFilter.Add(partsType);
		}
		
		setSelectedPartTypesFilter(partTypesFilter);
		if(OnClickPartTypeFilterBtn != null) {
			// The listener receives the panel's own list, not a copy.
			OnClickPartTypeFilterBtn(partTypesFilter);
		}
	}

	protected override void SetInternalBtns() {
		// The handler is attached before the base setup runs.
		internalButtonAry[0].onSubBtnClicked += handleOnClickPartTypeSubBtn;
		
		base.SetInternalBtns();
	}	

	public void SetStartingState(List<PartsType> _partTypesFilter) {
		// Copied so that toggling does not change the caller's list.
		partTypesFilter = new List<PartsType>(_partTypesFilter);
		
		setSelectedPartTypesFilter(partTypesFilter);
	}

	public static PartsType ConvertPartTypeSubBtnIdxToPartType(int _idx) {
		if(_idx == 0) {
			return PartsType.gearset;
		}
		else if(_idx == 1) {
			return PartsType.motor;
		}
		else if(_idx == 2) {
			return PartsType.rearstay;
		}
		else if(_idx == 3) {
			return PartsType.chassis;
		}
		else if(_idx == 4) {
			return PartsType.body;
		}
		else if(_idx == 5) {
			return PartsType.midstay;
		}
		else if(_idx == 6) {
			return PartsType.roller;
		}
		else if(_idx == 7) {
			return PartsType.tire;
		}
		else if(_idx == 8) {
			return PartsType.frontstay;
		}
		else if(_idx == 9) {
			return PartsType.wheel;
		}
		else {
			return PartsType.wheel;
		}
	}
	
	public static int ConvertPartTypeToPartTypeSubBtnIdx(PartsType _partsType) {
		if(_partsType == PartsType.gearset) {
			return 0;
		}
		else if(_partsType == PartsType.motor) {
			return 1;
		}
		else if(_partsType == PartsType.rearstay) {
			return 2;
		}
		else if(_partsType == PartsType.chassis) {
			return 3;
		}
		else if(_partsType == PartsType.body) {
			return 4;
		}
		else if(_partsType == PartsType.midstay) {
			return 5;
		}
		else if(_partsType == PartsType.roller) {
			return 6;
		}
		else if(_partsType == PartsType.tire) {
			return 7;
		}
		else if(_partsType == PartsType.frontstay) {
			return 8;
		}
		else if(_partsType == PartsType.wheel) {
			return 9;
		}
		else {
			return 9;
		}
	}	
}
