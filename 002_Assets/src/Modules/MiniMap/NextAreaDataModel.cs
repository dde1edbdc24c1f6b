/*
 * Serializable asset holding one area's id, road-image and unlock settings, and its mass entries.
 */
using System;
using UnityEngine;


[Serializable]
public class NextAreaDataModel : ScriptableObject
{
    public int areaId = 0; // エリアId
    public int showRoadImg = 0; // 道画像表示設定
    public int roadOpenFlag = 0; //解放フラグ
    public AreaMassDataModel[] areaMass; // 目数データ
}
