/*
 * Appends the comma-joined IDs to Url as unit_data_ids, so {"3","7"} gives ?unit_data_ids=3,7, and
 * delivers UnitSellResultRes cast to M.
 */
using System;
using UnityEngine;

public class UnitSellUnitRequest: MsgPackDataAPI {

    public UnitSellUnitRequest(): base() {

    }

    public void SetUnitIds(string[] ids) {
        setUrl(Url + string.Format("?unit_data_ids={0}", string.Join(",", ids)));
    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<UnitSellResultRes>((res) => onSuccess((M)(object)res));
    }
}
