/*
 * Runs one pretask at a time as a coroutine that follows a fixed order. It sends requests one by
 * one, including any that callbacks add, then loads dictionaries, asset bundles and textures, and
 * finally sets Finished. Each run gets a new generation number, and a coroutine that sees a
 * different number after a yield stops; this is how FinishAllTask and a new StartConnection cancel
 * earlier work. Failures leave the state at Retry, Error or an API error state, and StartRetry
 * resumes from failedRequests. Callers poll GetState, CheckFinish and the download counters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プリタスクを実行する。API を順に送り(コールバックが追加したものも含む)、
/// 次に辞書、アセットバンドル、テクスチャをダウンロードする。PageSwitchManager が状態を見て UI を出す
/// </summary>
public class ConnectionTaskManager : Singleton<ConnectionTaskManager> {

    public enum State {
        Idle,
        Connecting,
        WaitDownloadAssetBundle,
        WaitDownloadTexture,
        Finished,
        ApiError,
        PvpError,
        TowerError,
        Error,
        Retry,
    }

    public enum Res {
        Processing,
        Success,
    }

    private ConnectionTask task;
    private State state = State.Idle;
    /// <summary>
    /// Incremented for every run and cancel; a running coroutine compares its own copy to this
    /// value after each yield.
    /// </summary>
    private int generation;
    /// <summary>
    /// Requests to resend on retry: those with a transport error, and one with an unhandled failed
    /// header.
    /// </summary>
    private List<APIRequestBase> failedRequests = new List<APIRequestBase>();
    private List<string> apiErrorMessages = new List<string>();
    private string lastErrorMessage = string.Empty;
    private int maxAssetBundleNum;
    private int nowAssetBundleNum;
    private int maxTextureNum;
    private int nowTextureNum;

    /// <summary>true の間はダウンロードを始めない</summary>
    public bool HoldDownloading { get; set; }

    /// <summary>
    /// Resets counters and errors but not task.failed. The empty start queue makes the first pass
    /// pull the task's requests through TakeRequests.
    /// </summary>
    public void StartConnection(ConnectionTask task) {
        this.task = task;
        failedRequests.Clear();
        apiErrorMessages.Clear();
        lastErrorMessage = string.Empty;
        maxAssetBundleNum = nowAssetBundleNum = maxTextureNum = nowTextureNum = 0;
        run(new List<APIRequestBase>());
    }

    /// <summary>通信エラーになったリクエスト(なければ失敗したダウンロード)をやり直す</summary>
    public void StartRetry() {
        // Accepted only from Error or Retry; in other states, or with no task, nothing happens.
        if (task == null || (state != State.Error && state != State.Retry)) {
            return;
        }
        // Copied because failedRequests is cleared next and refilled by the new run. After a
        // download failure the list is empty, so the run pulls any new task requests and then
        // resumes downloading the reservations that remain.
        List<APIRequestBase> retry = new List<APIRequestBase>(failedRequests);
        failedRequests.Clear();
        apiErrorMessages.Clear();
        lastErrorMessage = string.Empty;
        run(retry);
    }

    /// <summary>実行中のタスクを打ち切る</summary>
    public void FinishAllTask() {
        // The old coroutine is not stopped at once: a Send in progress finishes, then the
        // generation check makes it exit without handling the response.
        generation++;
        task = null;
        failedRequests.Clear();
        state = State.Idle;
    }

    /// <summary>受け取ったエラーとエラーイベントを消す</summary>
    public void ResetReceiveEvent() {
        apiErrorMessages.Clear();
        lastErrorMessage = string.Empty;
        // Also removes the error handler from APIManager, not just this manager's messages.
        Singleton<APIManager>.Instance.SetErrorEvent(null);
    }

    public Res CheckFinish() {
        return state == State.Finished ? Res.Success : Res.Processing;
    }

    public State GetState() {
        return state;
    }

    public int GetMaxAssetBundleDownloadNum() {
        return maxAssetBundleNum;
    }

    public int GetNowAssetBundleDownloadNum() {
        return nowAssetBundleNum;
    }

    public int GetMaxDownloadNum() {
        // Bundle and texture counts are summed so one progress bar can cover both phases.
        return maxAssetBundleNum + maxTextureNum;
    }

    public int GetNowDownloadNum() {
        return nowAssetBundleNum + nowTextureNum;
    }

    /// <summary>最後の通信・ダウンロードエラー</summary>
    public string GetLastErrorMessage() {
        return lastErrorMessage;
    }

    /// <summary>失敗したヘッダーのエラーメッセージ</summary>
    public string GetApiErrorMessages() {
        return string.Join("\n", apiErrorMessages.ToArray());
    }

    private void run(List<APIRequestBase> queue) {
        state = State.Connecting;
        // Pre-incrementing gives the new coroutine a number that differs from any older
        // coroutine's copy, so the older one exits at its next check.
        StartCoroutine(process(++generation, queue));
    }

    private IEnumerator process(int gen, List<APIRequestBase> queue) {
        while (true) {
            // Deferred DataBase callbacks run before each send, and they may register more
            // requests that the next TakeRequests picks up.
            task.RunCachedResults();
            // The task is asked for more requests only when the local queue is empty. This keeps
            // the order: retried or already-taken requests go first, then newly added ones.
            if (queue.Count == 0) {
                queue = task.TakeRequests();
                if (queue.Count == 0) {
                    break;
                }
            }
            APIRequestBase api = queue[0];
            queue.RemoveAt(0);

            IEnumerator send = api.Send();
            while (send.MoveNext()) {
                yield return send.Current;
            }
            if (gen != generation) {
                yield break;
            }

            // A transport failure does not stop the loop; later requests are still sent, and the
            // failure is judged after the queue drains.
            if (api.Header == null) {
                Debug.LogWarning("connection error: " + api.RelativeUrl + " " + api.Error);
                lastErrorMessage = api.Error;
                failedRequests.Add(api);
                continue;
            }
            if (!api.Header.IsSuccess()) {
                Debug.LogWarning("server error: " + api.RelativeUrl + " [" + api.Header.status + "]" + api.Header.errorMessage);
                // Set even when the request handles its own error, so the task records every
                // failed header.
                task.failed = true;
            }
            // Read before Dispatch, so the check below uses the value the request had before its
            // callbacks ran.
            bool handled = api.HandlesError;
            api.Dispatch();
            // Dispatch callbacks may cancel or restart the manager, which changes generation.
            if (gen != generation) {
                yield break;
            }
            // An unhandled failed header stops the run at once: requests still queued are not sent
            // and the downloads are skipped.
            if (!api.Header.IsSuccess() && !handled) {
                apiErrorMessages.Add(api.Header.errorMessage);
                failedRequests.Add(api);
                state = errorStateOf(api);
                yield break;
            }
        }
        if (failedRequests.Count > 0) {
            // Example: one transport failure on a request whose IsRetryable is false gives Error;
            // if every failed request is retryable, it gives Retry.
            state = failedRequests.TrueForAll((r) => r.IsRetryable) ? State.Retry : State.Error;
            yield break;
        }

        while (HoldDownloading) {
            yield return null;
            if (gen != generation) {
                yield break;
            }
        }

        // Dictionaries load with no progress counters and no state of their own, so the state
        // stays Connecting meanwhile.
        DictionaryListModel.queue.LoadReserved();
        while (DictionaryListModel.queue.IsLoading()) {
            yield return null;
            if (gen != generation) {
                yield break;
            }
        }
        if (downloadFailed(DictionaryListModel.queue.GetLastError())) {
            yield break;
        }

        // Asset bundles finish before textures start; the lambda copies each progress report into
        // the bundle counters.
        IEnumerator bundles = download(gen, AssetbundleListModel.queue, State.WaitDownloadAssetBundle,
            (max, now) => { maxAssetBundleNum = max; nowAssetBundleNum = now; });
        while (bundles.MoveNext()) {
            yield return bundles.Current;
        }
        // The generation check is needed here because download exits normally when cancelled,
        // which returns control to this point.
        if (gen != generation || downloadFailed(AssetbundleListModel.queue.GetLastError())) {
            yield break;
        }

        IEnumerator textures = download(gen, TextureListModel.queue, State.WaitDownloadTexture,
            (max, now) => { maxTextureNum = max; nowTextureNum = now; });
        while (textures.MoveNext()) {
            yield return textures.Current;
        }
        if (gen != generation || downloadFailed(TextureListModel.queue.GetLastError())) {
            yield break;
        }

        state = State.Finished;
    }

    /// <summary>予約をダウンロードして終わるまで待つ。予約があれば waiting の状態にし、progress に(予約数, 完了数)を渡す</summary>
    private IEnumerator download(int gen, DownloadQueue queue, State waiting, System.Action<int, int> progress) {
        // Reserve count is read after LoadReserved, and the state changes only when something is
        // reserved. Example: with 2 bundles and 0 textures, the state stays
        // WaitDownloadAssetBundle through the texture phase until Finished.
        queue.LoadReserved();
        int max = queue.GetReserveCount();
        if (max > 0) {
            state = waiting;
        }
        while (queue.IsLoading()) {
            // Progress is reported before each yield and once more after loading ends, so the
            // final count reaches the counters.
            progress(max, queue.GetLoadedCount());
            yield return null;
            if (gen != generation) {
                yield break;
            }
        }
        progress(max, queue.GetLoadedCount());
    }

    /// <summary>ダウンロードの失敗はリトライ可能(失敗したものは予約に残る)</summary>
    private bool downloadFailed(string error) {
        // Only null means success; any other value, even an empty string, is treated as a failure.
        if (error == null) {
            return false;
        }
        Debug.LogWarning("download error: " + error);
        lastErrorMessage = error;
        // Retry lets StartRetry run again; failedRequests stays empty, so the retry goes back to
        // the downloads.
        state = State.Retry;
        return true;
    }

    /// <summary>
    /// 誰も受け取らなかった失敗ヘッダーの状態。ログインに失敗している時は再ログインさせる(Error)、
    /// PVP・タワーの API はそれぞれの画面に戻す
    /// </summary>
    private State errorStateOf(APIRequestBase api) {
        // A stored LoginFailurModel outranks the URL checks, so even a PVP or tower request gives
        // Error.
        if (Singleton<DataBase>.Instance.GetModel<LoginFailurModel>() != null) {
            return State.Error;
        }
        // Matches on the RelativeUrl prefix only; any other path gives ApiError.
        if (api.RelativeUrl.StartsWith("/pvp/")) {
            return State.PvpError;
        }
        if (api.RelativeUrl.StartsWith("/tower/")) {
            return State.TowerError;
        }
        return State.ApiError;
    }
}
