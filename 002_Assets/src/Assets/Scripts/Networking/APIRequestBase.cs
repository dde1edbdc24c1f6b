/*
 * Base for every request. Send builds the URL from APIConfig.API_SERVER_URL plus RelativeUrl and
 * waits for the response. It then decodes the body through the subclass, leaving either Header set
 * or Error explaining why not. Callers such as APIManager and ConnectionTaskManager drive Send,
 * then inspect Header and call Dispatch.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// API リクエストの基底クラス。APIConfig.API_SERVER_URL + 相対 URL に HTTP で送る
/// </summary>
public abstract class APIRequestBase {

    /// <summary>受け取ったレスポンスのヘッダー。レスポンスがなければ null</summary>
    internal MsgPackDataHeader Header { get; private set; }

    /// <summary>レスポンスを受け取れなかった理由</summary>
    internal string Error { get; private set; }

    /// <summary>
    /// ConnectionTaskManager chooses the Retry state only when every failed request returns true
    /// here.
    /// </summary>
    public virtual bool IsRetryable {
        get {
            return false;
        }
    }

    internal abstract string RelativeUrl { get; }

    /// <summary>POST の本文。null なら GET</summary>
    internal abstract byte[] PostData { get; }

    /// <summary>失敗したヘッダーを呼び出し側が受け取るかどうか</summary>
    internal abstract bool HandlesError { get; }

    /// <summary>レスポンスを解析してヘッダーを返す</summary>
    protected abstract MsgPackDataHeader decode(byte[] bytes);

    /// <summary>解析済みのレスポンスをコールバックに渡す</summary>
    internal abstract void Dispatch();

    internal IEnumerator Send() {
        // Cleared first because the same object is sent again on retry, so results from the last
        // attempt must not leak through.
        Header = null;
        Error = null;
        string url = APIConfig.API_SERVER_URL + RelativeUrl;
        // Sends a GET when PostData is null and a POST otherwise.
        WWW www = PostData == null ? new WWW(url) : new WWW(url, PostData);
        while (!www.isDone) {
            yield return null;
        }

        string decodeError = null;
        byte[] bytes = www.bytes;
        // An empty or missing body skips decoding, so Header stays null.
        if (bytes != null && bytes.Length > 0) {
            try {
                Header = decode(bytes);
            } catch (Exception e) {
                decodeError = e.Message;
            }
        }
        if (Header == null) {
            // Picks the first available cause: the transport error, then the decode exception
            // message, then "no response: " plus the URL.
            Error = !string.IsNullOrEmpty(www.error) ? www.error : (decodeError ?? "no response: " + url);
        }
    }
}
