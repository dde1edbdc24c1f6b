/*
 * ScriptableObject holding an API error's header, its quest category and whether a message should
 * be shown.
 */
using UnityEngine;

/// <summary>
/// 遷移先のページで表示する API エラー
/// </summary>
public class OnErrorModel : ScriptableObject {

    public enum ErrorCategory {
        EventQuest,
        CompetitionQuest,
        JointQuest,
    }

    public MsgPackDataHeader header;
    public ErrorCategory category;
    public bool willShowMessage;
}
