/*
 * Fetches the user's materia data and hands the MateriaRes reply, cast to M, to the success
 * callback.
 */
using System;
using UnityEngine;

public class MateriaGetUserMateriaDataRequest: MsgPackDataAPIRetryable {

    public MateriaGetUserMateriaDataRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<MateriaRes>((res) => onSuccess((M)(object)res));
    }
}
