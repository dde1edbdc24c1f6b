/*
 * Serializable asset describing one banner: its image sources, link, note text, start and end time
 * strings, priority, type, shadow setting and the quest, area, field and world ids it points to.
 * Only hasValidImage has logic, and it reads just the image fields.
 */
using System;
using UnityEngine;

[Serializable]
public class BannerInfoModel : ScriptableObject
{
    public int bannerId = 0; // バナーID
    public string img; //バナー画像
    public string link; // バナーリンク
    public string text; // 注釈
    public string startTime; // 開始時刻
    public string endTime; // 終了時刻
    public int priority; // 表示優先順位
    public int type; // バナー種類
    public int shadow; // 影表示設定
    public int questId; // クエストid
    public int areaId; // エリアid
    public int fieldId;
    public int worldId;
    public string externalImg; // 外部バナー画像名
    public string externalImgDomain; // 外部バナードメイン

    /// <summary>
    /// Names the value 7 of the int type field; no other type value is named here.
    /// </summary>
    public enum TYPE { PRESENT = 7 } // バナー種類(type)

    /// <summary>
    /// 有効な画像が存在しているかどうか
    /// 外部画像の参照先と、バナー画像のどちらかが設定されているかどうか
    /// </summary>
    /// <returns></returns>
    public bool hasValidImage()
    {
        // An external image counts only when both domain and name are set; otherwise a non-empty
        // img alone is enough, and a banner with neither returns false.
        if (!String.IsNullOrEmpty(externalImgDomain) && !String.IsNullOrEmpty(externalImg))
        {
            return true;
        }
        if (!string.IsNullOrEmpty(img))
        {
            return true;
        }
        return false;
    }
}
