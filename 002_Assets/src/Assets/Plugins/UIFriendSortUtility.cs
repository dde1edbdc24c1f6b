/*
 * Filters and orders friend data by each friend's leader unit, for the friend list screen.
 * SortFriends reads the friend list from the DataBase model, sets each leader unit's isVisible by
 * type code, and sorts that array in place. SortAndFilter instead copies only the matching friends
 * into a new array and sorts that. Both use isFilterType for type codes 0–9 and sort for order
 * codes 0–14. The date orders go through getSecondFromDate, which turns the update date string
 * into seconds since the UNIX epoch.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// フレンド一覧画面のソート処理用ユーティリティ
/// </summary>
public class UIFriendSortUtility
{
    // UNIXエポック開始
    readonly static DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, 0);

    /// <summary>
    /// フレンド一覧をソートする
    /// </summary>
    public static void SortFriends(int type, int order)
    {
        FriendListModel fm = DataBase.Instance.GetModel<FriendListModel>();
        FriendDataModel[] list = fm.friendList;

        // フレンドをフィルタリング
        foreach (FriendDataModel fd in list)
        {
            // Filtering here only sets a flag, so hidden friends stay in the array and are sorted
            // along with the visible ones.
            fd.leaderUnitData.isVisible = isFilterType(fd.leaderUnitData.unitMst, type);
        }

        // 並び替え
        sort(list, order);
    }

    /// <summary>
    /// Drops friends that don't match instead of flagging them. It never touches isVisible or the
    /// order of the input array, and the result is a new array with no entries when nothing
    /// matches.
    /// </summary>
    public static FriendDataModel[] SortAndFilter(FriendDataModel[] friends, int type, int order)
    {
        List<FriendDataModel> filteredFriends = new List<FriendDataModel>();
        // 有効なユニットだけ選出
        foreach (FriendDataModel friend in friends)
        {
            if (isFilterType(friend.leaderUnitData.unitMst, type))
            {
                filteredFriends.Add(friend);
            }
        }

        FriendDataModel[] outputList = filteredFriends.ToArray();
        // Order 0, or an order code with no case in sort, leaves the filtered friends in input
        // order.
        sort(outputList, order);

        return outputList;
    }

    // リーダーユニットがフィルターに該当するかを判定する
    private static bool isFilterType(UnitMstModel unit, int type)
    {
        // Type 0 passes every friend without reading unit. Types 1–4 compare battleType with the
        // code itself, and 5–9 compare attribute with the code minus 4, so type 7 matches
        // attribute 3. Any other code logs a warning and hides every friend.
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

    // フレンドをソートする
    private static void sort(FriendDataModel[] list, int order)
    {
        // Each comparer subtracts one key from the other, and putting b first makes larger values
        // sort first. For rarity descending with a=3 and b=5, the result is 2, so a goes after b.
        // Array.Sort is not stable, so friends with equal keys may come out in any relative order.
        switch (order)
        {
            case 0:
                break;
            case 1: // 日付大きい順
                Array.Sort(list, delegate(FriendDataModel a, FriendDataModel b)
                    {
                        // Both date strings are parsed again on every comparison, so each friend's
                        // update date goes through getSecondFromDate many times during one sort.
                        return (getSecondFromDate(b.userData.updateDate) - getSecondFromDate(a.userData.updateDate));
                    }
                );
                break;
            case 2: // 日付小さい順
                Array.Sort(list, delegate(FriendDataModel a, FriendDataModel b)
                    {
                        return (getSecondFromDate(a.userData.updateDate) - getSecondFromDate(b.userData.updateDate));
                    }
                );
                break;
            case 3: // レアリティ大きい順
                Array.Sort(list, delegate(FriendDataModel a, FriendDataModel b)
                    {
                        return (b.leaderUnitData.unitMst.rarity - a.leaderUnitData.unitMst.rarity);
                    }
                );
                break;
            case 4: // レアリティ小さい順
                Array.Sort(list, delegate(FriendDataModel a, FriendDataModel b)
                    {
                        return (a.leaderUnitData.unitMst.rarity - b.leaderUnitData.unitMst.rarity);
                    }
                );
                break;
            case 5: // レベル大きい順
                Array.Sort(list, delegate(FriendDataModel a, FriendDataModel b)
                    {
                        return (b.leaderUnitData.unitLevel - a.leaderUnitData.unitLevel);
                    }
                );
                break;
            case 6: // レベル小さい順
                Array.Sort(list, delegate(FriendDataModel a, FriendDataModel b)
                    {
                        return (a.leaderUnitData.unitLevel - b.leaderUnitData.unitLevel);
                    }
                );
                break;
            case 7: // ${deckCostWord}大きい順
                Array.Sort(list, delegate(FriendDataModel a, FriendDataModel b)
                    {
                        return (b.leaderUnitData.unitMst.deckCost - a.leaderUnitData.unitMst.deckCost);
                    }
                );
                break;
            case 8: // ${deckCostWord}小さい順
                Array.Sort(list, delegate(FriendDataModel a, FriendDataModel b)
                    {
                        return (a.leaderUnitData.unitMst.deckCost - b.leaderUnitData.unitMst.deckCost);
                    }
                );
                break;
            case 9: // HP大きい順
                Array.Sort(list, delegate(FriendDataModel a, FriendDataModel b)
                    {
                        return (b.leaderUnitData.hp - a.leaderUnitData.hp);
                    }
                );
                break;
            case 10: // HP小さい順
                Array.Sort(list, delegate(FriendDataModel a, FriendDataModel b)
                    {
                        return (a.leaderUnitData.hp - b.leaderUnitData.hp);
                    }
                );
                break;
            case 11: // 攻撃力大きい順
                Array.Sort(list, delegate(FriendDataModel a, FriendDataModel b)
                    {
                        return (b.leaderUnitData.attack - a.leaderUnitData.attack);
                    }
                );
                break;
            case 12: // 攻撃力小さい順
                Array.Sort(list, delegate(FriendDataModel a, FriendDataModel b)
                    {
                        return (a.leaderUnitData.attack - b.leaderUnitData.attack);
                    }
                );
                break;
            case 13: // 防御力大きい順
                Array.Sort(list, delegate(FriendDataModel a, FriendDataModel b)
                    {
                        return (b.leaderUnitData.defense - a.leaderUnitData.defense);
                    }
                );
                break;
            case 14: // 防御力小さい順
                Array.Sort(list, delegate(FriendDataModel a, FriendDataModel b)
                    {
                        return (a.leaderUnitData.defense - b.leaderUnitData.defense);
                    }
                );
                break;
            default:
                // An unknown order only logs a warning, and the array keeps its current order.
                UnityEngine.Debug.LogWarning("illegal sort key " + order);
                break;
        }
    }

    // 日をUNIXでの秒数に変換する
    private static int getSecondFromDate(string date)
    {
        DateTime isoDate = new DateTime();
        try
        {
            // The all-zero date string is not parsed but treated as today's midnight, since
            // ParseExact would reject month and day 0.
            if (date == "0000-00-00 00:00:00")
            {
                isoDate = DateTime.Today;
            }
            else
            {
                // With the invariant culture, ParseExact accepts only this exact pattern:
                // four-digit year and 24-hour time, with no extra text. Anything else throws
                // FormatException.
                isoDate = DateTime.ParseExact(date, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
        }
        catch (FormatException e)
        {
            // A malformed string is logged and also falls back to today's midnight, so it sorts as
            // if updated today. A null string raises a different exception type, which this
            // handler does not catch.
            UnityEngine.Debug.LogException(e);
            isoDate = DateTime.Today;
        }
        // The difference is truncated to whole seconds as an int. Parsed dates keep their time of
        // day, while both fallbacks count from midnight.
        return (int)(isoDate - UNIX_EPOCH).TotalSeconds;
    }
};
