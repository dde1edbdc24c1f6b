/*
 * Runs login as a GroupConnectionTask that fetches UserRequest from the server into UserDataModel,
 * and records the outcome in DataBase. On success SetLoginResult deletes LoginFailurModel; on
 * failure it stores one carrying ERROR_LOGIN_FAILURE. Callbacks queued with
 * AddLoginOnFinishCallBack fire when a login task succeeds, and the queue is then emptied. Logout
 * finishes every running API call and deletes the user model.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ログイン。セッションはユーザー情報(/user の UserDataModel)で、
/// 取得に失敗すると LoginFailurModel が残り、エラー画面から再ログインになる
/// </summary>
public class LoginManager : Singleton<LoginManager> {

    private List<LoginOnFinish> onFinishList = new List<LoginOnFinish>();

    /// <summary>レビュー用にログインしている</summary>
    public bool IsReviewLogin { get; private set; }

    /// <summary>次のログイン完了時に一度だけ呼ばれる</summary>
    public void AddLoginOnFinishCallBack(LoginOnFinish onFinish) {
        onFinishList.Add(onFinish);
    }

    public void Logout() {
        Singleton<APIManager>.Instance.FinishAllApi();
        Singleton<DataBase>.Instance.DeleteModel<UserDataModel>();
    }

    public void ReLogin() {
        login(false);
    }

    public void ReReviewLogin() {
        login(true);
    }

    /// <summary>ユーザー情報のレスポンスを受けてログインの成否を記録する</summary>
    public void SetLoginResult(MsgPackDataHeader header) {
        if (header.IsSuccess()) {
            Singleton<DataBase>.Instance.DeleteModel<LoginFailurModel>();
            return;
        }
        LoginFailurModel failure = ScriptableObject.CreateInstance<LoginFailurModel>();
        failure.errorCode = NetUIErrorController.ERROR_LOGIN_FAILURE;
        Singleton<DataBase>.Instance.SetModel<LoginFailurModel>(failure);
    }

    private void login(bool review) {
        IsReviewLogin = review;
        GroupConnectionTask task = new GroupConnectionTask();
        task.AddRequestToServer<UserRequest, UserDataModel>(null, true);
        task.OnSuccess = onFinishLogin;
        task.Enqueue(PageSwitchManager.Effect.PretaskNone);
    }

    private void onFinishLogin() {
        // The list is swapped out before the callbacks run, so a callback that registers another
        // one queues it for the next login and does not change the list being iterated.
        List<LoginOnFinish> list = onFinishList;
        onFinishList = new List<LoginOnFinish>();
        foreach (LoginOnFinish onFinish in list) {
            onFinish();
        }
    }
}
