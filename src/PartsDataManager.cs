/*
 * Loads three JSON payloads (race settings, parts catalogue and mod data) through Initialize and
 * answers lookups on them. It covers level from experience, upgrade and mod costs, part type from
 * an id or a mount point, per-part catalogue data, and the material list for a mod.
 * CreatePartsData and GetRaceCarData turn player part and car dictionaries into typed PartsData
 * objects and a RaceCarData. Most collection accessors return null until Initialize has set its
 * flag, which happens before the three setup steps run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Twitchy.Game;
using GameSparks.Api.Requests;
using HutongGames.PlayMaker;
using Twitchy.Localization;
using Twitchy.UI;
using Twitchy;

public class PartsDataManager : MonoBehaviour {
	[SerializeField]
	AnimationCurve levelExpCurve;
    public AnimationCurve[] engineCurves; 
	/// <summary>
	/// levelData[i] holds the cumulative experience at which level i+1 begins.
	/// </summary>
	[SerializeField]
	private int[] levelData;
	/// <summary>
	/// upgradeCostTable[i] holds the upgrade cost read from the entry for level i+1.
	/// </summary>
	[SerializeField]
	private int[] upgradeCostTable;
	/// <summary>
	/// Chooses which entry of RaceFactorSetting the RaceStaticFactors property reads.
	/// </summary>
	[SerializeField]
	private string raceStaticKey = "DEFAULT";

	Dictionary<PartsType, List<string>> _partsListDict;
	Dictionary<string, Dictionary<string, object>> _partsDataDict;
	Dictionary<string, object> _modDataDict;
	Dictionary<string, object> _modMatDataDict;
	Dictionary<string, object> _matDataDict;
	Dictionary<string, object> _staticFactorDict;
	Dictionary<string, object> _bodyEditCost;
	Dictionary<string, object> _modCost;

	bool _initialized = false;
	public bool IsInitialized {
		get { return _initialized; }
	}

	/// <summary>
	/// Runs race data, then parts, then mods; each parser casts fixed top-level keys and fails on
	/// JSON that lacks them.
	/// </summary>
	public void Initialize(string partsData, string raceDataJson, string modJsonData) {
		_initialized = true;
		SetupRaceData(raceDataJson);
		SetupPartsData(partsData);
		SetupModData(modJsonData);
	}
	
	void SetupRaceData(string raceJson) {
		var data = MiniJsonTools.JsonToDictionary(raceJson);

		LoadLevelExpCurve((List<object>) data["PartsLevel"]);

		_staticFactorDict = (Dictionary<string, object>) data["RaceFactorSetting"];

		_bodyEditCost = (Dictionary<string, object>) data["BodyEditCost"];
		_modCost = (Dictionary<string, object>) data["ModCost"];

	}

	/// <summary>
	/// Entry i is level i+1. For example, entries with exp 0, 100 and 300 give the keys (0,1),
	/// (100,2) and (300,3).
	/// </summary>
	void LoadLevelExpCurve(List<object> tempLevel) {
		levelExpCurve = new AnimationCurve();
		levelData = new int[tempLevel.Count];
		upgradeCostTable = new int[tempLevel.Count];
		for (int i=0; i<tempLevel.Count; i++) {
			var ld = (Dictionary<string, object>) tempLevel[i];
			int level = i+1;
			int exp = Convert.ToInt32(ld["exp"]);
			levelData[i] = exp;
			levelExpCurve.AddKey(exp, level);

			int uc = Convert.ToInt32(ld["upgradeCost"]);
			upgradeCostTable[i] = uc;
		}
		AnimationCurveUtility.SetCurveLinear(levelExpCurve);
	}

	/// <summary>
	/// With levelData {0,100,300}, a currentExp of 150 evaluates to 2.5 and truncates to level 2.
	/// exp is then 150 - levelData[1] = 50, and maxExp is GetMaxExp(2) = 300 - 100 = 200.
	/// </summary>
	public void ExpToLevelData(int currentExp, out int level, out int exp, out int maxExp) {
		level = (int) levelExpCurve.Evaluate(currentExp);
		maxExp = GetMaxExp(level);
		if (level > 1) {
			exp = currentExp - levelData[level-1];
		} else {
			exp = currentExp;
		}
	}
	
	/// <summary>
	/// level must be at least 1, because levelData[level-1] is read. The result is the experience
	/// span of that level, and 0 for the last level or beyond (level 3 or more in the example
	/// above).
	/// </summary>
	public int GetMaxExp(int level) {
		if (level < levelData.Length) {
			return levelData[level] - levelData[level-1];
		} else {
			return 0;
		}
	}

	public RaceStaticFactors RaceStaticFactors {
		// Builds a new RaceStaticFactors on every read.
		get { return new RaceStaticFactors((Dictionary<string, object>) _staticFactorDict[raceStaticKey]); }
	}

	public Dictionary<string, object> BodyEditCost {
		get { return _bodyEditCost; }
	}

	public Dictionary<string, object> ModCost {
		get { return _modCost; }
	}

	/// <summary>
	/// ModCost is keyed "1", "2" and so on. count shifts by one and is capped at the entry count,
	/// so count 0 reads "1" and count 10 with three entries reads "3". grade picks a field such as
	/// "rank2".
	/// </summary>
	public int GetModCost(int count, int grade) {
		int realCount = count + 1;
		if (realCount > ModCost.Count) {
			realCount = ModCost.Count;
		}
		var data = (Dictionary<string, object>) ModCost[realCount.ToString()];
		var key = "rank" + grade;
		return Convert.ToInt32(data[key]);
	}

	/// <summary>
	/// Level 1 reads upgradeCostTable[0]. Levels of 0 or below, and levels equal to or above the
	/// table length, give 0.
	/// </summary>
	public int GetUpgradeCost (int level) {
		if (level < upgradeCostTable.Length && level > 0) {
			return upgradeCostTable[level - 1];
		} else {
			return 0;
		}
	}

	/// <summary>
	/// Get all EditablePartType enums exclude Battery type.
	/// </summary>
	public EditablePartTypeEnum[] GetEditablePartTypes () {
		// The remaining values keep the enum's order.
		var list = new List<EditablePartTypeEnum>((EditablePartTypeEnum[])Enum.GetValues(typeof(EditablePartTypeEnum)));
		list.Remove(EditablePartTypeEnum.battery);
		return list.ToArray();
	}

	/// <summary>
	/// Get names of all the EditablePartType enums exclude Battery type.
	/// </summary>
	public string [] GetEditablePartTypeNames() {
		var partNames = new List<string>(Enum.GetNames(typeof(EditablePartTypeEnum)));
		partNames.Remove("battery");
		return partNames.ToArray();
	}

	/// <summary>
	/// The type comes from the text before the first underscore, so an id like "m_01" maps to
	/// motor. An id with no underscore, or with an unknown prefix, maps to battery.
	/// </summary>
	public static PartsType GetPartsTypeByPartId(string partId) {
		int ident = partId.IndexOf('_');
		if (ident == -1) {
			return PartsType.battery;
		}
		string key = partId.Substring(0, ident);
		switch (key) {
			case "sh":
				return PartsType.body;

			case "c":
				return PartsType.chassis;

			case "m":
				return PartsType.motor;

			case "gr":
				return PartsType.gearset;

			case "wh":
				return PartsType.wheel;

			case "tr":
				return PartsType.tire;

			case "stf":
				return PartsType.frontstay;

			case "stm":
				return PartsType.midstay;

			case "str":
				return PartsType.rearstay;

			case "rr":
				return PartsType.roller;
			
			default:
				return PartsType.battery;
		}
	}

	/// <summary>
	/// Gets the type of the parts that can be mounted on mountPoint type.
	/// </summary>
	/// <returns>The parts type.</returns>
	/// <param name="mountType">Mount type.</param>
	public static PartsType GetPartsTypeInMountPoint(EditablePartTypeEnum mountType) {
		// All three roller mount points share the single roller type, and any unlisted value falls
		// back to body.
		switch (mountType) {
			case EditablePartTypeEnum.body:
				return PartsType.body;
				
			case EditablePartTypeEnum.chassis:
				return PartsType.chassis;
				
			case EditablePartTypeEnum.motor:
				return PartsType.motor;
				
			case EditablePartTypeEnum.gearset:
				return PartsType.gearset;
				
			case EditablePartTypeEnum.wheel:
				return PartsType.wheel;
				
			case EditablePartTypeEnum.tire:
				return PartsType.tire;
				
			case EditablePartTypeEnum.frontstay:
				return PartsType.frontstay;
				
			case EditablePartTypeEnum.midstay:
				return PartsType.midstay;
				
			case EditablePartTypeEnum.rearstay:
				return PartsType.rearstay;
				
			case EditablePartTypeEnum.frontroller:
			case EditablePartTypeEnum.midroller:
			case EditablePartTypeEnum.rearroller:
				return PartsType.roller;

			case EditablePartTypeEnum.battery:
				return PartsType.battery;
				
			default:
				return PartsType.body;
		}
	}

	/// <summary>
	/// A missing or empty partId gives null. The type comes from the lowercased "partType" field,
	/// not from the id prefix, and level figures are worked out from "exp" before the switch.
	/// Battery data is built only from the catalogue entry. GetPartsDict supplies an empty
	/// dictionary for unknown ids.
	/// </summary>
	public PartsData CreatePartsData(Dictionary<string, object> playerData) {
		var partId = (string) playerData ["partId"];
		if (string.IsNullOrEmpty(partId)) {
			return null;
		}
		int exp = Convert.ToInt32(playerData["exp"]);
		int resultLevel, currentExp, maxExp;
		
		ExpToLevelData(exp, out resultLevel, out currentExp, out maxExp);
		
		var pType = Util.ParseTo<PartsType> ((playerData ["partType"].ToString ()).ToLower ());
		
		switch (pType) {
			case PartsType.body:
				return new BodyData(resultLevel, currentExp, maxExp, playerData, GetPartsDict (partId));
			case PartsType.chassis:
				return new ChassisData(resultLevel, currentExp, maxExp, playerData, GetPartsDict(partId));
			case PartsType.motor:
				return new MotorData(resultLevel, currentExp, maxExp, playerData, GetPartsDict(partId));
			case PartsType.gearset:
				return new GearsetData(resultLevel, currentExp, maxExp, playerData, GetPartsDict(partId));
			case PartsType.wheel:
				return new WheelData(resultLevel, currentExp, maxExp, playerData, GetPartsDict(partId));
			case PartsType.tire:
				return new TireData(resultLevel, currentExp, maxExp, playerData, GetPartsDict (partId));
			case PartsType.battery:
				return new BatteryData(GetPartsDict(partId));
			case PartsType.frontstay:
				return new FrontStayData(resultLevel, currentExp, maxExp, playerData, GetPartsDict(partId));
			case PartsType.midstay:
				return new MidStayData(resultLevel, currentExp, maxExp, playerData, GetPartsDict(partId));
			case PartsType.rearstay:
				return new RearStayData(resultLevel, currentExp, maxExp, playerData, GetPartsDict(partId));
			case PartsType.roller:
				return new RollerData(resultLevel, currentExp, maxExp, playerData, GetPartsDict(partId));
			default:
				return new PartsData(resultLevel, currentExp, maxExp, playerData, GetPartsDict(partId));
		}
	}
	
	/// <summary>
	/// The keys "name" and "carId" fill Name and id. Any other key whose value is null or a string
	/// is skipped. The remaining keys are parsed as mount points, and a key that does not parse to
	/// a defined member is logged and skipped.
	/// </summary>
	public RaceCarData GetRaceCarData(Dictionary<string, object> carDict) {
		var result = new RaceCarData();	
		
		result.partsDict = new Dictionary<EditablePartTypeEnum, PartsData>();
		
		foreach (KeyValuePair<string, object> pair in carDict) {
			if (pair.Key == "name") {
				result.Name = (string)pair.Value;
				continue;
			} else if (pair.Key == "carId") {
				result.id = (string) pair.Value;
				continue;
			}

		    if (pair.Value == null) {
                continue;
            }
            if (pair.Value.IsType<string>()) {
                continue;
            }
			var playerData = (Dictionary<string, object>) pair.Value;

	        EditablePartTypeEnum partType = Util.ParseTo<EditablePartTypeEnum>(pair.Key, true);
	        if (Enum.IsDefined(typeof(EditablePartTypeEnum), partType)) {
                PartsData part = 	CreatePartsData(playerData);
	            if (part == null) {
                    continue;
                }
	            // CreatePartsData is called again here, so the stored part is a second object
	            // built from the same data as the one checked for null.
	            result.partsDict.Add(partType,CreatePartsData(playerData));
	        }
	        else {
                TwitchyDebug.LogError("undefined carPart in key " + pair.Key);
                continue;
	        }
		}
		
        // A car with no name takes the localized text keyed by its body part's partsId.
        if (string.IsNullOrEmpty(result.Name) && result.partsDict.ContainsKey(EditablePartTypeEnum.body)) {
            result.Name = TwitchyDynamicLocalizer.Get(result.partsDict[EditablePartTypeEnum.body].partsId);
        }

        return result;
    }
	
	/// <summary>
	/// Every PartsType name must exist as a top-level key. Each child key is a part id that is
	/// stored in one flat map and listed under its type; Dictionary.Add throws if the same id
	/// appears under two types.
	/// </summary>
	public void SetupPartsData(string jsonData) {
		_partsDataDict = new Dictionary<string, Dictionary<string, object>>();
		_partsListDict = new Dictionary<PartsType, List<string>>();
		var dataDict = (Dictionary<string, object>)MiniJSON.Json.Deserialize(jsonData);
		string[] typeKeys = Enum.GetNames(typeof(PartsType));
		foreach (string typeKey in typeKeys) {
			var keyList = new List<string>();

			var typeDict = (Dictionary<string, object>) dataDict[typeKey];
			foreach (KeyValuePair<string, object> pair in typeDict) {
				keyList.Add(pair.Key);
				_partsDataDict.Add(pair.Key, (Dictionary<string, object>) pair.Value);
			}
			
			_partsListDict.Add(Util.ParseTo<PartsType>(typeKey), keyList);
		}
	}

	public Dictionary<string, object> StaticFactorDict {
		get { return _staticFactorDict; }
	}




	/// <summary>
	/// This getter and the other collection getters below return null until Initialize has run.
	/// </summary>
	public Dictionary<string, Dictionary<string, object>> AllPartsDataDict
	{
		get {
			if (_initialized) {
				return _partsDataDict;
			}
			return null;
		}
	}

	public Dictionary<PartsType, List<string>> AllPartsListDict {
		get {
			if (_initialized) {
				return _partsListDict;
			}
			return null;
		}
	}

	public List<string> GetPartsList(PartsType type) {
		if (_initialized) {
			return _partsListDict[type];
		}
		return null;
	}

	/// <summary>
	/// Needs SetupPartsData to have run. Unknown ids get a new empty dictionary, so the part
	/// constructors always receive a non-null one.
	/// </summary>
	public Dictionary<string, object> GetPartsDict(string id) {
		if (_partsDataDict.ContainsKey(id)) {
			return _partsDataDict[id];
		} else {
			return new Dictionary<string, object>();
		}
	}

	void SetupModData(string modJsonData) {
		var dataDict = (Dictionary<string, object>)MiniJSON.Json.Deserialize(modJsonData);
		_modDataDict = (Dictionary<string, object>) dataDict["Mod"];
		_modMatDataDict = (Dictionary<string, object>) dataDict["ModMaterials"];
		_matDataDict = (Dictionary<string, object>) dataDict["Materials"];
	}

	public Dictionary<string, object> AllModDataDict {
		get {
			if (_initialized) {
				return _modDataDict;
			}
			return null;
		}
	}

	/// <summary>
	/// Returns null both before initialization and for a missing subType.
	/// </summary>
	public Dictionary<string, object> GetModData(string subType) {
		if (_initialized && _modDataDict.ContainsKey(subType)) {
			return (Dictionary<string, object>) _modDataDict[subType];
		}
		return null;
	}

	public Dictionary<string, object> AllModMaterialDict {
		get {
			if (_initialized) {
				return _modMatDataDict;
			}
			return null;
		}
	}

	public Dictionary<string, object> AllMaterialDataDict {
		get {
			if (_initialized) {
				return _matDataDict;
			}
			return null;
		}
	}

	/// <summary>
	/// A matId absent from Materials throws KeyNotFoundException instead of returning null.
	/// </summary>
	public Dictionary<string, object> GetMaterialData(string matId) {
		if (_initialized) {
			return (Dictionary<string, object>) _matDataDict[matId];
		}
		return null;
	}

	/// <summary>
	/// Looks for the one ModMaterials entry whose partType, modSlotType and rank match the part. No
	/// match, or more than one, gives null.
	/// </summary>
	public List<object> FindModMaterialList(PartsData partData, ModSlotType mType) {
		if (_modMatDataDict == null) {
			return null;
		}
		var pTypeStr = Enum.GetName(typeof(PartsType), partData.type);
		var mTypeStr = Enum.GetName(typeof(ModSlotType), mType);
		var query = from kvp in _modMatDataDict
			where (string) ((Dictionary<string, object>) kvp.Value)["partType"] == pTypeStr &&
				(string) ((Dictionary<string, object>) kvp.Value)["modSlotType"] == mTypeStr &&
					Convert.ToInt32(((Dictionary<string, object>) kvp.Value)["rank"]) == partData.grade 
			select kvp;
		
		var list = query.ToList();
		if (list == null || list.Count != 1) {
			return null;
		}

		var dict = (Dictionary<string, object>) list[0].Value;
		var result = new List<object>();

		var currentMod = string.Empty;
		var currentQty = 0;
		// A part that already carries a mod material gets it listed first, with quantity m0qty,
		// unless that quantity is 0.
		if (! string.IsNullOrEmpty(partData.modMatId)) {
			currentMod = partData.modMatId;
			currentQty = Convert.ToInt32(dict["m0qty"]);
			if(! string.IsNullOrEmpty(currentMod) && currentQty != 0) {
				var first = new Dictionary<string, object>();
				first["mat"] = currentMod;
				first["qty"] = currentQty;
				result.Add(first);
			}
		}
		
		var matlist = (List<object>) dict["matlist"];

		// A matlist entry for the current material is merged into entry 0, so current "x" with
		// m0qty 2 plus {x, 3} gives {x, 5}. Other entries with a non-zero quantity are appended as
		// their original dictionaries.
		foreach (var o in matlist) {
			var matDict = (Dictionary<string, object>) o;
			var matMaterialId = (string) matDict["mat"];
			var matQuantity = Convert.ToInt32(matDict["qty"]);
			if (matMaterialId == currentMod && currentQty != 0) {
				var obj = new Dictionary<string, object>();
				obj["mat"] = currentMod;
				obj["qty"] = currentQty + matQuantity;
				result[0] = obj;
			} else {
				if (matQuantity != 0) {
					result.Add(matDict);
				}
			}
		}
		return result;
	}

}
