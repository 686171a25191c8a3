using System;
using System.Collections.Generic;
using Xunit;

/// <summary>
/// Rules the car edit, inventory and race menu screens rest on, run through the game's own code
/// without a prefab.
/// </summary>
public class ScreenRuleTests
{
    /// <summary>Reaches RaceMenuGroupAction's protected ordering of acts and events.</summary>
    class RaceGroupOrder : RaceMenuGroupAction
    {
        /// <summary>
        /// Wraps the protected extractRaceGroupDataOrder: it returns the order and passes the
        /// unordered count out.
        /// </summary>
        public string[] Extract(Dictionary<string, object> _groupData, out int _noOrderNum)
        {
            string[] order;
            extractRaceGroupDataOrder(_groupData, out order, out _noOrderNum);
            return order;
        }
    }

    static PartsData Part(string id, PartsType type, string carId)
    {
        PartsData part = new PartsData();
        part.id = id;
        part.type = type;
        part.carId = carId;
        return part;
    }

    static Dictionary<string, string> Car(params string[] slotAndPart)
    {
        Dictionary<string, string> car = new Dictionary<string, string>();
        // Arguments come in slot, part pairs. An odd count throws IndexOutOfRangeException on the
        // last slot, and a repeated slot keeps its last part.
        for (int i = 0; i < slotAndPart.Length; i += 2)
            car[slotAndPart[i]] = slotAndPart[i + 1];
        return car;
    }

    [Fact]
    public void APartIsUsedWhenAnotherCarHoldsItOrARollerSitsInAnotherSlotOfThisCar()
    {
        Dictionary<string, string> car = Car("motor", "mt_1", "frontroller", "rr_1");

        // A part on no car is free, and so is this car's own part in its own slot; a part on
        // another car is used.
        Assert.False(CarEditGroupAction.CheckIsPartUsed(car, EditablePartTypeEnum.motor, "car1", Part("mt_2", PartsType.motor, "")));
        Assert.False(CarEditGroupAction.CheckIsPartUsed(car, EditablePartTypeEnum.motor, "car1", Part("mt_1", PartsType.motor, "car1")));
        Assert.True(CarEditGroupAction.CheckIsPartUsed(car, EditablePartTypeEnum.motor, "car1", Part("mt_3", PartsType.motor, "car2")));

        // The roller on this car's front: free for the front slot, taken for the rear one.
        Assert.False(CarEditGroupAction.CheckIsPartUsed(car, EditablePartTypeEnum.frontroller, "car1", Part("rr_1", PartsType.roller, "car1")));
        Assert.True(CarEditGroupAction.CheckIsPartUsed(car, EditablePartTypeEnum.rearroller, "car1", Part("rr_1", PartsType.roller, "car1")));
        Assert.True(CarEditGroupAction.CheckIsPartUsed(car, EditablePartTypeEnum.rearroller, "car1", Part("rr_2", PartsType.roller, "car2")));
        Assert.False(CarEditGroupAction.CheckIsPartUsed(car, EditablePartTypeEnum.rearroller, "car1", Part("rr_3", PartsType.roller, "")));
    }

    [Fact]
    public void PartTypeFilterButtonsMapOneToOneToTheTenListedTypes()
    {
        HashSet<PartsType> types = new HashSet<PartsType>();
        for (int idx = 0; idx < 10; idx++)
        {
            // Both conversions must round-trip for each of the ten buttons, in both panels.
            PartsType type = PartSortAndTypeFilterPopPanel.ConvertPartTypeSubBtnIdxToPartType(idx);
            types.Add(type);
            Assert.Equal(idx, PartSortAndTypeFilterPopPanel.ConvertPartTypeToPartTypeSubBtnIdx(type));
            // The older type filter panel keeps the same table.
            Assert.Equal(type, PartTypeFilterPopPanel.ConvertPartTypeSubBtnIdxToPartType(idx));
            Assert.Equal(idx, PartTypeFilterPopPanel.ConvertPartTypeToPartTypeSubBtnIdx(type));
        }
        Assert.Equal(10, types.Count);
        Assert.DoesNotContain(PartsType.battery, types);

        // Battery has no button and falls on the last one; an unknown button reads as wheel.
        Assert.Equal(9, PartSortAndTypeFilterPopPanel.ConvertPartTypeToPartTypeSubBtnIdx(PartsType.battery));
        Assert.Equal(PartsType.wheel, PartSortAndTypeFilterPopPanel.ConvertPartTypeSubBtnIdxToPartType(12));
    }

    [Fact]
    public void RaceGroupsAreOrderedByTheirOrderAndUnorderedOnesOnlyCounted()
    {
        Dictionary<string, object> acts = new Dictionary<string, object> {
            { "a2", new Dictionary<string, object> { { "ORDER", 1 } } },
            { "a1", new Dictionary<string, object> { { "ORDER", 0L } } },
            { "a9", new Dictionary<string, object>() },
        };
        int noOrderNum;
        string[] order = new RaceGroupOrder().Extract(acts, out noOrderNum);

        // The array has one place per group. The group without an ORDER leaves its place null and
        // is only counted.
        Assert.Equal(new[] { "a1", "a2", null }, order);
        Assert.Equal(1, noOrderNum);

        // An ORDER past the number of groups has no place.
        acts["a9"] = new Dictionary<string, object> { { "ORDER", 3 } };
        Assert.Throws<IndexOutOfRangeException>(() => new RaceGroupOrder().Extract(acts, out noOrderNum));
    }

    [Fact]
    public void ACarRacesWithItsCorePartsAndAMidOrRearRoller()
    {
        Dictionary<string, string> car = Car("body", "bd_1", "chassis", "cs_1", "motor", "mt_1", "gearset", "gs_1",
            "wheel", "wh_1", "tire", "tr_1", "frontroller", "rr_1");
        Assert.False(CarRoomController.CheckIsCarRaceable(car));

        car["rearroller"] = "rr_2";
        Assert.True(CarRoomController.CheckIsCarRaceable(car));

        // A null slot counts as empty, the same as a missing key.
        car["rearroller"] = null;
        car["midroller"] = "rr_3";
        Assert.True(CarRoomController.CheckIsCarRaceable(car));

        // An empty part id counts as missing too.
        car["motor"] = string.Empty;
        Assert.False(CarRoomController.CheckIsCarRaceable(car));
    }

    [Fact]
    public void TakingOffAPartTakesOffThePartsMountedOnIt()
    {
        Dictionary<string, string> car = Car("chassis", "cs_1", "motor", "mt_1", "gearset", "gs_1", "wheel", "wh_1",
            "midstay", "ms_1", "midroller", "rr_1", "frontroller", "rr_2");

        CarRoomController.UnmountCarDataParts(car, EditablePartTypeEnum.chassis);
        // The keys remain, set to null. The wheel is kept.
        Assert.Null(car["chassis"]);
        Assert.Null(car["motor"]);
        Assert.Null(car["gearset"]);
        Assert.Equal("wh_1", car["wheel"]);

        CarRoomController.UnmountCarDataParts(car, EditablePartTypeEnum.midstay);
        Assert.Null(car["midroller"]);
        Assert.Equal("rr_2", car["frontroller"]);
    }
}
