/*
 * Sends one MessagePack request and hands its decoded response to callbacks. The factories or
 * setters fix the path, the optional body and the response type. The base class then calls decode
 * with the raw bytes, which stores the response and returns its header, and later calls Dispatch,
 * which flags maintenance and then runs the success callback and, on a failed header, the error
 * callback. The type in resType must match the cast inside the success wrapper, which is why both
 * are set together.
 */
using System;
using System.Text;
using MessagePack;

/// <summary>
/// MessagePack の API。リクエスト本文とレスポンスはフィールド名をキーにしたマップ
/// </summary>
public class MsgPackDataAPI : APIRequestBase {

    private string relUrl;
    private byte[] postData;
    /// <summary>
    /// Decides which class the bytes are deserialized into; the success wrapper casts to this type.
    /// </summary>
    private Type resType = typeof(BaseMsgPackDataRes);
    private Action<BaseMsgPackDataRes> onSuccess;
    private Action<MsgPackDataHeader> onError;
    private bool readsHeader;
    private BaseMsgPackDataRes response;

    public MsgPackDataAPI() {

    }

    /// <summary>GET の API を作る。onSuccess は失敗したヘッダーのレスポンスも受け取る</summary>
    public static MsgPackDataAPI CreateConnection<TRes>(string relUrl, Action<TRes> onSuccess = null) where TRes : BaseMsgPackDataRes {
        MsgPackDataAPI api = new MsgPackDataAPI();
        api.setUrl(relUrl);
        api.setSuccessEvent<TRes>(onSuccess);
        // A success callback given here also sees failed headers, so HandlesError reports true.
        api.readsHeader = onSuccess != null;
        return api;
    }

    /// <summary>data を本文にした POST の API を作る</summary>
    public static MsgPackDataAPI CreatePostConnection<TReq, TRes>(string relUrl, TReq data, Action<TRes> onSuccess) where TRes : BaseMsgPackDataRes {
        MsgPackDataAPI api = CreateConnection<TRes>(relUrl, onSuccess);
        api.SetData(data);
        return api;
    }

    /// <summary>
    /// クラス名から作る既定のパス: 末尾の Request を除き、最初の単語がコントローラ、残りがスネークケースのアクション
    /// (UserRequest → /user、HomeGetFieldSummaryListRequest → /home/get_field_summary_list)
    /// </summary>
    public string Url {
        // Example: "UserGetDataRequest" loses "Request", then 'G' opens the action with '/' and
        // 'D' adds '_', giving "/user/get_data"; consecutive capitals each split, so "API" gives
        // "_a_p_i".
        get {
            string name = GetType().Name;
            if (name.EndsWith("Request")) {
                name = name.Substring(0, name.Length - "Request".Length);
            }
            StringBuilder url = new StringBuilder("/");
            bool action = false;
            for (int i = 0; i < name.Length; i++) {
                if (i > 0 && char.IsUpper(name[i])) {
                    url.Append(action ? '_' : '/');
                    action = true;
                }
                url.Append(char.ToLowerInvariant(name[i]));
            }
            return url.ToString();
        }
    }

    protected void setUrl(string url) {
        relUrl = url;
    }

    protected void setSuccessEvent<TRes>(Action<TRes> onSuccess) where TRes : BaseMsgPackDataRes {
        resType = typeof(TRes);
        // The wrapper casts to TRes, which is safe only because resType was set to TRes just
        // before.
        this.onSuccess = onSuccess == null ? null : (res) => onSuccess((TRes)res);
    }

    public virtual void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        // Keeps the current resType when it is already an M; otherwise uses M itself.
        Type type = typeof(M).IsAssignableFrom(resType) ? resType : typeof(M);
        this.setSuccessEvent<BaseMsgPackDataRes>((res) => onSuccess((M)(object)res));
        // Must come after the call above, since setSuccessEvent overwrites resType with
        // BaseMsgPackDataRes; a type outside BaseMsgPackDataRes falls back to the base response.
        resType = typeof(BaseMsgPackDataRes).IsAssignableFrom(type) ? type : typeof(BaseMsgPackDataRes);
    }

    /// <summary>ヘッダーが失敗だった時に呼ばれる</summary>
    public MsgPackDataAPI SetOnError(Action<MsgPackDataHeader> onError) {
        this.onError = onError;
        return this;
    }

    /// <summary>本文を設定して POST にする</summary>
    public MsgPackDataAPI SetData<TReq>(TReq data) {
        // Serialized immediately with the declared type TReq, so later changes to data are not
        // sent; PostData stays null until this runs.
        postData = MessagePackSerializer.Serialize(typeof(TReq), data, MsgPackDataResolver.Options);
        return this;
    }

    internal override string RelativeUrl {
        get {
            // An explicit path wins; otherwise the path comes from the class name.
            return relUrl ?? Url;
        }
    }

    internal override byte[] PostData {
        get {
            return postData;
        }
    }

    internal override bool HandlesError {
        get {
            // It is also true when the decoded response carries maintenance data, even with no
            // callbacks at all.
            return onError != null || readsHeader || (response != null && response.maintenance != null);
        }
    }

    protected override MsgPackDataHeader decode(byte[] bytes) {
        // Kept for Dispatch; a null result returns a null header.
        response = (BaseMsgPackDataRes)MessagePackSerializer.Deserialize(resType, bytes, MsgPackDataResolver.Options);
        return response == null ? null : response.header;
    }

    internal override void Dispatch() {
        // Maintenance data is stored and the page manager is flagged before any callback runs, so
        // callbacks already see that state.
        if (response.maintenance != null) {
            Singleton<DataBase>.Instance.SetModel<MaintenanceModel>(response.maintenance);
            Singleton<PageSwitchManager>.Instance.isMaintenance = true;
        }
        if (onSuccess != null) {
            // Runs whether or not the header succeeded; the error callback comes afterwards, only
            // on failure.
            onSuccess(response);
        }
        if (!response.header.IsSuccess() && onError != null) {
            onError(response.header);
        }
    }
}
