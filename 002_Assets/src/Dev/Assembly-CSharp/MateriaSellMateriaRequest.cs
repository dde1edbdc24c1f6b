/*
 * Sells several materia in one request, joining their ids with commas into a single query
 * parameter.
 */
using System;
using UnityEngine;

public class MateriaSellMateriaRequest: MsgPackDataAPI {

    public MateriaSellMateriaRequest(): base() {

    }

    public void SetMateriaIds(string[] ids) {
        // With ids {"3","7"}, this appends "?materia_data_ids=3,7"; a null array makes string.Join
        // throw.
        setUrl(Url + string.Format("?materia_data_ids={0}", string.Join(",", ids)));
    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<MateriaSellResultRes>((res) => onSuccess((M)(object)res));
    }

}
