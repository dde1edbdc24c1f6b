/*
 * Saves a tutorial step, sent as "?step=N", and returns a UserDataRes.
 */
using System;
using UnityEngine;

public class TutorialSaveStepRequest: MsgPackDataAPIRetryable {

    public TutorialSaveStepRequest(): base() {

    }

    public void SetStep(int step) {
        setUrl(Url + "?step=" + step);
    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<UserDataRes>((res) => {
            // The returned user data goes into AccountManager before the callback runs, so the
            // callback sees the updated account.
            AccountManager.Instance.SetUserData(res.user_data);
            onSuccess((M)(object)res);
        });
    }

}
