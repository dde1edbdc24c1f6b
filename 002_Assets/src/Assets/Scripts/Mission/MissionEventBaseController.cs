/*
 * Draws one event row of the mission history page with its date text and received-mission count. A
 * tap on the row is forwarded as an event carrying the row's GameObject.
 */
using System;
using UnityEngine;

// One event of mission_history_page: its period and progress; a tap opens its missions in mission_history_detail_page.
public class MissionEventBaseController : UIControllerBase
{
    public UILabel DateLabel;
    public UILabel ClearNumLabel;

    public MissionInfoModel Model;

    public event Action<GameObject> onEventBaseButtonClicked;

    void Awake()
    {
        RegistUIButton(gameObject, "OnEventBaseButtonClicked");
    }

    public void Init(MissionInfoModel model)
    {
        Model = model;
        DateLabel.text = model.dispDate;
        int received = 0;
        foreach (MissionDataModel mission in model.missionDataList)
        {
            // Status 2 is the received value used by MissionBaseController, so 3 received out of 5
            // reads "3/5".
            if (mission.condition.status == 2) received++;
        }
        ClearNumLabel.text = received + "/" + model.missionDataList.Length;
    }

    public void OnEventBaseButtonClicked()
    {
        if (onEventBaseButtonClicked != null) onEventBaseButtonClicked(gameObject);
    }
}
