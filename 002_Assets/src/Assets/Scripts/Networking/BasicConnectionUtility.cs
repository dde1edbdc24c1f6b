/*
 * Wraps one request in a new GroupConnectionTask with an optional success callback, then enqueues
 * it with the given page-switch effect, InPageLoading by default.
 */
using System;

/// <summary>
/// 一つの API をローディング表示・エラー表示つきで送る(PageSwitchManager のプリタスクとして実行)。
/// onSuccess はヘッダーが成功した時だけ呼ぶ
/// </summary>
public class BasicConnectionUtility : Singleton<BasicConnectionUtility> {

    public void StartConnection(APIRequestBase api, Action onSuccess = null, PageSwitchManager.Effect effect = PageSwitchManager.Effect.InPageLoading) {
        GroupConnectionTask task = new GroupConnectionTask();
        task.AddApiRequest(api);
        task.OnSuccess = onSuccess;
        task.Enqueue(effect);
    }
}
