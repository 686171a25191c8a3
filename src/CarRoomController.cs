/*
 * A Unity singleton that owns one editable model car, its UI wrapper and a customizing room, moves
 * the main camera between the room's camera points, and holds static helpers for car data
 * dictionaries. The instance side needs CreateModelCarRoom to run first: it caches the main
 * camera's transform and builds the car that the part, selection and camera methods use without
 * null checks. The static helpers take dictionaries keyed by EditablePartTypeEnum names (from
 * Util.GetName) whose values are part ids. They check whether a part can be equipped, assemble a
 * starter car, test raceability, list missing parts and work out which dependent parts an unmount
 * also clears.
 */
using System;
using System.Collections.Generic;
using Twitchy;
using Twitchy.Localization;
using UnityEngine;

/// <summary>
/// Registers itself in Awake through EstablishTwitchySingleton, and the static factories and
/// SelectAndLookAtCarPart reach it through Instance, so one instance must be in the scene and awake
/// before those are used.
/// </summary>
public class CarRoomController : TwitchySingleton<CarRoomController>
{
    /// <summary>
    /// Prefab cloned by CreateModelCar; every model car built here comes from this one asset.
    /// </summary>
    [SerializeField]
    protected ModelCar prf_modelCar;
    /// <summary>
    /// Prefab cloned by CreateModelCarUIInterface and also handed to CarSelectList to build its
    /// cars.
    /// </summary>
    [SerializeField]
    protected ModelCarUIInterface prf_modelCarUIInterface;
    public CustomizingRoom prf_customizingRoom;
    [SerializeField]
    protected CarSelect3DWorld prf_carSelect3DWorld;
    [SerializeField]
    protected PvpWorld prf_pvpWorld;
    /// <summary>
    /// The transform that every look method moves; CreateModelCarRoom sets it from Camera.main, and
    /// LookToParts also calls Camera.main.ScreenToWorldPoint, so both should refer to the same
    /// camera.
    /// </summary>
    public Transform targetCamTransform;

    /// <summary>
    /// The single editable car. It stays null until CreateModelCarRoom runs, and SetCarPart,
    /// UnmountCarPart, SelectCarPart and LookToParts use it without checking.
    /// </summary>
    [SerializeField]
    protected ModelCar customModelCar;
    [SerializeField]
    protected ModelCarUIInterface customModelCarUIInterface;
    /// <summary>
    /// Not created by this class; every camera move and CreateCarSelectList read camera points from
    /// it, so it has to be set before those calls.
    /// </summary>
    [SerializeField]
    CustomizingRoom customRoom;
    /// <summary>
    /// Added once to the new car's local position in CreateModelCarRoom.
    /// </summary>
    [SerializeField]
    protected Vector3 modelCarInterfacePosDelta;

    public ModelCar CustomModelCar
    {
        get { return customModelCar; }
    }

    public ModelCarUIInterface CustomModelCarUIInterface
    {
        get { return customModelCarUIInterface; }
    }

    public CustomizingRoom CustomRoom
    {
        get { return customRoom; }
    }

    /// <summary>
    /// Hides the inherited Instance with a property that returns the base class's static instance
    /// field, which EstablishTwitchySingleton fills in Awake.
    /// </summary>
    new public static CarRoomController Instance
    {
        get { return TwitchySingleton<CarRoomController>.instance; }
    }

    void Awake()
    {
        EstablishTwitchySingleton(this);
    }

    /// <summary>
    /// Shows or hides the wrapper object. Before CreateModelCarRoom has run the wrapper is null and
    /// the call does nothing, the same as ShowCar and HideCar.
    /// </summary>
    public void SetCustomCarVisible(bool visible)
    {
        if (customModelCarUIInterface != null)
            customModelCarUIInterface.gameObject.SetActive(visible);
    }

    /// <summary>
    /// Builds the car only on the first call. Later calls just refresh the cached camera transform,
    /// so the method can be called each time the room opens.
    /// </summary>
    public void CreateModelCarRoom()
    {
        // Camera.main finds the camera tagged MainCamera, and the look methods later move this
        // transform directly.
        targetCamTransform = Camera.main.transform;

        if (customModelCar == null)
        {
            customModelCar = CreateModelCar();
            // The wrapper is bound to the car before the offset below is applied.
            customModelCarUIInterface = CreateModelCarUIInterface(customModelCar);
            // The offset is added, not assigned, so it moves the car from wherever it sits after
            // SetModelCar.
            customModelCar.transform.localPosition += modelCarInterfacePosDelta; // adjust model bottom to ground

            // Parented under the controller and placed at its origin. LookAt and LookAtFreely
            // reset it to zero again.
            customModelCarUIInterface.transform.SetParent(this.transform);
            customModelCarUIInterface.transform.localPosition = Vector3.zero;
            // Adds the car's game object to the Items list of the TwitchySimple360Rotation on the
            // wrapper's shadow. If that component is missing, GetComponent returns null and this
            // line throws.
            customModelCarUIInterface.CarShadow.GetComponent<Twitchy.Animation.TwitchySimple360Rotation>().Items.Add(customModelCar.gameObject);
        }
    }

    /// <summary>
    /// Forwards to the CarManager setter for the given slot. stickerId is only passed for body. A
    /// value not listed here does nothing, and _callback is then never called.
    /// </summary>
    public void SetCarPart(EditablePartTypeEnum _editablePartType, string partsId, string stickerId = "", System.Action _callback = null)
    {
        if (_editablePartType == EditablePartTypeEnum.body)
            CarManager.SetBody(customModelCar, partsId, stickerId, _callback);
        else if (_editablePartType == EditablePartTypeEnum.chassis)
            CarManager.SetChassis(customModelCar, partsId, _callback);
        else if (_editablePartType == EditablePartTypeEnum.motor)
            CarManager.SetMotor(customModelCar, partsId, _callback);
        else if (_editablePartType == EditablePartTypeEnum.gearset)
            CarManager.SetGearset(customModelCar, partsId, _callback);
        else if (_editablePartType == EditablePartTypeEnum.wheel)
            CarManager.SetWheel(customModelCar, partsId, _callback);
        else if (_editablePartType == EditablePartTypeEnum.tire)
            CarManager.SetTire(customModelCar, partsId, _callback);
        else if (_editablePartType == EditablePartTypeEnum.frontstay)
            CarManager.SetFrontStay(customModelCar, partsId, _callback);
        else if (_editablePartType == EditablePartTypeEnum.midstay)
            CarManager.SetMidStay(customModelCar, partsId, _callback);
        else if (_editablePartType == EditablePartTypeEnum.rearstay)
            CarManager.SetRearStay(customModelCar, partsId, _callback);
        else if (_editablePartType == EditablePartTypeEnum.frontroller)
            CarManager.SetFrontRoller(customModelCar, partsId, _callback);
        else if (_editablePartType == EditablePartTypeEnum.midroller)
            CarManager.SetMidRoller(customModelCar, partsId, _callback);
        else if (_editablePartType == EditablePartTypeEnum.rearroller)
            CarManager.SetRearRoller(customModelCar, partsId, _callback);
    }

    /// <summary>
    /// Hands the slot straight to CarManager. This method itself clears no dependent slots, unlike
    /// UnmountCarDataParts, which works on data dictionaries.
    /// </summary>
    public void UnmountCarPart(EditablePartTypeEnum _editablePartType)
    {
        CarManager.UnmountParts(customModelCar, _editablePartType);
    }

    /// <summary>
    /// SelectPart takes a first and a last PartsID; here Body and RRRoller are passed as the bounds
    /// for the whole car.
    /// </summary>
    public void SelelctAllCarPart()
    {
        if (customModelCar != null)
        {
            customModelCar.SelectPart(PartsID.Body, PartsID.RRRoller);

            customModelCar.HideEngine();
        }
    }

    public void DeselectAllCarPart()
    {
        if (customModelCar != null)
            customModelCar.DeselectParts();
    }

    /// <summary>
    /// A single part passes its id twice, and a group of parts passes its first and last ids, such
    /// as FLWheel to BRWheel. Unlike SetCarPart, an unlisted value throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public void SelectCarPart(EditablePartTypeEnum carPartsType)
    {
        ModelCar car = CustomModelCar;
        switch (carPartsType)
        {
            case EditablePartTypeEnum.body: car.SelectPart(PartsID.Body, PartsID.Body); break;
            case EditablePartTypeEnum.chassis: car.SelectPart(PartsID.Chassis, PartsID.Chassis); break;
            case EditablePartTypeEnum.motor: car.SelectPart(PartsID.Motor, PartsID.Motor); break;
            case EditablePartTypeEnum.gearset: car.SelectPart(PartsID.Gearset, PartsID.Gearset); break;
            case EditablePartTypeEnum.wheel: car.SelectPart(PartsID.FLWheel, PartsID.BRWheel); break;
            case EditablePartTypeEnum.tire: car.SelectPart(PartsID.FLTire, PartsID.BRTire); break;
            case EditablePartTypeEnum.frontstay: car.SelectPart(PartsID.FrontStay, PartsID.FrontStay); break;
            case EditablePartTypeEnum.midstay: car.SelectPart(PartsID.MidStay, PartsID.MidStay); break;
            case EditablePartTypeEnum.rearstay: car.SelectPart(PartsID.RearStay, PartsID.RearStay); break;
            case EditablePartTypeEnum.frontroller: car.SelectPart(PartsID.FLRoller, PartsID.FRRoller); break;
            case EditablePartTypeEnum.midroller: car.SelectPart(PartsID.MLRoller, PartsID.MRRoller); break;
            case EditablePartTypeEnum.rearroller: car.SelectPart(PartsID.RLRoller, PartsID.RRRoller); break;
            default: throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Starts the camera move first and then highlights the part. The default 0.5 second duration
    /// tweens, whereas LookToParts on its own snaps by default.
    /// </summary>
    public void SelectAndLookAtCarPart(EditablePartTypeEnum carPartsType, float _time = 0.5f, Vector2 _lookAtPixelPos = new Vector2())
    {
        Instance.LookToParts(carPartsType, _time, _lookAtPixelPos);
        SelectCarPart(carPartsType);
    }

    public ModelCar CreateModelCar()
    {
        ModelCar car = (ModelCar)Instantiate(prf_modelCar);


        return car;
    }

    /// <summary>
    /// The new wrapper is not parented or positioned here; CreateModelCarRoom and CarSelectList do
    /// that for their own copies.
    /// </summary>
    public ModelCarUIInterface CreateModelCarUIInterface(ModelCar _modelCar)
    {
        ModelCarUIInterface carInterface = (ModelCarUIInterface)Instantiate(prf_modelCarUIInterface);
        carInterface.SetModelCar(_modelCar);
        return carInterface;
    }

    public void DestroyCar(GameObject _car)
    {
        Destroy(_car);
    }

    /// <summary>
    /// Builds a selection list of numOfCar cars on a new root object placed at the room's local
    /// position. It passes the Select camera point's local pose, not its world pose.
    /// </summary>
    public CarSelectList CreateCarSelectList(int numOfCar)
    {
        GameObject temp = new GameObject("CarSelectList");
        // The new object has no parent, so this local position is also its world position.
        temp.transform.localPosition = customRoom.transform.localPosition;
        CarSelectList result = temp.AddComponent<CarSelectList>();

        Transform selectCameraPoint = customRoom.GetCameraPoint(CustomizingRoom.CameraPointID.Select);
        result.CreateCarListWithCameraPoint(numOfCar, prf_modelCarUIInterface, selectCameraPoint.localPosition,
                                            selectCameraPoint.localEulerAngles);
        return result;
    }

    public void ShowCar()
    {
        if (customModelCarUIInterface != null)
            customModelCarUIInterface.gameObject.SetActive(true);
    }

    public void HideCar()
    {
        if (customModelCarUIInterface != null)
            customModelCarUIInterface.gameObject.SetActive(false);
    }

    /// <summary>
    /// Computes a camera pose at the part's camera point, aimed so the part sits near a given
    /// screen pixel. The camera is moved there for a moment to take the reading, then put back, and
    /// finally snapped or tweened. The part used is the first in its group, such as FLWheel for
    /// wheels.
    /// </summary>
    public void LookToParts(EditablePartTypeEnum _id, float time = 0, Vector2 _lookAtPixelPos = new Vector2())
    {
        //在相机面板中找到对应的部件镜头点
        Transform lookToPointTrans = customRoom.GetPartsCameraPoint(_id);
        //从小车模型中找到相应的部件
        Transform partTrans = customModelCar.GetPart(ConvertEditablePartTypeNameToLookablePartID(_id)).CacheTransform;

        // A throwaway copy of the camera point is aimed and read instead of the real point, so the
        // room's camera point is never changed.
        Transform tempPoint = (Transform)Instantiate(lookToPointTrans);
        tempPoint.position = lookToPointTrans.position;
        tempPoint.eulerAngles = lookToPointTrans.eulerAngles;

        // The camera's pose is saved because the next lines borrow the real camera to measure from
        // the camera point's view.
        Vector3 temporaryCamPos = targetCamTransform.position;
        Vector3 temporaryCamEuler = targetCamTransform.eulerAngles;

        Vector3 modifiedLookAtPos = partTrans.position;
        targetCamTransform.position = lookToPointTrans.position;
        // Placing and aiming the camera at the part makes ScreenToWorldPoint below use that view.
        targetCamTransform.LookAt(partTrans.position);

        // The camera-to-part distance is used as the depth, so the pixel maps to a point in the
        // plane of the part.
        float distance = Vector3.Distance(targetCamTransform.position, partTrans.position);
        modifiedLookAtPos = Camera.main.ScreenToWorldPoint(new Vector3(_lookAtPixelPos.x, _lookAtPixelPos.y, distance));
        // Reflects the pixel's world point through the part: the result is 2·part − point. For
        // example, with the part at (0,0,0) and the pixel landing at (1,0,0), the aim becomes
        // (−1,0,0), which turns the view so the part shifts toward that pixel. The default pixel
        // (0,0) is the screen's bottom-left corner.
        modifiedLookAtPos = partTrans.position - (modifiedLookAtPos - partTrans.position);

        // The camera's pose is restored so this measurement causes no visible jump.
        targetCamTransform.position = temporaryCamPos;
        targetCamTransform.eulerAngles = temporaryCamEuler;

        tempPoint.LookAt(modifiedLookAtPos);
        Vector3 finalPos = tempPoint.position;
        // The copy's aimed world angles form the tween target.
        Vector3 finalEuler = tempPoint.eulerAngles;
        // Destroy is deferred, but the pose has already been copied, so removing the copy now does
        // not affect the result.
        Destroy(tempPoint.gameObject);

        // A zero duration snaps to the camera point's own pose, not to finalPos and finalEuler, so
        // the pixel offset only affects tweened moves.
        if (time == 0)
        {
            targetCamTransform.position = lookToPointTrans.position;
            targetCamTransform.eulerAngles = lookToPointTrans.eulerAngles;
        }
        else
        {
            // Running tweens on the camera are cancelled so an earlier move or rotate does not
            // fight the new ones.
            LeanTween.cancel(targetCamTransform.gameObject);

            LeanTween.move(targetCamTransform.gameObject, finalPos, time).setEase(LeanTweenType.easeInOutCirc);
            LeanTween.rotate(targetCamTransform.gameObject, finalEuler, time).setEase(LeanTweenType.easeInOutCirc);
        }
    }

    /// <summary>
    /// Casts the integer to CameraPointID without a range check, puts the car wrapper back at the
    /// origin and snaps through LookAtPoint.
    /// </summary>
    public void LookAt(int idx, float time = 0)
    {
        if (customModelCarUIInterface != null)
            customModelCarUIInterface.transform.localPosition = Vector3.zero;

        LookAtPoint((CustomizingRoom.CameraPointID)idx);
    }

    /// <summary>
    /// Resets the wrapper, cancels any camera tween, and then either snaps when time is zero or
    /// negative or tweens over time seconds. The point comes from GetCameraPointFreely instead of
    /// GetCameraPoint.
    /// </summary>
    public void LookAtFreely(CustomizingRoom.CameraPointID _camPointID, float time = 0)
    {
        if (customModelCarUIInterface != null)
            customModelCarUIInterface.transform.localPosition = Vector3.zero;

        LeanTween.cancel(targetCamTransform.gameObject);

        // The local named transform hides the component's own transform property within this
        // method.
        Transform transform = customRoom.GetCameraPointFreely(_camPointID);

        if (time <= 0)
        {
            targetCamTransform.position = transform.position;
            targetCamTransform.eulerAngles = transform.eulerAngles;
        }
        else
        {
            LeanTween.move(targetCamTransform.gameObject, transform.position, time).setEase(LeanTweenType.easeInOutCirc);
            LeanTween.rotate(targetCamTransform.gameObject, transform.eulerAngles, time).setEase(LeanTweenType.easeInOutCirc);
        }
    }

    /// <summary>
    /// Snaps straight to the named point. Unlike LookAtFreely, it calls no LeanTween.cancel, so a
    /// tween still running on the camera keeps updating it afterwards.
    /// </summary>
    public void LookAtPoint(CustomizingRoom.CameraPointID id)
    {
        Transform transform = customRoom.GetCameraPoint(id);

        targetCamTransform.position = transform.position;
        targetCamTransform.eulerAngles = transform.eulerAngles;
    }

    public void PreviewCar()
    {
        LookAtPoint(CustomizingRoom.CameraPointID.Preview);
    }

    public void LookAtFront()
    {
        LookAtPoint(CustomizingRoom.CameraPointID.FrontPoint);
    }

    public void LookAtBack()
    {
        LookAtPoint(CustomizingRoom.CameraPointID.BackPoint);
    }

    /// <summary>
    /// Uses the registered instance's prefab, so it needs the singleton to be awake even though it
    /// is a static method.
    /// </summary>
    public static CarSelect3DWorld AcceptCreateCarSelect3DWorld()
    {
        return (CarSelect3DWorld)Instantiate(Instance.prf_carSelect3DWorld);
    }

    /// <summary>
    /// Like the method above, this clones a prefab held by the registered instance.
    /// </summary>
    public static PvpWorld CreatePvpWorld()
    {
        return (PvpWorld)Instantiate(Instance.prf_pvpWorld);
    }

    //Convert mount partname to partname
    public static PartsType ConvertEditablePartTypeNameToPartType(EditablePartTypeEnum _name)
    {
        if (_name == EditablePartTypeEnum.frontroller || _name == EditablePartTypeEnum.midroller || _name == EditablePartTypeEnum.rearroller)
            return PartsType.roller;

        return (PartsType)Util.ParseTo<PartsType>(Util.GetName(_name));
    }

    /// <summary>
    /// Returns the first id of each group, matching the lower bound SelectCarPart uses. Any other
    /// value falls back to the first entry Enum.GetValues gives for PartsID, which is the lowest
    /// value.
    /// </summary>
    public static PartsID ConvertEditablePartTypeNameToLookablePartID(EditablePartTypeEnum _name)
    {
        PartsID[] ids = (PartsID[])Enum.GetValues(typeof(PartsID));

        if (_name == EditablePartTypeEnum.body) return PartsID.Body;
        if (_name == EditablePartTypeEnum.chassis) return PartsID.Chassis;
        if (_name == EditablePartTypeEnum.motor) return PartsID.Motor;
        if (_name == EditablePartTypeEnum.gearset) return PartsID.Gearset;
        if (_name == EditablePartTypeEnum.wheel) return PartsID.FLWheel;
        if (_name == EditablePartTypeEnum.tire) return PartsID.FLTire;
        if (_name == EditablePartTypeEnum.frontstay) return PartsID.FrontStay;
        if (_name == EditablePartTypeEnum.midstay) return PartsID.MidStay;
        if (_name == EditablePartTypeEnum.rearstay) return PartsID.RearStay;
        if (_name == EditablePartTypeEnum.frontroller) return PartsID.FLRoller;
        if (_name == EditablePartTypeEnum.midroller) return PartsID.MLRoller;
        if (_name == EditablePartTypeEnum.rearroller) return PartsID.RLRoller;

        return ids[0];
    }

    /// <summary>
    /// Decides whether a part fits the car described by _carParts and gives a localized reason when
    /// it does not. A null part returns false with an empty hint. Motors and gearsets need an
    /// equipped chassis with the same doubleShaft value. A rear stay needs a chassis with
    /// rearBumper. Every other part type is accepted.
    /// </summary>
    public static bool CheckPartEquiptable(PartsData _partChecked, Dictionary<string, string> _carParts, out string _unequiptableHint)
    {
        _unequiptableHint = string.Empty;

        if (_partChecked == null) return false;

        if (_partChecked is MotorData)
        {
            // The chassis key is read with the indexer, so _carParts must contain it.
            // CreateNewCarRandomData fills every slot name in advance, so there the key is always
            // found.
            ChassisData chassisData = (ChassisData)GameDataManager.PlayerDataManager.GetPartsData(_carParts[Util.GetName(EditablePartTypeEnum.chassis)]);
            MotorData motorData = (MotorData)_partChecked;
            if (chassisData == null)
            {
                // Each hint starts with a space, so callers can append it straight after other
                // text.
                _unequiptableHint = " " + string.Format(TwitchyDynamicLocalizer.Get("YOU_NEED_TO_EQUIP_FIRST"), TwitchyDynamicLocalizer.Get("CHASSIS"));
                return false;
            }
            else if (chassisData.doubleShaft != motorData.doubleShaft)
            {
                _unequiptableHint = " " + string.Format(TwitchyDynamicLocalizer.Get("DOUBLESHAFT_SUPPORT_NOT_SAME"), TwitchyDynamicLocalizer.Get("CHASSIS"));
                return false;
            }
            else return true;
        }

        if (_partChecked is GearsetData)
        {
            ChassisData chassisData = (ChassisData)GameDataManager.PlayerDataManager.GetPartsData(_carParts[Util.GetName(EditablePartTypeEnum.chassis)]);
            GearsetData gearsetData = (GearsetData)_partChecked;
            if (chassisData == null)
            {
                _unequiptableHint = " " + string.Format(TwitchyDynamicLocalizer.Get("YOU_NEED_TO_EQUIP_FIRST"), TwitchyDynamicLocalizer.Get("CHASSIS"));
                return false;
            }
            else if (chassisData.doubleShaft != gearsetData.doubleShaft)
            {
                _unequiptableHint = " " + string.Format(TwitchyDynamicLocalizer.Get("DOUBLESHAFT_SUPPORT_NOT_SAME"), TwitchyDynamicLocalizer.Get("CHASSIS"));
                return false;
            }
            else return true;
        }

        if (_partChecked is RearStayData)
        {
            ChassisData chassisData = (ChassisData)GameDataManager.PlayerDataManager.GetPartsData(_carParts[Util.GetName(EditablePartTypeEnum.chassis)]);
            RearStayData rearStayData = (RearStayData)_partChecked;
            if (chassisData == null)
            {
                _unequiptableHint = " " + string.Format(TwitchyDynamicLocalizer.Get("YOU_NEED_TO_EQUIP_FIRST"), TwitchyDynamicLocalizer.Get("CHASSIS"));
                return false;
            }
            else if (chassisData.rearBumper == false)
            {
                _unequiptableHint = " " + string.Format(TwitchyDynamicLocalizer.Get("DOES_NOT_SUPPORT"), TwitchyDynamicLocalizer.Get("CHASSIS"), TwitchyDynamicLocalizer.Get("REARSTAY"));
                return false;
            }
            else return true;
        }

        return true;
    }

    /// <summary>
    /// Builds hints for slots that cannot be edited yet, keyed by fixed integers. With no chassis,
    /// four keys get an "equip chassis first" hint. With a chassis that has no rearBumper, two of
    /// those keys instead get "does not support" hints naming the rear stay and rear roller. The
    /// key sets never overlap, so Add never meets a duplicate.
    /// </summary>
    public static void RetrieveUneditablePartType(Dictionary<string, string> carData, out Dictionary<int, string> _partsNotEditableHint)
    {
        _partsNotEditableHint = new Dictionary<int, string>();

        ChassisData chassisData = null;
        // Here the key is checked before reading, so a dictionary without a chassis entry counts
        // as having no chassis.
        if (carData.ContainsKey(Util.GetName(EditablePartTypeEnum.chassis)))
            chassisData = (ChassisData)GameDataManager.PlayerDataManager.GetPartsData(carData[Util.GetName(EditablePartTypeEnum.chassis)]);
        if (chassisData == null)
        {
            _partsNotEditableHint.Add(2, string.Format(TwitchyDynamicLocalizer.Get("YOU_NEED_TO_EQUIP_FIRST"), TwitchyDynamicLocalizer.Get("CHASSIS")));
            _partsNotEditableHint.Add(3, string.Format(TwitchyDynamicLocalizer.Get("YOU_NEED_TO_EQUIP_FIRST"), TwitchyDynamicLocalizer.Get("CHASSIS")));
            _partsNotEditableHint.Add(8, string.Format(TwitchyDynamicLocalizer.Get("YOU_NEED_TO_EQUIP_FIRST"), TwitchyDynamicLocalizer.Get("CHASSIS")));
            _partsNotEditableHint.Add(11, string.Format(TwitchyDynamicLocalizer.Get("YOU_NEED_TO_EQUIP_FIRST"), TwitchyDynamicLocalizer.Get("CHASSIS")));
        }
        else
        {
            if (chassisData.rearBumper == false)
            {
                _partsNotEditableHint.Add(8, string.Format(TwitchyDynamicLocalizer.Get("DOES_NOT_SUPPORT"), TwitchyDynamicLocalizer.Get("CHASSIS"), TwitchyDynamicLocalizer.Get("REARSTAY")));
                _partsNotEditableHint.Add(11, string.Format(TwitchyDynamicLocalizer.Get("DOES_NOT_SUPPORT"), TwitchyDynamicLocalizer.Get("CHASSIS"), TwitchyDynamicLocalizer.Get("REARROLLER")));
            }
        }

        MidStayData midstayData = null;
        if (carData.ContainsKey(Util.GetName(EditablePartTypeEnum.midstay)))
            midstayData = (MidStayData)GameDataManager.PlayerDataManager.GetPartsData(carData[Util.GetName(EditablePartTypeEnum.midstay)]);
        // A missing or unresolved mid stay adds one more key, which is not among those the chassis
        // branches add.
        if (midstayData == null)
        {
            _partsNotEditableHint.Add(10, string.Format(TwitchyDynamicLocalizer.Get("YOU_NEED_TO_EQUIP_FIRST"), TwitchyDynamicLocalizer.Get("MIDSTAY")));
        }

        WheelData wheelData = null;
        if (carData.ContainsKey(Util.GetName(EditablePartTypeEnum.wheel)))
            wheelData = (WheelData)GameDataManager.PlayerDataManager.GetPartsData(carData[Util.GetName(EditablePartTypeEnum.wheel)]);
    }

    /// <summary>
    /// Fills each part type with the first part in the player's list that is on no car and passes
    /// CheckPartEquiptable, so the choice follows list order rather than chance. If any required
    /// slot stays empty and _isTry is true, every chosen slot is set back to null. Otherwise the
    /// partial result is returned.
    /// </summary>
    public static Dictionary<string, string> CreateNewCarRandomData(bool _isTry = true)
    {
        string[] enumNames = Enum.GetNames(typeof(EditablePartTypeEnum));
        Dictionary<string, string> newCar = new Dictionary<string, string>();
        foreach (var name in enumNames)
        {
            // Every slot starts as null, and midroller and rearroller are never filled below.
            // Unlike CreateNewCarWithNoParts, there is no carId entry.
            newCar.Add(name, null);
        }
        newCar.Add("name", string.Empty);

        PartsType[] enumTypes = (PartsType[])Enum.GetValues(typeof(PartsType));
        for (int i = 0; i < enumTypes.Length; i++)
        {
            string dataID = null;

            // Battery is skipped everywhere in this method, both when choosing and when checking.
            if (enumTypes[i] == PartsType.battery)
                continue;

            List<string> list = GameDataManager.PlayerDataManager.GetPartsList(enumTypes[i]);
            for (int k = 0; k < list.Count; k++)
            {
                PartsData data = GameDataManager.PlayerDataManager.GetPartsData(list[k]);
                // A part with a carId is already on a car, so only free parts are considered.
                if (string.IsNullOrEmpty(data.carId))
                {
                    string unequiptableHint = string.Empty;
                    // Parts are checked against the slots chosen so far. For example, if the
                    // chassis slot is still null when a motor is checked, no motor passes and the
                    // motor slot stays null.
                    if (CheckPartEquiptable(data, newCar, out unequiptableHint))
                    {
                        dataID = data.id;
                        break;
                    }
                }
            }
            // All roller kinds share one PartsType, so a roller is placed only in the frontroller
            // slot. Other types are stored under their own PartsType name, which must match a slot
            // name.
            if (enumTypes[i] == PartsType.roller)
                newCar["frontroller"] = dataID;
            else
                newCar[Util.GetName(enumTypes[i])] = dataID;
        }

        //Check if there is parts missing
        bool creatNewEquiptDataSuccess = true;
        // The check stops at the first empty slot, since one gap is enough to mark the attempt as
        // failed.
        for (int i = 0; i < enumTypes.Length; i++)
        {
            if (enumTypes[i] == PartsType.battery)
                continue;
            if (enumTypes[i] == PartsType.roller)
            {
                if (string.IsNullOrEmpty(newCar["frontroller"]))
                {
                    creatNewEquiptDataSuccess = false;
                    break;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(newCar[Util.GetName(enumTypes[i])]))
                {
                    creatNewEquiptDataSuccess = false;
                    break;
                }
            }
        }

        //If it is try creation and failed
        if (_isTry && !creatNewEquiptDataSuccess)
        {
            // Only the slots this method chose are reset to null; the name entry keeps its empty
            // string.
            for (int i = 0; i < enumTypes.Length; i++)
            {
                if (enumTypes[i] == PartsType.battery)
                    continue;
                if (enumTypes[i] == PartsType.roller)
                    newCar["frontroller"] = null;
                else
                    newCar[Util.GetName(enumTypes[i])] = null;
            }
        }

        return newCar;
    }

    /// <summary>
    /// Every slot and the carId and name entries start as empty strings rather than null.
    /// </summary>
    public static Dictionary<string, string> CreateNewCarWithNoParts()
    {
        string[] enumNames = Enum.GetNames(typeof(EditablePartTypeEnum));
        Dictionary<string, string> newCarData = new Dictionary<string, string>();
        foreach (var name in enumNames)
        {
            newCarData.Add(name, string.Empty);
        }
        newCarData.Add("carId", string.Empty);
        newCarData.Add("name", string.Empty);

        return newCarData;
    }


    /// <summary>
    /// A car can race only if body, chassis, motor, gearset, wheel, tire and front roller are all
    /// present and non-empty, and at least one of midroller or rearroller is present. Because
    /// &amp;&amp; binds tighter than ||, the last two lines form one term that is true only when
    /// both of those rollers are missing. For example, an empty midroller with rearroller "r1"
    /// still passes. Stays are not required.
    /// </summary>
    public static bool CheckIsCarRaceable(Dictionary<string, string> _carParts)
    {
        if (_carParts.ContainsKey(Util.GetName(EditablePartTypeEnum.body)) == false || string.IsNullOrEmpty(_carParts[Util.GetName(EditablePartTypeEnum.body)]) ||
        _carParts.ContainsKey(Util.GetName(EditablePartTypeEnum.chassis)) == false || string.IsNullOrEmpty(_carParts[Util.GetName(EditablePartTypeEnum.chassis)]) ||
        _carParts.ContainsKey(Util.GetName(EditablePartTypeEnum.motor)) == false || string.IsNullOrEmpty(_carParts[Util.GetName(EditablePartTypeEnum.motor)]) ||
        _carParts.ContainsKey(Util.GetName(EditablePartTypeEnum.gearset)) == false || string.IsNullOrEmpty(_carParts[Util.GetName(EditablePartTypeEnum.gearset)]) ||
        _carParts.ContainsKey(Util.GetName(EditablePartTypeEnum.wheel)) == false || string.IsNullOrEmpty(_carParts[Util.GetName(EditablePartTypeEnum.wheel)]) ||
        _carParts.ContainsKey(Util.GetName(EditablePartTypeEnum.tire)) == false || string.IsNullOrEmpty(_carParts[Util.GetName(EditablePartTypeEnum.tire)]) ||
        _carParts.ContainsKey(Util.GetName(EditablePartTypeEnum.frontroller)) == false || string.IsNullOrEmpty(_carParts[Util.GetName(EditablePartTypeEnum.frontroller)]) ||
        (_carParts.ContainsKey(Util.GetName(EditablePartTypeEnum.midroller)) == false || string.IsNullOrEmpty(_carParts[Util.GetName(EditablePartTypeEnum.midroller)])) &&
        (_carParts.ContainsKey(Util.GetName(EditablePartTypeEnum.rearroller)) == false || string.IsNullOrEmpty(_carParts[Util.GetName(EditablePartTypeEnum.rearroller)])))
        {
            return false;
        }
        else return true;
    }

    /// <summary>
    /// Returns localized names of the missing required parts in a fixed order. Where either of two
    /// rollers would do, they are joined with the localized "OR" into one entry.
    /// </summary>
    public static List<string> GetMissingCoreParts(Dictionary<string, string> _carParts)
    {
        List<string> results = new List<string>();

        if (_carParts.ContainsKey(Util.GetName(EditablePartTypeEnum.body)) == false || string.IsNullOrEmpty(_carParts[Util.GetName(EditablePartTypeEnum.body)]))
            results.Add(TwitchyDynamicLocalizer.Get(Util.GetName(EditablePartTypeEnum.body)));

        // This flag is true exactly when the chassis is missing. The mid/rear roller choice then
        // cannot depend on the chassis, so both are listed as alternatives.
        bool isflexChassis = false;

        if (_carParts.ContainsKey(Util.GetName(EditablePartTypeEnum.chassis)) == false || string.IsNullOrEmpty(_carParts[Util.GetName(EditablePartTypeEnum.chassis)]))
        {
            results.Add(TwitchyDynamicLocalizer.Get(Util.GetName(EditablePartTypeEnum.chassis)));
            isflexChassis = true;
        }

        if (_carParts.ContainsKey(Util.GetName(EditablePartTypeEnum.motor)) == false || string.IsNullOrEmpty(_carParts[Util.GetName(EditablePartTypeEnum.motor)]))
            results.Add(TwitchyDynamicLocalizer.Get(Util.GetName(EditablePartTypeEnum.motor)));

        if (_carParts.ContainsKey(Util.GetName(EditablePartTypeEnum.gearset)) == false || string.IsNullOrEmpty(_carParts[Util.GetName(EditablePartTypeEnum.gearset)]))
            results.Add(TwitchyDynamicLocalizer.Get(Util.GetName(EditablePartTypeEnum.gearset)));

        if (_carParts.ContainsKey(Util.GetName(EditablePartTypeEnum.wheel)) == false || string.IsNullOrEmpty(_carParts[Util.GetName(EditablePartTypeEnum.wheel)]))
            results.Add(TwitchyDynamicLocalizer.Get(Util.GetName(EditablePartTypeEnum.wheel)));

        if (_carParts.ContainsKey(Util.GetName(EditablePartTypeEnum.tire)) == false || string.IsNullOrEmpty(_carParts[Util.GetName(EditablePartTypeEnum.tire)]))
            results.Add(TwitchyDynamicLocalizer.Get(Util.GetName(EditablePartTypeEnum.tire)));

        if (_carParts.ContainsKey(Util.GetName(EditablePartTypeEnum.frontroller)) == false || string.IsNullOrEmpty(_carParts[Util.GetName(EditablePartTypeEnum.frontroller)]))
            results.Add(TwitchyDynamicLocalizer.Get(Util.GetName(EditablePartTypeEnum.frontroller)));

        if (isflexChassis)
        {
            results.Add(TwitchyDynamicLocalizer.Get(Util.GetName(EditablePartTypeEnum.midroller)) + TwitchyDynamicLocalizer.Get("OR") + TwitchyDynamicLocalizer.Get(Util.GetName(EditablePartTypeEnum.rearroller)));
        }
        else
        {
            // This point is only reached when a chassis id is present. The id must resolve to
            // ChassisData, because the result is used without a null check.
            ChassisData chassis = (ChassisData)GameDataManager.PlayerDataManager.GetPartsData(_carParts[Util.GetName(EditablePartTypeEnum.chassis)]);

            // With a rear bumper, either roller is enough. Without one, only the midroller counts,
            // which is stricter than CheckIsCarRaceable, since that method accepts either roller
            // whatever the chassis.
            if (chassis.rearBumper)
            {
                bool _missedMidRoller = false;
                if (_carParts.ContainsKey(Util.GetName(EditablePartTypeEnum.midroller)) == false || string.IsNullOrEmpty(_carParts[Util.GetName(EditablePartTypeEnum.midroller)]))
                    _missedMidRoller = true;
                bool _missedRearRoller = false;
                if (_carParts.ContainsKey(Util.GetName(EditablePartTypeEnum.rearroller)) == false || string.IsNullOrEmpty(_carParts[Util.GetName(EditablePartTypeEnum.rearroller)]))
                    _missedRearRoller = true;

                if (_missedMidRoller && _missedRearRoller)
                    results.Add(TwitchyDynamicLocalizer.Get(Util.GetName(EditablePartTypeEnum.midroller)) + TwitchyDynamicLocalizer.Get("OR") + TwitchyDynamicLocalizer.Get(Util.GetName(EditablePartTypeEnum.rearroller)));
            }
            else
            {
                if (_carParts.ContainsKey(Util.GetName(EditablePartTypeEnum.midroller)) == false || string.IsNullOrEmpty(_carParts[Util.GetName(EditablePartTypeEnum.midroller)]))
                    results.Add(TwitchyDynamicLocalizer.Get(Util.GetName(EditablePartTypeEnum.midroller)));
            }
        }

        return results;
    }
    /// <summary>
    /// Sets a slot to null and cascades to the slots that depend on it. Removing the chassis also
    /// clears the motor and gearset, and removing the mid stay also clears the midroller.
    /// TypeUnmountRippleResult follows the same rules without changing anything, so the two must be
    /// changed together.
    /// </summary>
    public static void UnmountCarDataParts(Dictionary<string, string> carData, EditablePartTypeEnum mountType )
    {
        switch (mountType)
        {
            case EditablePartTypeEnum.body:
                carData[Util.GetName(EditablePartTypeEnum.body)] = null;
                break;

            case EditablePartTypeEnum.chassis:
                carData[Util.GetName(EditablePartTypeEnum.chassis)] = null;
                UnmountCarDataParts(carData, EditablePartTypeEnum.motor);
                UnmountCarDataParts(carData, EditablePartTypeEnum.gearset);

                break;

            case EditablePartTypeEnum.motor:
                carData[Util.GetName(EditablePartTypeEnum.motor)] = null;
                break;

            case EditablePartTypeEnum.gearset:
                carData[Util.GetName(EditablePartTypeEnum.gearset)] = null;
                break;

            case EditablePartTypeEnum.wheel:
                carData[Util.GetName(EditablePartTypeEnum.wheel)] = null;
                break;

            case EditablePartTypeEnum.tire:
                carData[Util.GetName(EditablePartTypeEnum.tire)] = null;
                break;

            case EditablePartTypeEnum.frontstay:
                carData[Util.GetName(EditablePartTypeEnum.frontstay)] = null;
                break;

            case EditablePartTypeEnum.midstay:
                carData[Util.GetName(EditablePartTypeEnum.midstay)] = null;
                UnmountCarDataParts(carData, EditablePartTypeEnum.midroller);
                break;

            case EditablePartTypeEnum.rearstay:
                carData[Util.GetName(EditablePartTypeEnum.rearstay)] = null;

                // The chassis key is read with the indexer, so it must exist. The rear roller is
                // cleared only if the chassis resolves and has no rearBumper; with a rear bumper
                // it stays.
                ChassisData chassisData = (ChassisData)GameDataManager.PlayerDataManager.GetPartsData(carData[Util.GetName(EditablePartTypeEnum.chassis)]);
                if (chassisData == null)
                    break;
                if (chassisData.rearBumper) break;

                UnmountCarDataParts(carData, EditablePartTypeEnum.rearroller);
                break;

            case EditablePartTypeEnum.frontroller:
                carData[Util.GetName(EditablePartTypeEnum.frontroller)] = null;
                break;

            case EditablePartTypeEnum.midroller:
                carData[Util.GetName(EditablePartTypeEnum.midroller)] = null;
                break;

            case EditablePartTypeEnum.rearroller:
                carData[Util.GetName(EditablePartTypeEnum.rearroller)] = null;
                break;
        }
    }

    /// <summary>
    /// Adds, in order, every slot an unmount of unmountType would clear, without changing carData.
    /// For example, chassis gives [chassis, motor, gearset], and rearstay on a chassis without
    /// rearBumper gives [rearstay, rearroller]. Entries are appended, so a list passed in with
    /// earlier entries can end up with duplicates.
    /// </summary>
    public static void TypeUnmountRippleResult(Dictionary<string, string> carData,EditablePartTypeEnum unmountType, ref List<EditablePartTypeEnum> allUnmountTypes )
    {
        switch (unmountType)
        {
            case EditablePartTypeEnum.body:
                allUnmountTypes.Add(EditablePartTypeEnum.body);
                break;

            case EditablePartTypeEnum.chassis:
                allUnmountTypes.Add(EditablePartTypeEnum.chassis);
                TypeUnmountRippleResult(carData, EditablePartTypeEnum.motor,ref allUnmountTypes);
                TypeUnmountRippleResult(carData, EditablePartTypeEnum.gearset, ref allUnmountTypes);
                break;
            
            case EditablePartTypeEnum.motor:
                allUnmountTypes.Add(EditablePartTypeEnum.motor);
                break;

            case EditablePartTypeEnum.gearset:
                allUnmountTypes.Add(EditablePartTypeEnum.gearset);
                break;

            case EditablePartTypeEnum.wheel:
                allUnmountTypes.Add(EditablePartTypeEnum.wheel);
                break;

            case EditablePartTypeEnum.tire:
                allUnmountTypes.Add(EditablePartTypeEnum.tire);
                break;

            case EditablePartTypeEnum.frontstay:
                allUnmountTypes.Add(EditablePartTypeEnum.frontstay);
                break;

            case EditablePartTypeEnum.midstay:
                allUnmountTypes.Add(EditablePartTypeEnum.midstay);
                TypeUnmountRippleResult(carData, EditablePartTypeEnum.midroller, ref allUnmountTypes);
                break;

            case EditablePartTypeEnum.rearstay:
                allUnmountTypes.Add(EditablePartTypeEnum.rearstay);

                // Uses the same chassis lookup and rearBumper rule as UnmountCarDataParts, so the
                // predicted list matches what that method clears.
                ChassisData chassisData = (ChassisData)GameDataManager.PlayerDataManager.GetPartsData(carData[Util.GetName(EditablePartTypeEnum.chassis)]);
                if (chassisData == null)
                    break;
                if (chassisData.rearBumper) break;
                
                TypeUnmountRippleResult(carData, EditablePartTypeEnum.rearroller, ref allUnmountTypes);
                break;


            case EditablePartTypeEnum.frontroller:
                allUnmountTypes.Add(EditablePartTypeEnum.frontroller);

                break;

            case EditablePartTypeEnum.midroller:
                allUnmountTypes.Add(EditablePartTypeEnum.midroller);


                break;

            case EditablePartTypeEnum.rearroller:
                allUnmountTypes.Add(EditablePartTypeEnum.rearroller);

                break;
        }
    }
}
