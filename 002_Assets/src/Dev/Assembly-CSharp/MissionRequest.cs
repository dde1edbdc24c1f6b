/*
 * Builds requests for the mission endpoints. Each Get method sets the URL and records the request
 * kind, and the success handler uses that kind to store the response's user_mission list in the
 * matching AccountManager field before passing the response to the caller.
 */
using System;
using UnityEngine;

public class MissionRequest: MsgPackDataAPIRetryable {

    private enum requestType {
        top,
        history,
        receive,
    }

    /// <summary>
    /// This starts as top, the first enum member, until a Get method sets it.
    /// </summary>
    private requestType _requestType;

    public MissionRequest(): base() {

    }

    public void GetTop() {
        setUrl("/mission/top");
        _requestType = requestType.top;
    }

    public void GetHistory() {
        setUrl("/mission/history");
        _requestType = requestType.history;
    }

    public void GetReward(int mission_id) {
        setUrl("/mission/receive_reward?mission_id=" + mission_id);
        _requestType = requestType.receive;
    }

    public void GetEventReward() {
        setUrl("/mission/receive_event_mission");
        // This shares the receive kind with GetReward, so both store into the same field.
        _requestType = requestType.receive;
    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<MissionDataRes>((res) => {
            if (_requestType == requestType.top) {
                AccountManager.Instance.MissionGetTopMissions = res.user_mission;
            } else if (_requestType == requestType.history) {
                AccountManager.Instance.MissionGetHistoryMissions = res.user_mission;
            } else if (_requestType == requestType.receive) {
                AccountManager.Instance.MissionGetReceiveMissions = res.user_mission;
            }
            // The cast goes through object so it can reach the caller's M, and it throws if M is
            // not compatible with MissionDataRes.
            onSuccess((M)(object)res);
        });
    }

}
