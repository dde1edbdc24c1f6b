/*
 * Filters and orders the player's unit list for the unit list screen. SortUnits reads the array
 * from UnitListModel and sets each unit's isVisible from its master data and the type code. It
 * then sorts that array in place with one of fourteen stored comparers chosen by order code, and
 * writes the model back through SetModel. Hidden units stay in the array and are sorted with the
 * rest. The two date comparers turn createDate strings into seconds through getSecondFromDate.
 */
using System;
using System.Globalization;

/// <summary>
/// ユニット一覧画面のソート処理用ユーティリティ
/// </summary>
public class UIUnitSortUtility
{
    // ソート比較関数
    private static Comparison<UnitSimpleModel> dateBigComparer = delegate(UnitSimpleModel a, UnitSimpleModel b) {
        // Sorts newest first by returning b minus a. With a at 100 seconds and b at 200, the
        // result is 100, so a sorts after b. Both strings are parsed again on every comparison.
        return (getSecondFromDate(b.createDate) - getSecondFromDate(a.createDate));
    };

    private static Comparison<UnitSimpleModel> dateSmallComparer = delegate(UnitSimpleModel a, UnitSimpleModel b) {
        return (getSecondFromDate(a.createDate) - getSecondFromDate(b.createDate));
    };

    /// <summary>
    /// Big comparers put larger values first and Small ones put smaller values first. rarity and
    /// deckCost come from the unit's master data, while level, hp, attack and defense come from the
    /// unit itself.
    /// </summary>
    private static Comparison<UnitSimpleModel> rarirityBigComparer = delegate(UnitSimpleModel a, UnitSimpleModel b) {
        return (b.unitMst.rarity - a.unitMst.rarity);
    };

    private static Comparison<UnitSimpleModel> rariritySmallComparer = delegate(UnitSimpleModel a, UnitSimpleModel b) {
        return (a.unitMst.rarity - b.unitMst.rarity);
    };

    private static Comparison<UnitSimpleModel> levelBigComparer = delegate(UnitSimpleModel a, UnitSimpleModel b) {
        return (b.unitLevel - a.unitLevel);
    };

    private static Comparison<UnitSimpleModel> levelSmallComparer = delegate(UnitSimpleModel a, UnitSimpleModel b) {
        return (a.unitLevel - b.unitLevel);
    };

    private static Comparison<UnitSimpleModel> deckCostBigComparer = delegate(UnitSimpleModel a, UnitSimpleModel b) {
        return (b.unitMst.deckCost - a.unitMst.deckCost);
    };

    private static Comparison<UnitSimpleModel> deckCostSmallComparer = delegate(UnitSimpleModel a, UnitSimpleModel b) {
        return (a.unitMst.deckCost - b.unitMst.deckCost);
    };

    private static Comparison<UnitSimpleModel> hpBigComparer = delegate(UnitSimpleModel a, UnitSimpleModel b) {
        return (b.hp - a.hp);
    };

    private static Comparison<UnitSimpleModel> hpSmallComparer = delegate(UnitSimpleModel a, UnitSimpleModel b) {
        return (a.hp - b.hp);
    };

    private static Comparison<UnitSimpleModel> atkBigComparer = delegate(UnitSimpleModel a, UnitSimpleModel b) {
        return (b.attack - a.attack);
    };

    private static Comparison<UnitSimpleModel> atkSmallComparer = delegate(UnitSimpleModel a, UnitSimpleModel b) {
        return (a.attack - b.attack);
    };

    private static Comparison<UnitSimpleModel> defBigComparer = delegate(UnitSimpleModel a, UnitSimpleModel b) {
        return (b.defense - a.defense);
    };

    private static Comparison<UnitSimpleModel> defSmallComparer = delegate(UnitSimpleModel a, UnitSimpleModel b) {
        return (a.defense - b.defense);
    };

    // UNIXエポック開始
    readonly static DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, 0);

    /// <summary>
    /// ユニット一覧をソートする
    /// </summary>
    public static void SortUnits(int type, int order)
    {
        UnitListModel um = DataBase.Instance.GetModel<UnitListModel>();
        UnitSimpleModel[] modelArray = um.unitList;

        // ユニットの絞込み
        foreach (UnitSimpleModel um2 in modelArray)
        {
            // Type 0 leaves every unit visible. A code outside 0–9 hides all units and logs a
            // warning for each one.
            um2.isVisible = isFliterType(um2.unitMst, type);
        }

        // 並び替えを行う
        sortUnitList(modelArray, order);

        // The model is stored back after both the flags and the order are updated.
        DataBase.Instance.SetModel<UnitListModel>(um);
    }

    // ユニットがフィルターに該当するかを判定する
    private static bool isFliterType(UnitMstModel unit, int type)
    {
        // Codes 1–4 match a battleType equal to the code, and 5–9 match an attribute equal to the
        // code minus 4, so type 9 selects attribute 5.
        switch (type)
        {
            case 0: // 全体
                return true;
            case 1: // 近距離
                return (1 == unit.battleType);
            case 2: // 遠距離
                return (2 == unit.battleType);
            case 3: // 魔法
                return (3 == unit.battleType);
            case 4: // 回復
                return (4 == unit.battleType);
            case 5: // 火
                return (1 == unit.attribute);
            case 6: // 水
                return (2 == unit.attribute);
            case 7: // 風
                return (3 == unit.attribute);
            case 8: // 光
                return (4 == unit.attribute);
            case 9: // 闇
                return (5 == unit.attribute);
            default:
                UnityEngine.Debug.LogWarning("unsupported filter type " + type);
                return false;
        }
    }

    // ユニットリストをソートする
    private static void sortUnitList(UnitSimpleModel[] list, int order)
    {
        switch (order)
        {
            // Order 0, and any code with no case here, leaves the array unchanged without a
            // warning. Array.Sort is not stable, so units with equal keys can come out in any
            // relative order.
            case 0: return;
            case 1: Array.Sort(list, dateBigComparer); break;
            case 2: Array.Sort(list, dateSmallComparer); break;
            case 3: Array.Sort(list, rarirityBigComparer); break;
            case 4: Array.Sort(list, rariritySmallComparer); break;
            case 5: Array.Sort(list, levelBigComparer); break;
            case 6: Array.Sort(list, levelSmallComparer); break;
            case 7: Array.Sort(list, deckCostBigComparer); break;
            case 8: Array.Sort(list, deckCostSmallComparer); break;
            case 9: Array.Sort(list, hpBigComparer); break;
            case 10: Array.Sort(list, hpSmallComparer); break;
            case 11: Array.Sort(list, atkBigComparer); break;
            case 12: Array.Sort(list, atkSmallComparer); break;
            case 13: Array.Sort(list, defBigComparer); break;
            case 14: Array.Sort(list, defSmallComparer); break;
        }
    }

    // 日をUNIXでの秒数に変換する
    private static int getSecondFromDate(string date)
    {
        DateTime isoDate = new DateTime();
        try
        {
            // The all-zero string is not parsed and counts as today's midnight. Strings that fail
            // the exact pattern are logged and also become today's midnight, so such units sort as
            // if created today.
            if (date == "0000-00-00 00:00:00")
            {
                isoDate = DateTime.Today;
            }
            else
            {
                isoDate = DateTime.ParseExact(date, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
        }
        catch (FormatException e)
        {
            UnityEngine.Debug.LogException(e);
            isoDate = DateTime.Today;
        }
        // The total is cast to int, dropping any fractional second.
        return (int)(isoDate - UNIX_EPOCH).TotalSeconds;
    }
};
