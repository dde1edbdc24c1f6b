/*
 * Filters and orders the player's materia data for the equipment screen. SortMateriaList reads the
 * array from UserMateriaDataModel and sets each item's isVisible by type code. It then sorts that
 * array in place, using either one of the stored comparers or a scaled-value comparison, and
 * stores the model back through SetModel. Filtering only sets flags, so hidden items stay in the
 * array and are sorted too.
 */
using System;
using System.Globalization;

/// <summary>
/// 装備欄画面のソート処理用ユーティリティ
/// </summary>
public static class UIMateriaSortUtility
{
    // ソート用関数
    private static Comparison<MateriaData> idBigComparer = delegate(MateriaData a, MateriaData b) {
        // Comparers named Big return b minus a and put larger values first. Those named Small
        // return a minus b and put smaller values first. For idBig with a=10 and b=12, the result
        // is 2, so a sorts after b.
        return (b.materiaDataId - a.materiaDataId);
    };
    private static Comparison<MateriaData> idSmallComparer = delegate(MateriaData a, MateriaData b) {
        return (a.materiaDataId - b.materiaDataId);
    };
    private static Comparison<MateriaData> rarirityBigComparer = delegate(MateriaData a, MateriaData b) {
        return (b.rarity - a.rarity);
    };
    private static Comparison<MateriaData> rariritySmallComparer = delegate(MateriaData a, MateriaData b) {
        return (a.rarity - b.rarity);
    };
    private static Comparison<MateriaData> levelBigComparer = delegate(MateriaData a, MateriaData b) {
        return (b.level - a.level);
    };
    private static Comparison<MateriaData> levelSmallComparer = delegate(MateriaData a, MateriaData b) {
        return (a.level - b.level);
    };
    private static Comparison<MateriaData> gradeBigComparer = delegate(MateriaData a, MateriaData b)
    {
        return (b.grade - a.grade);
    };
    private static Comparison<MateriaData> gradeSmallComparer = delegate(MateriaData a, MateriaData b)
    {
        return (a.grade - b.grade);
    };

    // UNIXエポック開始
    readonly static DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, 0);

    /// <summary>
    /// マテリアリストをソートする
    /// </summary>
    /// <param name="type">フィルタリングタイプ</param>
    /// <param name="order">ソート順</param>
    public static void SortMateriaList(int type, int order)
    {
        UserMateriaDataModel master = DataBase.Instance.GetModel<UserMateriaDataModel>();
        MateriaData[] modelArray = master.userMateriaData;

        // マテリアルの絞込み
        foreach (MateriaData md in modelArray)
        {
            md.isVisible = isFilterType(md, type);
        }

        // 並び替えを行う
        sortMateriaList(modelArray, order);

        // The model is written back only after both the visibility flags and the order have been
        // updated.
        DataBase.Instance.SetModel<UserMateriaDataModel>(master);
    }

    // マテリアルがフィルターに該当するかを判定する
    private static bool isFilterType(MateriaData materia, int type)
    {
        switch (type)
        {
            case 0: // 全体
                // LIMIT items are left out of the whole-list view (0) and appear only under type
                // 5. Codes 1–4 each match one eType exactly, and unknown codes hide every item
                // after a warning.
                return (materia.eType != MaterialPageController.TYPE.LIMIT);
            case 1: // 気絶コンボ
                return (materia.eType == MaterialPageController.TYPE.COMBO);
            case 2: // 中突
                return (materia.eType == MaterialPageController.TYPE.RIZE);
            case 3: // 異常回復
                return (materia.eType == MaterialPageController.TYPE.ABNOMAL);
            case 4: // 回避
                return (materia.eType == MaterialPageController.TYPE.AVOIDANCE);
            case 5: // ピンポントのみ
                return (materia.eType == MaterialPageController.TYPE.LIMIT);
            default:
                UnityEngine.Debug.LogWarning("unsupported filter type " + type);
                return false;
        }
    }

    // マテリアルリストをソートする
    private static void sortMateriaList(MateriaData[] list, int order)
    {
        // divideNum is read on every call, whatever the order code.
        int divideNum = Singleton<DataBase>.Instance.GetModel<MateriaSortDataModel>().divideNum;

        switch (order)
        {
            // Order 0, and any code with no case here, leaves the array as it is without logging
            // anything. Array.Sort is not stable, so equal keys may come out in any relative
            // order.
            case 0: return;
            //Idソート
            case 1: Array.Sort(list, idBigComparer); break;
            case 2: Array.Sort(list, idSmallComparer); break;
            //レアリティソート
            case 3: Array.Sort(list, rarirityBigComparer); break;
            case 4: Array.Sort(list, rariritySmallComparer); break;
            //レベルソート
            case 5: Array.Sort(list, levelBigComparer); break;
            case 6: Array.Sort(list, levelSmallComparer); break;
            //グレード（等級）ソート
            case 7: Array.Sort(list, gradeBigComparer); break;
            case 8: Array.Sort(list, gradeSmallComparer); break;
            //比較ソート
            case 9:
                // val is scaled by divideNum before the difference is cast to int, which truncates
                // toward zero. When val holds fractions with divideNum 10, the values 0.25 and 0.2
                // give 2.5 − 2.0 = 0.5, which casts to 0, so they count as equal. With divideNum
                // 100 they give 5, and the larger value sorts first.
                Array.Sort(list, delegate(MateriaData a, MateriaData b)
                    {
                        return (int)(b.val*divideNum - a.val*divideNum);
                    }
                );
                break;
            case 10:
                Array.Sort(list, delegate(MateriaData a, MateriaData b)
                    {
                        return (int)(a.val*divideNum - b.val*divideNum);
                    }
                );
                break;
        }
    }

    // 日をUNIXでの秒数に変換する
    private static int getSecondFromDate(string date)
    {
        // Same conversion as in the other sort utilities: whole seconds since the UNIX epoch, with
        // both the all-zero string and unparseable strings mapped to today's midnight.
        DateTime isoDate = new DateTime();
        try
        {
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
        return (int)(isoDate - UNIX_EPOCH).TotalSeconds;
    }
};
