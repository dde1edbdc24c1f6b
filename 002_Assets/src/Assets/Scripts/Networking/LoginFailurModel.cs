/*
 * Defines a ScriptableObject that holds one integer error code.
 */
using UnityEngine;

/// <summary>
/// ログイン失敗(ユーザー情報の取得失敗)。エラー画面のエラー番号になる
/// </summary>
public class LoginFailurModel : ScriptableObject {

    public int errorCode;
}
