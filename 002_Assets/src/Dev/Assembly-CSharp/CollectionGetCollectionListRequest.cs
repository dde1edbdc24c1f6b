/*
 * Registers the success callback so the response arrives as CollectionListRes, cast through object
 * to M; an incompatible M throws InvalidCastException.
 */
using System;
using UnityEngine;

public class CollectionGetCollectionListRequest: MsgPackDataAPIRetryable {

    public CollectionGetCollectionListRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<CollectionListRes>((res) => onSuccess((M)(object)res));
    }
}
