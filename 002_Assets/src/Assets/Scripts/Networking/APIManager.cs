/*
 * Sends requests without any loading UI, running each one as a coroutine on this singleton. Only
 * requests still in the in-flight list when they finish are handled, so FinishAllApi drops every
 * pending response. A transport failure goes to the handler set through SetErrorEvent. A failed
 * header is only logged and is still dispatched to the request's own callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UI なしで API を送る。通信エラーは SetErrorEvent のイベントに渡す
/// </summary>
public class APIManager : Singleton<APIManager> {

    private List<APIRequestBase> connections = new List<APIRequestBase>();
    private Action<string, APIRequestBase> onError;

    public void StartConnection(APIRequestBase api) {
        connections.Add(api);
        StartCoroutine(connect(api));
    }

    public void SetErrorEvent(Action<string, APIRequestBase> onError) {
        this.onError = onError;
    }

    /// <summary>通信中の API の数</summary>
    public int GetApiNum() {
        return connections.Count;
    }

    /// <summary>通信中の API を打ち切る(レスポンスは捨てる)</summary>
    public void FinishAllApi() {
        connections.Clear();
    }

    /// <summary>
    /// Steps the request's Send enumerator by hand so its yields run inside this coroutine.
    /// </summary>
    private IEnumerator connect(APIRequestBase api) {
        IEnumerator send = api.Send();
        while (send.MoveNext()) {
            yield return send.Current;
        }
        // A false result means FinishAllApi cleared the list while this request was in flight, so
        // its response is ignored.
        if (!connections.Remove(api)) {
            yield break;
        }
        if (api.Header == null) {
            Debug.LogWarning("connection error: " + api.RelativeUrl + " " + api.Error);
            if (onError != null) {
                onError(api.Error, api);
            }
            yield break;
        }
        if (!api.Header.IsSuccess()) {
            Debug.LogWarning("server error: " + api.RelativeUrl + " [" + api.Header.status + "]" + api.Header.errorMessage);
        }
        api.Dispatch();
    }
}
