/*
 * Builds part records from two dictionaries: the player's saved instance of a part (item id, part
 * id, saved mod slots, color) and the master entry for that part. The two-dictionary constructor
 * reads the shared fields and restores mod slots. The level-aware constructor runs it first, then
 * sets level and experience and derives fodder experience and sell price. Every subclass except
 * the battery one chains to that constructor and scales its own stats with a progress fraction
 * (level-1)/(maxLevel-1), optionally reshaped by an EARLY or LATE cubic curve. Battery records
 * come from master data alone, through the parameterless constructor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Holds the fields shared by every part kind; subclass constructors run after these are filled, so
/// they adjust the weight read here rather than replace it.
/// </summary>
[Serializable]
public class PartsData
{
    public string id;                                       //パーツID
    public int grade;                                       //グレード
    public float weight;                                    //重量
    public PartsType type;                                  //パーツ種類

    public string partsId;                                  //パーツリストID
    public string carId;                                    //商品リストID
    public int level;                                       //レベル
    public int currentExp;                                  //現在の経験値
    public int maxExp;                                      //最大経験値
    public int maxLevel;                                    //レベルキャップ
    public ModSlotData[] modSlots;                          //モッドデータ
    /// <summary>
    /// Set only by the level-aware constructor, as the master fodderExp multiplied by the current
    /// level.
    /// </summary>
    public int fodderExp;                                   //生贄として捧げたときに得られる量
    public int sellPrice;                                   //売却価格
    public string resId;                                    //リソースID
    public string modMatId;                                 //レベルiFに達しているものをMODするときに必要な素材

    /// <summary>
    /// default ctor
    /// パーツ情報を扱う基本クラス
    /// </summary>
    public PartsData()
    {
        // Only the parameterless path sets these defaults; the dictionary constructors do not
        // chain here, so any field they skip keeps the language default of zero or null instead.
        id = string.Empty;
        grade = 1;
        weight = 0.0f;
        type = PartsType.body;
        partsId = string.Empty;
        carId = string.Empty;
        level = 1;
        currentExp = 0;
        maxExp = 0;
        maxLevel = 1;
        modSlots = null;
        fodderExp = 0;
        resId = string.Empty;
        modMatId = string.Empty;
    }

    /// <summary>
    /// ctor
    /// パーツのLvや経験値などを扱うパーツデータ
    /// 初期化時にレベルは編集できない仕様となっている
    /// </summary>
    /// <param name="playerData"></param>
    /// <param name="partsDict"></param>
    /// <param name="pLv">パーツLv</param>
    /// <param name="pExp">パーツEXP</param>
    /// <param name="pMaxExp">パーツLv以下専用のMaxExp</param>
    public PartsData(int pLv, int pExp, int pMaxExp, Dictionary<string, object> playerData, Dictionary<string, object> partsDict)
        : this(playerData, partsDict)
    {
        // This body runs after the two-dictionary constructor has returned, so these assignments
        // are the only source of level and experience, and level must be set before fodderExp is
        // derived below.
        level = pLv;                                                        //パーツLv
        currentExp = pExp;                                                  //パーツEXP
        maxExp = pMaxExp;                                                   //パーツLv以下専用のMaxExp
        // Scales linearly with level: a master fodderExp of 30 at level 4 gives 120.
        fodderExp = Convert.ToInt32(partsDict["fodderExp"]) * level;        //生贄としての経験値
        // Sell price is copied flat from master data and does not depend on level.
        sellPrice = Convert.ToInt32(partsDict["sell"]);
    }


    /// <summary>
    /// ctor
    /// パーツのLvや経験値などを扱うパーツデータ
    /// 初期化時にレベルは編集できない仕様となっている
    /// </summary>
    /// <param name="playerData"></param>
    /// <param name="partsDict"></param>
    public PartsData(Dictionary<string, object> playerData, Dictionary<string, object> partsDict)
    {
        // The dictionary indexer throws when itemId or partId is missing, and the cast throws when
        // the stored value is not a string; modelId and carId are the only optional keys here.
        id = (string)playerData["itemId"];

        partsId = (string)playerData["partId"];

        // Without a modelId in master data the resource id falls back to the part id, so parts
        // sharing a model can point at one resource.
        if (partsDict.ContainsKey("modelId"))
        {
            resId = (string)partsDict["modelId"];
        }
        else
        {
            resId = partsId;
        }

        if (playerData.ContainsKey("carId"))
        {
            carId = (string)playerData["carId"];
        }
        else
        {
            // An absent carId leaves null here, not the empty string the parameterless constructor
            // uses, so callers must check both.
            carId = null;
        }

        // スロット情報
        int slot = Convert.ToInt32(partsDict["slot"]);
        // The master slot count decides the array length and the saved list only fills it: with
        // slot 3 and two saved entries, indices 0 and 1 are restored and index 2 becomes an empty
        // slot, while saved entries beyond the count are ignored. A null list, or a count of zero
        // or less, leaves modSlots null.
        List<object> slots = (List<object>)playerData["slot"];
        if (slot > 0 && slots != null)
        {
            // モッドスロットの復元
            modSlots = new ModSlotData[slot];
            for (int i = 0; i < slot; ++i)
            {

                if (i < slots.Count)
                {
                    // スロットにデータがあればMODの復元
                    modSlots[i] = CreateModData((Dictionary<string, object>)slots[i]);
                }
                else
                {
                    // データがなければ無効なスロットを作る
                    modSlots[i] = new ModSlotData();
                    // These three values mark an unused slot, matching how CreateModData treats a
                    // NONE subtype: no value and no attributes.
                    modSlots[i].type = ModSlotType.none;
                    modSlots[i].subType = "NONE";
                    modSlots[i].count = 0;
                }
            }
        }
        else
        {
            modSlots = null;
        }

        // These master keys are required; each missing one throws from the dictionary indexer.
        maxLevel = Convert.ToInt32(partsDict["maxLevel"]);

        grade = Convert.ToInt32(partsDict["grade"]);
        // Read through ToInt32, so a fractional master weight is rounded to a whole number before
        // subclasses add their level adjustment.
        weight = Convert.ToInt32(partsDict["weight"]);

        modMatId = (string)partsDict["decomp_mat1"];
    }
    /// <summary>
    /// モッドデータの生成
    /// 
    /// 初期化時に必ずしも全てのスロットに対応したデータがあるとは限らないので
    /// スロットそのものがない場合、スロットがあってもデータがない場合に
    /// 各サイト側で空のデータを用意する
    /// </summary>
    /// <param name="slotDict">プレイヤーデータから生成する場合、スロットインフォではなくデータを渡すこと</param>
    /// <returns>モッドデータ</returns>
    private ModSlotData CreateModData(Dictionary<string, object> slotDict)
    {
        // Builds one slot from a saved slot dictionary: type, count and subType are always read,
        // while value and attributes are filled only when a mod is actually set.
        ModSlotData modData;
        modData = new ModSlotData();
        modData.type = Util.ParseTo<ModSlotType>((string)slotDict["type"]);     // 適応しているスロットのタイプを設定
        modData.count = Convert.ToInt32(slotDict["count"]);             // 適応しているスロットに設定した数を設定
        modData.subType = (string)slotDict["subType"];                  // モッドのサブタイプを設定

        // A NONE subtype leaves value at zero and attributes null.
        if (modData.subType != "NONE")
        {
            modData.value = Convert.ToSingle(slotDict["value"]);            // モッド以下のvalueを見たほうがいいが、そうしない理由があるのでこうしている
            Dictionary<string, object> modDict = GameDataManager.PartsDataManager.GetModData(modData.subType);
            // A subtype with no master mod entry returns the slot with its value but no attributes
            // array, so readers of attributes must allow null.
            if (modDict == null)
            {
                return modData;
            }

            // Each modAttribute entry becomes one attribute at the same index.
            List<object> attributeList = (List<object>)modDict["modAttribute"];

            // 属性情報
            modData.attributes = new ModAttributeData[attributeList.Count];
            for (int j = 0; j < attributeList.Count; ++j)
            {
                ModAttributeData attrib;
                attrib = new ModAttributeData();
                Dictionary<string, object> attribDict = (Dictionary<string, object>)attributeList[j];
                attrib.type = Util.ParseTo<ModAttributeType>((string)attribDict["attribute"]);  // 適応する属性を設定
                attrib.valueType = Util.ParseTo<ValueType>((string)attribDict["valueType"]);    // 適応する属性値のタイプを設定
                float calcValue = 0.0f;     // 計算後の値
                // A value of 1.0 or above selects the fixed procVal. A value from 0 up to but not
                // including 1 acts as a blend factor between minVal and maxVal.
                if (modData.value >= 1.0f)   // 1.0以上という条件はモッドの属性タイプ[1or2]対処
                {
                    // Any value of 1.0 or more, such as 1 or 2, uses this single fixed value, so
                    // the exact value no longer matters.
                    calcValue = Convert.ToInt32(attribDict["procVal"]);
                }
                else
                {
                    float minVal = Convert.ToInt32(attribDict["minVal"]);   // モッドの属性の有効値の最小値
                    float maxVal = Convert.ToInt32(attribDict["maxVal"]);   // モッドの属性の有効値の最大値
                    // Example: minVal 10, maxVal 20 and value 0.25 give 12.5. Mathf.Lerp clamps
                    // its factor to 0..1, so a negative value yields minVal. Both bounds pass
                    // through ToInt32 first, so fractional master bounds are rounded.
                    calcValue = Mathf.Lerp(minVal, maxVal, modData.value);  // モッドの属性タイプ[0]対処
                }
                attrib.value = calcValue;   // 適応する属性値を設定
                modData.attributes[j] = attrib;
            }
        }
        return modData;
    }
}

/// <summary>
/// Body parts add a color, a sticker and two aerodynamic values, and grow heavier with level.
/// </summary>
[Serializable]
public class BodyData : PartsData
{
    public Color color;
    public string sticker;
    public float frontalArea;               // 前面投影面積 ※風動系ステ
    public float shapeCoefficient;          // 形状係数 ※風動系ステ

    /// <summary>
    /// ctor
    /// </summary>
    public BodyData(int pLv, int pExp, int pMaxExp, Dictionary<string, object> playerData, Dictionary<string, object> partsDict)
        : base(pLv, pExp, pMaxExp, playerData, partsDict)
    {
        type = PartsType.body;

        // ボディは強化したら重くなる（＿　＿;）
        int weightAdj = Convert.ToInt32(partsDict["weightAdj"]);

        // The player data stores the color as one integer, which Util.IntToColor turns into a
        // Unity Color.
        int colorId = Convert.ToInt32(playerData["color"]);
        color = Util.IntToColor(colorId);

        sticker = (string)playerData["sticker"];

        // Progress through the level range: level 1 gives 0, level 3 of 5 gives 0.5, and level
        // equal to maxLevel gives 1.
        float diff = (float)(level - 1) / (float)(maxLevel - 1);
        // The curve key is optional here; when it is missing, or holds anything other than EARLY
        // or LATE, the linear fraction is kept.
        if (partsDict.ContainsKey("weightCurve"))
        {
            string wCurve = (string)partsDict["weightCurve"];
            if (wCurve == "EARLY")
            {
                diff = Easing.EaseOut(diff, EasingType.Cubic);
            }
            else if (wCurve == "LATE")
            {
                diff = Easing.EaseIn(diff, EasingType.Cubic);
            }
        }
        // Adds to the master weight already set by the base constructor: a weightAdj of 10 at
        // fraction 0.5 with no curve adds 5.
        weight += Mathf.Lerp(0, weightAdj, diff);

        // フロンタルと形状係数
        if (partsDict.ContainsKey("frontalArea"))
        {
            // These keys are optional; a missing one leaves the field at zero.
            this.frontalArea = Convert.ToSingle(partsDict["frontalArea"]);
        }
        if (partsDict.ContainsKey("shapeCoefficient"))
        {
            this.shapeCoefficient = Convert.ToSingle(partsDict["shapeCoefficient"]);
        }

    }
}

/// <summary>
/// Chassis stats: weight and resistanceless grow with level, and the remaining values come straight
/// from master data.
/// </summary>
[Serializable]
public class ChassisData : PartsData
{
    public float resistanceless;        //抵抗力
    public bool rearBumper;             //リアバンパー有無
    public bool doubleShaft;            //ダブルシャフト有無
    public PartPosition motorPosition;  //モーター搭載位置
    public float brakeLevel;            //ブレーキ倍率
    public float rollerAngle;                //ローラー角度

    public ChassisData(int pLv, int pExp, int pMaxExp, Dictionary<string, object> playerData, Dictionary<string, object> partsDict)
        : base(pLv, pExp, pMaxExp, playerData, partsDict)
    {
        type = PartsType.chassis;

        float diff = (float)(level - 1) / (float)(maxLevel - 1);
        float diffCurve = diff;
        // Unlike the other parts, chassis reads weightCurve and resistancelessCurve with no key
        // check, so both keys must exist in master data or the indexer throws.
        string wCurve = (string)partsDict["weightCurve"];
        if (wCurve == "EARLY")
        {
            diffCurve = Easing.EaseOut(diff, EasingType.Cubic);
        }
        else if (wCurve == "LATE")
        {
            diffCurve = Easing.EaseIn(diff, EasingType.Cubic);
        }
        // ベース重量をレベルによって加算
        float weightAdj = Convert.ToSingle(partsDict["weightAdj"]);
        weight += Mathf.Lerp(0, weightAdj, diffCurve);

        //　レベルによるけん引力増減値
        diffCurve = diff;
        wCurve = (string)partsDict["resistancelessCurve"];
        if (wCurve == "EARLY")
        {
            diffCurve = Easing.EaseOut(diff, EasingType.Cubic);
        }
        else if (wCurve == "LATE")
        {
            diffCurve = Easing.EaseIn(diff, EasingType.Cubic);
        }
        // The base value is rounded to an integer first, then the fractional level adjustment is
        // added on top.
        resistanceless = Convert.ToInt32(partsDict["resistanceless"]);
        float resAdj = Convert.ToSingle(partsDict["resistancelessAdj"]);
        resistanceless += Mathf.Lerp(0, resAdj, diffCurve);

        rearBumper = (bool)partsDict["rearBumper"];
        // The centerWeight string is parsed into a position; only position C sets doubleShaft, and
        // every other position leaves it false.
        motorPosition = Util.ParseTo<PartPosition>((string)partsDict["centerWeight"]);
        if (motorPosition == PartPosition.C)
        {
            doubleShaft = true;
        }
        brakeLevel = Convert.ToSingle(partsDict["brakeLevel"]);
        rollerAngle = Convert.ToSingle(partsDict["rollerAngle"]);
    }

}

/// <summary>
/// Motor stats: weight, rpm, torque and current consumption each scale with level through their own
/// optional curve key.
/// </summary>
[Serializable]
public class MotorData : PartsData
{
    public float rpm;                   //回転数(RMP)基準値                                   追加時にLVによって変化させる数値
    public float torque;                //トルク(kgf/cm)                                       追加時にLVによって変化させる数値
    public int engType;                 //モーターのエンジンタイプ
    public float currentCnsp;           //電流消費                                            追加時にLVによって変化させる数値
    public bool doubleShaft;            //ダブルシャフト有無

    public MotorData(int pLv, int pExp, int pMaxExp, Dictionary<string, object> playerData, Dictionary<string, object> partsDict)
        : base(pLv, pExp, pMaxExp, playerData, partsDict)
    {
        type = PartsType.motor;

        float diff = (float)(level - 1) / (float)(maxLevel - 1);
        float diffCurve = diff;

        // engType
        if (partsDict.ContainsKey("engType"))
        {
            // Optional key; a missing engType falls back to 0.
            engType = Convert.ToInt32(partsDict["engType"]);
        }
        else
        {
            engType = 0;
        }

        if (partsDict.ContainsKey("weightCurve"))
        {
            string wCurve = (string)partsDict["weightCurve"];
            if (wCurve == "EARLY")
            {
                diffCurve = Easing.EaseOut(diff, EasingType.Cubic);
            }
            else if (wCurve == "LATE")
            {
                diffCurve = Easing.EaseIn(diff, EasingType.Cubic);
            }

        }
        // ベース重量をレベルによって加算
        float weightAdj = Convert.ToSingle(partsDict["weightAdj"]);
        weight += Mathf.Lerp(0, weightAdj, diffCurve);

        // Each stat starts again from the linear fraction, so only its own curve key shapes it.
        diffCurve = diff;
        if (partsDict.ContainsKey("rpmCurve"))
        {
            string wCurve = (string)partsDict["rpmCurve"];
            if (wCurve == "EARLY")
            {
                diffCurve = Easing.EaseOut(diff, EasingType.Cubic);
            }
            else if (wCurve == "LATE")
            {
                diffCurve = Easing.EaseIn(diff, EasingType.Cubic);
            }

        }
        // Example with no curve: rpm 10000, rpmAdj 2000 and fraction 0.5 give 11000. Unlike the
        // chassis and tire stats, these base values are not rounded.
        rpm = Convert.ToSingle(partsDict["rpm"]);
        float rpmAdj = Convert.ToSingle(partsDict["rpmAdj"]);
        rpm += Mathf.Lerp(0, rpmAdj, diffCurve);

        diffCurve = diff;
        if (partsDict.ContainsKey("torqueCurve"))
        {
            string wCurve = (string)partsDict["torqueCurve"];
            if (wCurve == "EARLY")
            {
                diffCurve = Easing.EaseOut(diff, EasingType.Cubic);
            }
            else if (wCurve == "LATE")
            {
                diffCurve = Easing.EaseIn(diff, EasingType.Cubic);
            }
        }
        torque = Convert.ToSingle(partsDict["torque"]);
        float torqueAdj = Convert.ToSingle(partsDict["torqueAdj"]);
        torque += Mathf.Lerp(0, torqueAdj, diffCurve);

        diffCurve = diff;
        if (partsDict.ContainsKey("curCnspCurve"))
        {
            string wCurve = (string)partsDict["curCnspCurve"];
            if (wCurve == "EARLY")
            {
                diffCurve = Easing.EaseOut(diff, EasingType.Cubic);
            }
            else if (wCurve == "LATE")
            {
                diffCurve = Easing.EaseIn(diff, EasingType.Cubic);
            }
        }
        currentCnsp = Convert.ToSingle(partsDict["curCnsp"]);
        float curCnspAdj = Convert.ToSingle(partsDict["curCnspAdj"]);
        currentCnsp += Mathf.Lerp(0, curCnspAdj, diffCurve);
        // Required key, and the cast needs a stored boolean, not a string or number.
        doubleShaft = (bool)partsDict["doubleShaft"];


    }

}

/// <summary>
/// Gear set stats: resistanceless scales with level, while the gear ratio and doubleShaft are
/// copied from master data.
/// </summary>
[Serializable]
public class GearsetData : PartsData
{
    public float ratio;        //ギア比
    public float resistanceless;        //追加キーの所得　抵抗力
    public bool doubleShaft;            //ダブルシャフト有無

    public GearsetData(int pLv, int pExp, int pMaxExp, Dictionary<string, object> playerData, Dictionary<string, object> partsDict)
        : base(pLv, pExp, pMaxExp, playerData, partsDict)
    {
        type = PartsType.gearset;

        float diff = (float)(level - 1) / (float)(maxLevel - 1);
        float diffCurve = diff;

        //　レベルによるけん引力増減値
        if (partsDict.ContainsKey("resistancelessCurve"))
        {
            string wCurve = (string)partsDict["resistancelessCurve"];
            if (wCurve == "EARLY")
            {
                diffCurve = Easing.EaseOut(diff, EasingType.Cubic);
            }
            else if (wCurve == "LATE")
            {
                diffCurve = Easing.EaseIn(diff, EasingType.Cubic);
            }
        }
        // Rounded to an integer before the fractional level adjustment is added.
        resistanceless = Convert.ToInt32(partsDict["resistanceless"]);
        float resAdj = Convert.ToSingle(partsDict["resistancelessAdj"]);
        resistanceless += Mathf.Lerp(0, resAdj, diffCurve);

        ratio = Convert.ToSingle(partsDict["ratio"]);
        doubleShaft = (bool)partsDict["doubleShaft"];
    }

}

/// <summary>
/// Wheel stats: only weight changes with level; radius and size are read unscaled from master data.
/// </summary>
[Serializable]
public class WheelData : PartsData
{
    public float radius;        //タイヤ直径                                               追加時にLVによって変化させる数値
    public SizeType size;          //タイヤサイズ

    public WheelData(int pLv, int pExp, int pMaxExp, Dictionary<string, object> playerData, Dictionary<string, object> partsDict)
        : base(pLv, pExp, pMaxExp, playerData, partsDict)
    {
        type = PartsType.wheel;

        float diff = (float)(level - 1) / (float)(maxLevel - 1);
        float diffCurve = diff;

        if (partsDict.ContainsKey("weightCurve"))
        {
            string wCurve = (string)partsDict["weightCurve"];
            if (wCurve == "EARLY")
            {
                diffCurve = Easing.EaseOut(diff, EasingType.Cubic);
            }
            else if (wCurve == "LATE")
            {
                diffCurve = Easing.EaseIn(diff, EasingType.Cubic);
            }
        }
        // ベース重量をレベルによって加算
        float weightAdj = Convert.ToSingle(partsDict["weightAdj"]);
        weight += Mathf.Lerp(0, weightAdj, diffCurve);

        radius = Convert.ToSingle(partsDict["radius"]);
        // The size string is parsed into SizeType.
        size = Util.ParseTo<SizeType>((string)partsDict["size"]);
    }

}

/// <summary>
/// Tire stats: rolling resistance and thickness each scale with level through their own optional
/// curve.
/// </summary>
[Serializable]
public class TireData : PartsData
{
    public float thickness;        //厚さ                                                     追加時にLVによって変化させる数値
    public float resistance;       //転がり抵抗                                               追加時にLVによって変化させる数値

    public TireData(int pLv, int pExp, int pMaxExp, Dictionary<string, object> playerData, Dictionary<string, object> partsDict)
        : base(pLv, pExp, pMaxExp, playerData, partsDict)
    {
        type = PartsType.tire;

        float diff = (float)(level - 1) / (float)(maxLevel - 1);
        float diffCurve = diff;
        if (partsDict.ContainsKey("resistanceCurve"))
        {
            string wCurve = (string)partsDict["resistanceCurve"];
            if (wCurve == "EARLY")
            {
                diffCurve = Easing.EaseOut(diff, EasingType.Cubic);
            }
            else if (wCurve == "LATE")
            {
                diffCurve = Easing.EaseIn(diff, EasingType.Cubic);
            }
        }
        // Base values here are rounded to integers before the level adjustment is added.
        resistance = Convert.ToInt32(partsDict["resistance"]);
        float resAdj = Convert.ToSingle(partsDict["resistanceAdj"]);
        resistance += Mathf.Lerp(0, resAdj, diffCurve);

        // Reset so thickness uses only its own curve, not the resistance curve.
        diffCurve = diff;
        if (partsDict.ContainsKey("thicknessCurve"))
        {
            string wCurve = (string)partsDict["thicknessCurve"];
            if (wCurve == "EARLY")
            {
                diffCurve = Easing.EaseOut(diff, EasingType.Cubic);
            }
            else if (wCurve == "LATE")
            {
                diffCurve = Easing.EaseIn(diff, EasingType.Cubic);
            }
        }
        thickness = Convert.ToInt32(partsDict["thickness"]);
        float thicknessAdj = Convert.ToSingle(partsDict["thicknessAdj"]);
        thickness += Mathf.Lerp(0, thicknessAdj, diffCurve);
    }

}

/// <summary>
/// Shared base for the three stay kinds: weight scales with level, size defaults to S and downForce
/// to zero when master data omits them. The part type is set by each subclass.
/// </summary>
[Serializable]
public class StayData : PartsData
{
    public float downForce;     // ダウンフォース歌
    public SizeType size = SizeType.S;

    public StayData(int pLv, int pExp, int pMaxExp, Dictionary<string, object> playerData, Dictionary<string, object> partsDict)
        : base(pLv, pExp, pMaxExp, playerData, partsDict)
    {
        // Same level fraction as the other parts: level 2 of 5 gives 0.25.
        float diff = (float)(level - 1) / (float)(maxLevel - 1);
        float diffCurve = diff;
        if (partsDict.ContainsKey("weightCurve"))
        {
            string wCurve = (string)partsDict["weightCurve"];
            if (wCurve == "EARLY")
            {
                diffCurve = Easing.EaseOut(diff, EasingType.Cubic);
            }
            else if (wCurve == "LATE")
            {
                diffCurve = Easing.EaseIn(diff, EasingType.Cubic);
            }
        }
        // ベース重量をレベルによって加算
        float weightAdj = Convert.ToSingle(partsDict["weightAdj"]);
        weight += Mathf.Lerp(0, weightAdj, diffCurve);

        if (partsDict.ContainsKey("size"))
        {
            size = Util.ParseTo<SizeType>((string)partsDict["size"]);
        }
        if (partsDict.ContainsKey("downForce"))
        {
            downForce = Convert.ToSingle(partsDict["downForce"]);
        }
    }
}

/// <summary>
/// Front stays add optional brake and roller-angle values, which stay zero when absent.
/// </summary>
[Serializable]
public class FrontStayData : StayData
{
    public float brakeLevel;
    public float rollerAngle;

    public FrontStayData(int pLv, int pExp, int pMaxExp, Dictionary<string, object> playerData, Dictionary<string, object> partsDict)
        : base(pLv, pExp, pMaxExp, playerData, partsDict)
    {
        // Set after StayData's constructor, which does not set a type of its own.
        type = PartsType.frontstay;
        if (partsDict.ContainsKey("brakeLevel"))
        {
            brakeLevel = Convert.ToSingle(partsDict["brakeLevel"]);
        }
        if (partsDict.ContainsKey("rollerAngle"))
        {
            rollerAngle = Convert.ToSingle(partsDict["rollerAngle"]);
        }
    }
}

/// <summary>
/// Mid stays add nothing beyond StayData and only fix the part type.
/// </summary>
[Serializable]
public class MidStayData : StayData
{

    public MidStayData(int pLv, int pExp, int pMaxExp, Dictionary<string, object> playerData, Dictionary<string, object> partsDict)
        : base(pLv, pExp, pMaxExp, playerData, partsDict)
    {
        type = PartsType.midstay;
    }
}

/// <summary>
/// Rear stays add an optional brake value and a roller height.
/// </summary>
[Serializable]
public class RearStayData : StayData
{
    public float brakeLevel;
    public RollerHeight rollerHeight;

    public RearStayData(int pLv, int pExp, int pMaxExp, Dictionary<string, object> playerData, Dictionary<string, object> partsDict)
        : base(pLv, pExp, pMaxExp, playerData, partsDict)
    {
        type = PartsType.rearstay;
        if (partsDict.ContainsKey("brakeLevel"))
        {
            brakeLevel = Convert.ToSingle(partsDict["brakeLevel"]);
        }
        if (partsDict.ContainsKey("rollerHeight"))
        {
            rollerHeight = Util.ParseTo<RollerHeight>((string)partsDict["rollerHeight"]);
        }
        else
        {
            // A missing rollerHeight key falls back to MIDDLE.
            rollerHeight = RollerHeight.MIDDLE;
        }
    }
}

/// <summary>
/// Roller stats: resistanceless and stability scale with level; size and rotation type come from
/// master data.
/// </summary>
[Serializable]
public class RollerData : PartsData
{
    public SizeType size;       //サイズ
    public float resistanceless;        //抵抗力                                                  追加時にLVによって変化させる数値
    public float stabVal;        //安定度                                                  追加時にLVによって変化させる数値
    public RollerType rollerType;           //回転方向

    public RollerData(int pLv, int pExp, int pMaxExp, Dictionary<string, object> playerData, Dictionary<string, object> partsDict)
        : base(pLv, pExp, pMaxExp, playerData, partsDict)
    {

        type = PartsType.roller;

        float diff = (float)(level - 1) / (float)(maxLevel - 1);
        float diffCurve = diff;

        //　レベルによるけん引力増減値
        if (partsDict.ContainsKey("resistancelessCurve"))
        {
            string wCurve = (string)partsDict["resistancelessCurve"];
            if (wCurve == "EARLY")
            {
                diffCurve = Easing.EaseOut(diff, EasingType.Cubic);
            }
            else if (wCurve == "LATE")
            {
                diffCurve = Easing.EaseIn(diff, EasingType.Cubic);
            }
        }
        resistanceless = Convert.ToInt32(partsDict["resistanceless"]);
        float resAdj = Convert.ToSingle(partsDict["resistancelessAdj"]);
        resistanceless += Mathf.Lerp(0, resAdj, diffCurve);

        diffCurve = diff;
        if (partsDict.ContainsKey("stabValCurve"))
        {
            string wCurve = (string)partsDict["stabValCurve"];
            if (wCurve == "EARLY")
            {
                diffCurve = Easing.EaseOut(diff, EasingType.Cubic);
            }
            else if (wCurve == "LATE")
            {
                diffCurve = Easing.EaseIn(diff, EasingType.Cubic);
            }
        }
        // Rounded to an integer before the fractional stability adjustment is added.
        stabVal = Convert.ToInt32(partsDict["stabVal"]);
        float stabAdj = Convert.ToSingle(partsDict["stabValAdj"]);
        stabVal += Mathf.Lerp(0.0f, stabAdj, diffCurve);

        size = Util.ParseTo<SizeType>((string)partsDict["size"]);
        // The stored integer is cast straight to RollerType, so its numeric value also drives the
        // RollerHeight property below.
        rollerType = (RollerType)Convert.ToInt32(partsDict["rollerType"]);
    }

    /// <summary>
    /// Derives a height from the numeric roller type: values below 3 give LOW, exactly 3 gives
    /// MIDDLE, and anything higher gives HIGH. For example, type 2 is LOW and type 4 is HIGH.
    /// </summary>
    public RollerHeight RollerHeight
    {
        get
        {
            int type = (int)rollerType;
            if (type < 3)
            {
                return global::RollerHeight.LOW;
            }
            else if (type == 3)
            {
                return global::RollerHeight.MIDDLE;
            }
            else
            {
                return global::RollerHeight.HIGH;
            }
        }
    }
}

/// <summary>
/// Battery records skip player data entirely; the implicit parameterless base constructor runs
/// first, so level, grade and maxLevel stay 1 and modSlots stays null.
/// </summary>
[Serializable]
public class BatteryData : PartsData
{
    public int capacity;            //容量
    public float[] voltage;         //電圧(単セル)
    public float[] performance;       //特性(添字0が無段定性、添字1が無段定馬力、添字2が有段定性、添字3が有段定馬力)

    public BatteryData(Dictionary<string, object> partsDict)
    {
        type = PartsType.battery;

        partsId = (string)partsDict["id"];
        // Overwrites the zero default; rounded to a whole number through ToInt32.
        weight = Convert.ToInt32(partsDict["weight"]);
        capacity = Convert.ToInt32(partsDict["capacity"]);
        // Both master strings are comma-separated lists that Util.StringToFloatArray turns into
        // float arrays.
        voltage = Util.StringToFloatArray((string)partsDict["voltage"], ',');
        performance = Util.StringToFloatArray((string)partsDict["performance"], ',');
    }
}
