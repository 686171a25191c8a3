using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds a car's 3D model (ModelCar) from its parts: each part's resource is loaded and mounted on
/// the model's parts of that type, and the part's data (bumper, shaft, wheel size) is set on them.
/// </summary>
public static class CarManager {

	public static void SetupPlayerCar(ModelCar car, string carId, Action<string> callback) {
		SetupRaceCar(car, GameDataManager.PlayerDataManager.GetRaceCarData(carId), callback);
	}

	public static void SetupPlayerCar(ModelCar car, Dictionary<string, string> carPartIdDict, Action<string> callback) {
		SetupRaceCar(car, GameDataManager.PlayerDataManager.GetRaceCarData(carPartIdDict), callback);
	}

	public static void SetupRaceCar(ModelCar car, Dictionary<string, object> carDict, Action<string> callback) {
		SetupRaceCar(car, GameDataManager.PartsDataManager.GetRaceCarData(carDict), callback);
	}

	/// <summary>
	/// Mounts the parts one type after another; a type the car has no part for is left as a dummy.
	/// The callback gets the car's name once every part is on.
	/// </summary>
	public static void SetupRaceCar(ModelCar car, RaceCarData carData, Action<string> callback) {
		EditablePartTypeEnum[] types = (EditablePartTypeEnum[])Enum.GetValues(typeof(EditablePartTypeEnum));
		SetupNextPart(car, carData, types, 0, () => {
			if (callback != null) callback(carData.Name);
		});
	}

	private static void SetupNextPart(ModelCar car, RaceCarData carData, EditablePartTypeEnum[] types, int idx, Action done) {
		if (idx >= types.Length) {
			done();
			return;
		}
		EditablePartTypeEnum type = types[idx];
		Action next = () => SetupNextPart(car, carData, types, idx + 1, done);
		PartsData part;
		if (!carData.partsDict.TryGetValue(type, out part) || part == null) {
			foreach (PartsID id in GetPartsIDs(type)) {
				car.GetPart(id).Unmount(car.DummyMaterial);
			}
			next();
		} else if (type == EditablePartTypeEnum.body) {
			BodyData body = (BodyData)part;
			SetBody(car, body.partsId, body.sticker, () => {
				car.SetBodyColor(body.color);
				next();
			});
		} else {
			SetParts(car, GetPartsIDs(type), part.partsId, next);
		}
	}

	public static void SetBody(ModelCar car, string id, string stickerId, Action callback) {
		Action<Parts3DRes> mount = (Parts3DRes res) => MountParts(car, GetPartsIDs(EditablePartTypeEnum.body), id, res, callback);
		if (string.IsNullOrEmpty(stickerId)) {
			ResourcesManager.LoadPartsResource(id, mount);
		} else {
			ResourcesManager.LoadPartsResource(id, ResourcesManager.GetStickerRes(id, stickerId).texture, mount);
		}
	}

	public static void SetChassis(ModelCar car, string id, Action callback) {
		SetParts(car, GetPartsIDs(EditablePartTypeEnum.chassis), id, callback);
	}

	public static void SetMotor(ModelCar car, string id, Action callback) {
		SetParts(car, GetPartsIDs(EditablePartTypeEnum.motor), id, callback);
	}

	public static void SetGearset(ModelCar car, string id, Action callback) {
		SetParts(car, GetPartsIDs(EditablePartTypeEnum.gearset), id, callback);
	}

	public static void SetWheel(ModelCar car, string id, Action callback) {
		SetParts(car, GetPartsIDs(EditablePartTypeEnum.wheel), id, callback);
	}

	public static void SetTire(ModelCar car, string id, Action callback) {
		SetParts(car, GetPartsIDs(EditablePartTypeEnum.tire), id, callback);
	}

	public static void SetFrontStay(ModelCar car, string id, Action callback) {
		SetParts(car, GetPartsIDs(EditablePartTypeEnum.frontstay), id, callback);
	}

	public static void SetMidStay(ModelCar car, string id, Action callback) {
		SetParts(car, GetPartsIDs(EditablePartTypeEnum.midstay), id, callback);
	}

	public static void SetRearStay(ModelCar car, string id, Action callback) {
		SetParts(car, GetPartsIDs(EditablePartTypeEnum.rearstay), id, callback);
	}

	public static void SetFrontRoller(ModelCar car, string id, Action callback) {
		SetParts(car, GetPartsIDs(EditablePartTypeEnum.frontroller), id, callback);
	}

	public static void SetMidRoller(ModelCar car, string id, Action callback) {
		SetParts(car, GetPartsIDs(EditablePartTypeEnum.midroller), id, callback);
	}

	public static void SetRearRoller(ModelCar car, string id, Action callback) {
		SetParts(car, GetPartsIDs(EditablePartTypeEnum.rearroller), id, callback);
	}

	/// <summary>
	/// Takes the parts of a type off, and the parts that sit on them (ModelCar.GetLinkedPartsType),
	/// telling the car of each type taken off along. A rear roller stays on a chassis with a rear
	/// bumper.
	/// </summary>
	public static void UnmountParts(ModelCar car, EditablePartTypeEnum type) {
		foreach (PartsID id in GetPartsIDs(type)) {
			car.GetPart(id).Unmount(car.DummyMaterial);
		}
		foreach (EditablePartTypeEnum linkedType in ModelCar.GetLinkedPartsType(type)) {
			if (linkedType == EditablePartTypeEnum.rearroller && ((ChassisParts)car.GetPart(PartsID.Chassis)).RearBumper) {
				continue;
			}
			UnmountParts(car, linkedType);
			if (car.onPartsUnmounted != null) {
				car.onPartsUnmounted(linkedType);
			}
		}
	}

	private static void SetParts(ModelCar car, PartsID[] ids, string id, Action callback) {
		ResourcesManager.LoadPartsResource(id, (Parts3DRes res) => MountParts(car, ids, id, res, callback));
	}

	private static void MountParts(ModelCar car, PartsID[] ids, string id, Parts3DRes res, Action callback) {
		Dictionary<string, object> data = GameDataManager.PartsDataManager.GetPartsDict(id);
		foreach (PartsID partId in ids) {
			Parts part = car.GetPart(partId);
			part.Mount(res);
			part.SetData(data);
		}
		if (callback != null) {
			callback();
		}
	}

	private static PartsID[] GetPartsIDs(EditablePartTypeEnum type) {
		switch (type) {
			case EditablePartTypeEnum.body: return new PartsID[] { PartsID.Body };
			case EditablePartTypeEnum.chassis: return new PartsID[] { PartsID.Chassis };
			case EditablePartTypeEnum.motor: return new PartsID[] { PartsID.Motor };
			case EditablePartTypeEnum.gearset: return new PartsID[] { PartsID.Gearset };
			case EditablePartTypeEnum.wheel: return new PartsID[] { PartsID.FLWheel, PartsID.FRWheel, PartsID.BLWheel, PartsID.BRWheel };
			case EditablePartTypeEnum.tire: return new PartsID[] { PartsID.FLTire, PartsID.FRTire, PartsID.BLTire, PartsID.BRTire };
			case EditablePartTypeEnum.frontstay: return new PartsID[] { PartsID.FrontStay };
			case EditablePartTypeEnum.midstay: return new PartsID[] { PartsID.MidStay };
			case EditablePartTypeEnum.rearstay: return new PartsID[] { PartsID.RearStay };
			case EditablePartTypeEnum.frontroller: return new PartsID[] { PartsID.FLRoller, PartsID.FRRoller };
			case EditablePartTypeEnum.midroller: return new PartsID[] { PartsID.MLRoller, PartsID.MRRoller };
			case EditablePartTypeEnum.rearroller: return new PartsID[] { PartsID.RLRoller, PartsID.RRRoller };
			default: return new PartsID[] { PartsID.LBattery, PartsID.RBattery };
		}
	}
}
