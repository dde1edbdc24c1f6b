using UnityEngine;

/// <summary>
/// Serializable lets Unity save these public fields and show them in the Inspector.
/// </summary>
[System.Serializable]
public class BattleUnitData
{
    public GameObject prefab;
    public BattleUnitParameter parameter;

    public BattleUnitData() { }
}

[System.Serializable]
public class BattleUnitData_SpEnemy : BattleUnitData
{
    /// <summary>
    /// Adds fields on top of the inherited prefab and parameter.
    /// </summary>
    public int level;
    public double growingParameter;	//	SP敵の値に加算する *1.0倍とか書ける
    
    public int appearDistance;
	
    public bool forceAppear;
}
