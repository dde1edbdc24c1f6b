/*
 * Collects one page's API requests into a single ConnectionTask and hands the whole task to
 * PageSwitchManager as a pre-task. Requests are added first, either through the base class's
 * GetData and GetDataFromServer or built here and passed to AddApiRequest, and then Enqueue runs
 * them. The completion callback calls OnSuccess only when the base class's failed flag is unset.
 */
using System;

/// <summary>
/// ページ内で使うリクエストのまとまり。Enqueue でプリタスクとして実行し、
/// 全てのリクエストが成功した時に OnSuccess を呼ぶ。前のページのリソースは解放しない
/// </summary>
public class GroupConnectionTask : ConnectionTask {

    public Action OnSuccess;

    public GroupConnectionTask() {
        useUnload = false;
    }

    public TReq AddRequest<TReq, TModel>(Action<TModel> onReceive = null, bool forceRequest = false) where TReq : MsgPackDataAPI, new() {
        return GetData<TReq, TModel>(onReceive, forceRequest);
    }

    /// <summary>モデルを持たないリクエスト(キャッシュがないので forceRequest に関わらず必ず送る)</summary>
    public TReq AddRequest<TReq>(Action<BaseMsgPackDataRes> onReceive = null, bool forceRequest = false) where TReq : MsgPackDataAPI, new() {
        TReq req = new TReq();
        req.SetOnSuccessEvent<BaseMsgPackDataRes>((res) => {
            // An error header skips the handler, so onReceive only ever sees successful responses.
            if (res.header.IsSuccess() && onReceive != null) {
                onReceive(res);
            }
        });
        AddApiRequest(req);
        return req;
    }

    public TReq AddRequestToServer<TReq, TModel>(Action<TModel> onReceive = null, bool save = true) where TReq : MsgPackDataAPI, new() {
        return GetDataFromServer<TReq, TModel>(onReceive, save);
    }

    public void Enqueue(PageSwitchManager.Effect effect) {
        Singleton<PageSwitchManager>.Instance.RunPreTask(this, () => {
            if (!failed && OnSuccess != null) {
                OnSuccess();
            }
        }, effect);
    }
}
