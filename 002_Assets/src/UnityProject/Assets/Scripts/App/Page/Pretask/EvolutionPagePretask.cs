/*
 * Fills in the models the evolution page relies on, requesting only those that are missing or
 * marked stale: the unit list, the level master list and the user data. The unit list callback
 * also queues one icon per unit.
 */
using UnityEngine;
using System.Collections.Generic;

public class EvolutionPagePretask : ConnectionTask
{
	/// <summary>
	/// Initializes a new instance of the <see cref="EvolutionPagePretask"/> class.
	/// </summary>
	public EvolutionPagePretask()
	{
		
	}
	
	override public void OnStartConnection()
    {
		UnitListModel unitListModel = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
		// A stored unit list with needGetApi set is fetched again, and the callback clears the
		// flag before storing so the fresh list is not refetched.
		if (unitListModel==null || unitListModel.needGetApi)
		{
			AddApiRequest(MsgPackDataAPI.CreateConnection<UnitListRes>("/unit/get_unit_list", OnReceiveUnitListInfo));
		}
		if( Singleton<DataBase>.Instance.GetModel<LevelMstListModel>() == null )
		{
			// The level master list is requested through GetData with no callback of its own.
			GetData<UnitGetUnitLevelMstRequest,LevelMstListModel>( null, true );
		}
		if( Singleton<DataBase>.Instance.GetModel<UserDataModel>() == null )
		{
			AddApiRequest(MsgPackDataAPI.CreateConnection<UserDataRes>("/user", OnReceiveUserInfo));
		}
	}

	private void OnReceiveUnitListInfo( UnitListRes res )
	{
		if( res.header.IsSuccess() )
		{
			res.unitList.needGetApi = false;
            Singleton<DataBase>.Instance.SetModel<UnitListModel>(res.unitList);

			List<string> unitImgs = new List<string>();
			for (int i = 0, mi = res.unitList.unitList.Length; i < mi; i++)
			{
				unitImgs.Add(res.unitList.unitList[i].unitMst.img + ".png");
			}
			AddTextureList("unit/icon", unitImgs, false);
        }
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage );
		}
		
	}

	private void OnReceiveUserInfo( UserDataRes res )
	{
		if( res.header.IsSuccess() )
		{
            Singleton<DataBase>.Instance.SetModel<UserDataModel>(res.user);
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage );
		}
		
	}
}
