/*
 * Filters and orders unit objects that already sit in a UIGrid, working on the GameObjects
 * themselves rather than on data models. SortUnits and SortFriends collect the grid children.
 * SortByType shows or hides each one and keeps the matching ones in a list. SortByOrder sorts that
 * list with an insertion sort keyed by getDataToCompare, and RenameToSort gives the objects
 * zero-padded names in that order. The grid is then flagged as sorted and told to reposition, so
 * the on-screen order follows the new names. Which object is toggled and renamed depends on the
 * UnitSortIndicatorModel flag and on whether the parent is named "Unit".
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;

/// <summary>
/// ソート処理用ユーティリティ
/// </summary>
public class UISortUtility {
	
	/// <summary>
    /// 基準値を1970年とする
    /// </summary>
    private static readonly DateTime referenceDateTime = new DateTime( 1970, 1, 1 );
	
	/// <summary>
    /// ユニットソート
    /// </summary>
    public static void SortUnits( GameObject Grid, GameObject UnitBase, int type, int order )
    {
        List<GameObject> list = new List<GameObject>();

        // Gridの子のユニットベースのみ
        foreach( Transform child in Grid.transform )
        {
            // UnitBaseはソートしない
            if( child.gameObject != UnitBase )
            {
                // The template UnitBase object is skipped, so it is never hidden, reordered or
                // renamed.
                SortByType( child.gameObject, type, list );
            }
        }

        // 種別のみの場合はここで終了する
        if( order != 0 )
        {
            // With order 0 the filtered objects keep their old names, so the grid shows them in
            // whatever name order they already had.
            SortByOrder( list, order );
        }

        // IDによるソートに見せておく
        Grid.GetComponent< UIGrid >().sorted = true;

        // ソートを反映
        Grid.GetComponent< UIGrid >().repositionNow = true;

        list.Clear();
    }

    /// <summary>
    /// フレンドソート
    /// </summary>
    public static void SortFriends( GameObject Grid, int type, int order )
    {
        List< GameObject > list = new List< GameObject >();

        // Gridの子のCell
        foreach( Transform cell in Grid.transform )
        {
            // Only cells that contain a Unit/UnitBase(Clone) path take part. Other cells are
            // neither shown, hidden nor renamed.
            Transform child = cell.transform.Find( "Unit/UnitBase(Clone)" );

            if( child != null )
            {
                // The Unit object is passed in, and SortByType steps down to its first child.
                SortByType( child.parent.gameObject, type, list );
            }
        }
        // Friend grids map orders 1 and 2 onto 15 and 16, so the date orders use the friend's
        // update date instead of the unit's createDate. Order 15 is then reversed, which puts the
        // most recent first.
        if( order == 1 ){
			order = 15;
		}else if( order == 2 ){
			order = 16;
		}
        if( order != 0 )
        {
            SortByOrder( list, order );
        }

        // ソートされていることにしておく
        Grid.GetComponent< UIGrid >().sorted = true;

        // ソートを反映
        Grid.GetComponent< UIGrid >().repositionNow = true;

        list.Clear();
    }
	
	/// <summary>
    /// 種別でソートする
    /// </summary>
    private static void SortByType( GameObject child, int type, List< GameObject > listToSort )
    {
		// A "Unit" object is replaced by its first child, so the rest of the sort works on the
		// unit base object.
		GameObject go = ( child.name == "Unit" ) ? child.transform.GetChild( 0 ).gameObject : child;
		
        // Type 0 shows every object, 1–4 filter by battle type and 5–9 by attribute. An unknown
        // type logs a warning and leaves the object's visibility as it was. The object is also
        // left out of the list, so it is not reordered or renamed.
        switch( type )
        {
            case 0: // 全体
                setVisible( go, true );
                listToSort.Add( go );
                break;

            case 1: // 近距離
                SortByBattleType( go, UnitBaseController.BattleType.Near, listToSort );
                break;

            case 2: // 遠距離
                SortByBattleType( go, UnitBaseController.BattleType.Far, listToSort );
                break;

            case 3: // 魔法
                SortByBattleType( go, UnitBaseController.BattleType.Magic, listToSort );
                break;

            case 4: // 回復
                SortByBattleType( go, UnitBaseController.BattleType.Recovery, listToSort );
                break;

            case 5: // 火
                SortByAttributeType( go, UnitBaseController.UnitAttribute.Fire, listToSort );
                break;

            case 6: // 水
                SortByAttributeType( go, UnitBaseController.UnitAttribute.Water, listToSort );
                break;

            case 7: // 風
                SortByAttributeType( go, UnitBaseController.UnitAttribute.Wind, listToSort );
                break;

            case 8: // 光
                SortByAttributeType( go, UnitBaseController.UnitAttribute.Light, listToSort );
                break;

            case 9: // 闇
                SortByAttributeType( go, UnitBaseController.UnitAttribute.Dark, listToSort );
                break;

            default:
                UnityEngine.Debug.LogWarning( "SortByType : " + type + " unknown type" );
                break;
        }
    }
	
	/// <summary>
    /// バトル種別でソートする
    /// </summary>
    private static void SortByBattleType( GameObject child,
                                          UnitBaseController.BattleType type,
                                          List< GameObject > list )
    {
        // Matching objects are shown and queued for ordering, and the rest are hidden. The battle
        // type is read from the object's UnitBaseController.
        if( child.GetComponent< UnitBaseController >().type == type )
        {
            setVisible( child, true );
            list.Add( child );
        }
        else
        {
            setVisible( child, false );
        }
    }

    /// <summary>
    /// 属性でソートする
    /// </summary>
    private static void SortByAttributeType( GameObject child, UnitBaseController.UnitAttribute attr, List< GameObject > list )
    {
        if( child.GetComponent< UnitBaseController >().attr == attr )
        {
            setVisible( child, true );
            list.Add( child );
        }
        else
        {
            setVisible( child, false );
        }
    }

    /// <summary>
    /// 表示・非表示を切り替えます
    /// </summary>
    /// <param name="go"></param>
    /// <param name="visible"></param>
    private static void setVisible( GameObject go, bool visible )
    {
        // When the indicator flag is set, the unit base object itself is toggled. Otherwise its
        // container is toggled, one level up or, under a Unit object, two levels up, so the whole
        // cell shows or hides.
        UnitSortIndicatorModel unitIndicator = DataBase.Instance.GetModel< UnitSortIndicatorModel >();

        if( unitIndicator.unitSortIndicator )
        {
            go.SetActive( visible );
        }
        else if( go.transform.parent.name == "Unit" )
        { // シリアル番号確認画面やガチャユニット確認画面のような親がUnitオブジェクトのケース
            go.transform.parent.parent.gameObject.SetActive( visible );
        }
        else
        {
            go.transform.parent.gameObject.SetActive( visible );
        }
    }
	
	/// <summary>
    /// ソート順
    /// 1.所持ユニットの新しい順
    /// 2.所持ユニットの古い順
    /// 3.レアリティの高い順
    /// 4.レアリティの低い順
    /// 5.レベルの高い順
    /// 6.レベルの低い順
    /// 7.消費コストの高い順
    /// 8.消費コストの低い順
    /// 9.HPの高い順
    /// 10.HPの低い順
    /// 11.攻撃力の高い順
    /// 12.攻撃力の低い順
    /// 13.防御力の高い順
    /// 14.防御力の低い順
    /// 15.最近ログインした順
    /// 16.最近ログインしていない順
    /// </summary>
    private static void SortByOrder( List< GameObject > listToSort, int order )
    {
        // OrderSortAlgorithm always produces ascending order, and the odd orders (the descending
        // ones) are reversed afterwards. For HP order 9 with values 30, 10 and 20, ascending gives
        // 10, 20, 30, and the reversal gives 30, 20, 10.
        OrderSortAlgorithm( listToSort, order );

        switch( order )
        {
            case 1:
            case 3:
            case 5:
            case 7:
            case 9:
            case 11:
            case 13:
            case 15:
                listToSort.Reverse();
                break;

            default:
                break;
        }

        // Renaming comes after ordering, so the names carry the final positions.
        RenameToSort( listToSort );
    }
	
	/// <summary>
    /// オブジェクトのネーム付けを行う
    /// </summary>
    private static void RenameToSort( List< GameObject > listToSort )
    {
        int index = 0;
        UnitSortIndicatorModel unitIndicator = DataBase.Instance.GetModel< UnitSortIndicatorModel >();
        foreach( GameObject child in listToSort )
        {
            if( unitIndicator.unitSortIndicator )
            {
                // D4 pads the index to four digits, so 7 becomes "0007_UnitBase". This keeps the
                // string order of names equal to numeric order for indexes 0–9999.
                child.name = string.Format( "{0:D4}_UnitBase", index );
            }
            else if( child.transform.parent.name == "Unit" )
            { // シリアル番号確認画面やガチャユニット確認画面のような親がUnitオブジェクトのケース
                // The name goes on the same object that setVisible toggles, the cell two levels
                // up.
                child.transform.parent.parent.name = string.Format( "{0:D4}_FriendInfoBase", index );
            }
            else
            {
                child.transform.parent.name = string.Format( "{0:D4}_FriendInfoBase", index );
            }
            ++index;
        }
    }
	
	/// <summary>
    /// 日をUNIXでの秒数に変換する
    /// </summary>
    private static int getSecondFromDate( string date )
    {
        // Returns whole seconds since the UNIX epoch for a "yyyy-MM-dd HH:mm:ss" string. The
        // all-zero string and strings that fail to parse both become today's midnight.
        DateTime isoDate = new DateTime();
        try
        {
            if( date == "0000-00-00 00:00:00" )
            {
                isoDate = DateTime.Today;
            }
            else
            {
                isoDate = DateTime.ParseExact( date, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture );
            }
        }
        catch( FormatException e )
        {
            UnityEngine.Debug.LogException( e );
            isoDate = DateTime.Today;
        }
        return ( int )( isoDate - referenceDateTime ).TotalSeconds;
    }
	
	/// <summary>
    /// オーダー順で並べ替える
    /// </summary>
    private static void OrderSortAlgorithm( List< GameObject > listToSort, int order )
    {
        // Each key moves left past every earlier item whose value is greater than or equal to its
        // own. Because of >=, items with equal values end up in reverse of their collected order,
        // and the reversal for descending orders brings them back to collected order.
        // getDataToCompare runs again for each comparison, so date orders parse a string at every
        // step.
        for( int i = 1; i < listToSort.Count; i++ ){
            GameObject key = listToSort[i];
            int j;
            for( j = i;
                 j > 0 && getDataToCompare( listToSort[j - 1], order ) >= getDataToCompare( key, order );
                 j-- )
            {
                listToSort[j] = listToSort[j - 1];
            }
            listToSort[j] = key;
        }
    }
	
	/// <summary>
    /// 指定したオーダー順で比較する値を取得する
    /// </summary>
    private static int getDataToCompare( GameObject go, int order )
    {
        // Paired orders share one key, so the direction comes only from the reversal in
        // SortByOrder. An unknown order logs a warning and returns 0 for every item. Under >= that
        // moves each key to the front, so the list ends up reversed.
        switch( order )
        {
        case 1:
        case 2:
            return getSecondFromDate( go.GetComponent< UnitBaseController >().createDate );

        case 3:
        case 4:
            return go.GetComponent< UnitBaseController >().RareDegree;

        case 5:
        case 6:
            return go.GetComponent< UnitBaseController >().Level;

        case 7:
        case 8:
            return go.GetComponent< UnitBaseController >().Cost;

        case 9:
        case 10:
            return go.GetComponent< UnitBaseController >().Hp;

        case 11:
        case 12:
            return go.GetComponent< UnitBaseController >().Atk;

        case 13:
        case 14:
            return go.GetComponent< UnitBaseController >().Def;

        case 15:
		case 16:
			return getSecondFromDate( getFriendLoginDate( go ) );

        default:
            UnityEngine.Debug.LogWarning( "getDataToCompare : " + order + " unknown order" );
            break;
        }

        return 0;
    }

    // フレンドのログイン時間を取得する
    private static string getFriendLoginDate(GameObject go)
    {
        // The friend cell is two levels above the unit base object. Its controller is either a
        // friend list entry or a search result entry, and both expose the friend's update date.
        GameObject friend = go.transform.parent.parent.gameObject;
        FriendListBaseController base1 = friend.GetComponent<FriendListBaseController>();

        // nullになった場合は検索したフレンドとみなしてTryCast
        if (base1 != null)
        {
            return base1.FriendData.userData.updateDate;
        }
        else
        {
            FriendSearchResultBaseController base2 = friend.GetComponent<FriendSearchResultBaseController>();

            if( base2 != null )
            {
                return base2.FriendData.userData.updateDate;
            }
        }

        return string.Empty;
    }
}
