/*
 * Maps a UnitSimpleModel onto the display fields of the UnitBaseController base. Assigning
 * UnitModel copies name, stats, cost, sale yields and status flags in one step. The value must be
 * non-null with unitMst set, because both are dereferenced directly.
 */
using UnityEngine;

public class CustomUnitBaseController : UnitBaseController
{
    private UnitSimpleModel _unitModel;

    public UnitSimpleModel UnitModel
    {
        get
        {
            return _unitModel;
        }
        set
        {
            _unitModel = value;

            Name            = value.unitMst.name;
            RareDegree      = value.unitMst.rarity;
            // Rarity drives both the rarity value and the star count.
            StarCount       = value.unitMst.rarity;
            Level           = value.unitLevel;
            Atk             = value.attack;
            Def             = value.defense;
            Hp              = value.hp;
            Cost            = value.unitMst.deckCost;
            // 売って入手できる素材
            if (value.sellInfo != null)
            {
                SaleMedal       = value.sellInfo.medal;
                SaleGold        = value.sellInfo.virtualMoney;
                SalePoint       = value.sellInfo.unitGrowthPoint;
            }

            hasLevel        = true;
            // Any evolutionLevel above zero counts as burst. isLeader is an int where any positive
            // value means leader.
            isBurst         = value.unitMst.evolutionLevel > 0 ? true : false;
            isLeader        = value.isLeader > 0 ? true : false;
            isParty         = value.includeParty;

            // 「NEW」フラグ
			if(value.unitMst.isNew)
				isNew = true;

            // 売却済
            if (value.unitMst.sellInfo != null)
            {
                // The unit is marked sold when any of the three master price parts is positive; a
                // medal price of 1 alone sets isSold.
                if (value.unitMst.sellInfo.price.unitGrowthPoint > 0 || value.unitMst.sellInfo.price.virtualMoney > 0 || value.unitMst.sellInfo.price.medal > 0)
                {
                    isSold = true;
                }
            }

            // 限界突破
            if (value.unitMst.limitBreakInfo != null)
            {
                // Limit break is flagged only when the after-unit has a positive master id. Once
                // limitBreakInfo exists, afterUnitDetail and its unitMst must be non-null.
                if (value.unitMst.limitBreakInfo.afterUnitDetail.unitMst.unitMstId > 0)
                {
                    isLimitBreak = true;
                }
            }

            // Integer master codes are cast straight to the enums.
            type            = (BattleType)value.unitMst.battleType;
            attr            = (UnitAttribute)value.unitMst.attribute;
            showType        = ShowPropertyType.Name;
            createDate      = value.createDate;
            updateDate      = value.updateDate;
        }
    }
}
