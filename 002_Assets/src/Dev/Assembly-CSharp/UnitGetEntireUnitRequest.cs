/*
 * Fetches full data for one unit; SetUnitDataId(9) appends "?unit_data_id=9", and the reply
 * arrives as EntireUnitRes.
 */
using System;
using UnityEngine;

public class UnitGetEntireUnitRequest: MsgPackDataAPIRetryable {

    public UnitGetEntireUnitRequest(): base() {

    }

    public void SetUnitDataId(int id) {
        setUrl(Url + "?unit_data_id=" + id);
    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<EntireUnitRes>((res) => onSuccess((M)(object)res));
    }
}
