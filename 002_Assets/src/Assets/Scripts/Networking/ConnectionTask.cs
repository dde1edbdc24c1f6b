/*
 * A page pretask. Subclasses register API requests and texture and asset bundle reservations in
 * OnStartConnection. ConnectionTaskManager then pulls the requests with TakeRequests and runs
 * deferred callbacks with RunCachedResults. GetData can answer from a model already in the
 * DataBase; then no request is queued and the callback waits in a deferred list. Otherwise the
 * request's success callback finds the model in the response by reflection, stores it and passes
 * it on. Unload flags decide whether ResourceUnload frees earlier asset bundles and textures.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// ページのプリタスク。OnStartConnection で API・テクスチャ・アセットバンドルを登録し、
/// ConnectionTaskManager が API、辞書、アセットバンドル、テクスチャの順に取得する
/// </summary>
public class ConnectionTask {

    public enum UIType {
        None,
        EffectOnly,
        DownloadSlider,
        Overlay,
    }

    public enum RetryType {
        Default,
        Possible,
    }

    public UIType uiType = UIType.None;
    public RetryType retryType = RetryType.Default;

    /// <summary>false ならページ切り替え時に前のリソースを解放しない</summary>
    protected bool useUnload = true;

    private bool unloadAssetBundleAll = true;
    private bool unloadTextureAll = true;
    private bool unloadProtectedTexture = false;
    /// <summary>
    /// Requests waiting to be sent; TakeRequests swaps this list out, so each request is handed
    /// over only once.
    /// </summary>
    private List<APIRequestBase> requests = new List<APIRequestBase>();
    /// <summary>
    /// Callbacks for models found in the DataBase, held until RunCachedResults.
    /// </summary>
    private List<Action> cachedResults = new List<Action>();

    /// <summary>ヘッダーが失敗したリクエストがあった</summary>
    internal bool failed;

    public virtual void OnStartConnection() {
    }

    /// <summary>前のページのリソースを解放する(PageSwitchManager がプリタスク開始前に呼ぶ)</summary>
    public void ResourceUnload() {
        if (willUnloadAssetBundle()) {
            AssetbundleListModel.UnloadAllAssetbundle(false);
        }
        if (willUnloadTexture()) {
            TextureListModel.UnloadAll(unloadProtectedTexture);
        }
    }

    public void SetUnloadAssetBundleAll(bool unload) {
        unloadAssetBundleAll = unload;
    }

    /// <summary>
    /// Sets both flags together, so a call with only the first argument resets unloadProtected to
    /// false.
    /// </summary>
    public void SetUnloadTextureAll(bool unload, bool unloadProtected = false) {
        unloadTextureAll = unload;
        unloadProtectedTexture = unloadProtected;
    }

    protected internal void AddApiRequest(APIRequestBase api) {
        requests.Add(api);
    }

    /// <summary>
    /// DataBase に TModel があればリクエストせずにそれを返す(forceRequest なら必ずリクエスト)。
    /// リクエストした時は、成功したレスポンスの TModel 型のメンバーを DataBase に保存して onReceive を呼ぶ
    /// </summary>
    protected TReq GetData<TReq, TModel>(Action<TModel> onReceive = null, bool forceRequest = false) where TReq : MsgPackDataAPI, new() {
        // On a hit, the returned TReq is never added to the request list, so it is never sent. The
        // callback runs on the manager's next RunCachedResults pass, not during this call.
        TModel cached = Singleton<DataBase>.Instance.GetModel<TModel>();
        if (!forceRequest && cached != null) {
            cachedResults.Add(() => {
                if (onReceive != null) {
                    onReceive(cached);
                }
            });
            return new TReq();
        }
        return request<TReq, TModel>(onReceive, true);
    }

    /// <summary>必ずリクエストする。save なら受け取ったモデルを DataBase に保存する</summary>
    protected TReq GetDataFromServer<TReq, TModel>(Action<TModel> onReceive = null, bool save = true) where TReq : MsgPackDataAPI, new() {
        return request<TReq, TModel>(onReceive, save);
    }

    private TReq request<TReq, TModel>(Action<TModel> onReceive, bool save) where TReq : MsgPackDataAPI, new() {
        TReq req = new TReq();
        // A failed header skips both saving and the callback, so the DataBase keeps its previous
        // model.
        req.SetOnSuccessEvent<BaseMsgPackDataRes>((res) => {
            if (!res.header.IsSuccess()) {
                return;
            }
            // When no field of the response matches, model is the type's default, null for
            // classes. That value is what gets saved and passed to onReceive.
            TModel model = modelOf<TModel>(res);
            if (save) {
                Singleton<DataBase>.Instance.SetModel<TModel>(model);
            }
            if (onReceive != null) {
                onReceive(model);
            }
        });
        AddApiRequest(req);
        return req;
    }

    /// <summary>レスポンスの TModel 型のフィールドの値(null でない最初のもの)</summary>
    private static TModel modelOf<TModel>(BaseMsgPackDataRes res) {
        // Scans public instance fields, including the inherited header and maintenance fields, and
        // takes the first non-null one that GetFields yields whose type fits TModel. Example: for
        // a UserDataRes with TModel UserDataModel, both user and user_data qualify, and whichever
        // non-null one comes first is returned.
        foreach (FieldInfo f in res.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
            if (typeof(TModel).IsAssignableFrom(f.FieldType)) {
                object value = f.GetValue(res);
                if (value != null) {
                    return (TModel)value;
                }
            }
        }
        return default(TModel);
    }

    protected void AddTextureList(string category, List<string> fileNames, bool isProtected = false) {
        foreach (string fileName in fileNames) {
            TextureListModel.ReserveLoad(category, fileName, isProtected, false);
        }
    }

    /// <summary>外部ドメインのテクスチャ(ドメイン → ファイル名)。ファイル名で登録する</summary>
    protected void AddExternalTextureList(string category, Dictionary<string, string> domainToFile, bool isProtected = false) {
        // Only the dictionary values, the file names, are reserved; the domain keys are not used.
        foreach (KeyValuePair<string, string> pair in domainToFile) {
            TextureListModel.ReserveLoad(category, pair.Value, isProtected, false);
        }
    }

    protected void AddAssetbundleList(string category, List<string> names, bool isProtected = false, bool saveLocal = false) {
        foreach (string name in names) {
            AssetbundleListModel.ReserveLoad(category, name, isProtected, saveLocal);
        }
    }

    /// <summary>
    /// useUnload set to false overrides both unload flags.
    /// </summary>
    internal virtual bool willUnloadAssetBundle() {
        return useUnload && unloadAssetBundleAll;
    }

    internal virtual bool willUnloadTexture() {
        return useUnload && unloadTextureAll;
    }

    /// <summary>まだ送っていないリクエストを取り出す</summary>
    internal virtual List<APIRequestBase> TakeRequests() {
        List<APIRequestBase> list = requests;
        requests = new List<APIRequestBase>();
        return list;
    }

    /// <summary>DataBase から返すことにしたモデルをコールバックに渡す</summary>
    internal virtual void RunCachedResults() {
        // Swapped out before running, so a callback that queues new deferred results adds to the
        // fresh list. Those run on the next pass instead of changing the list being iterated.
        List<Action> list = cachedResults;
        cachedResults = new List<Action>();
        foreach (Action result in list) {
            result();
        }
    }
}
