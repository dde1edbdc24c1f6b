/*
 * Fetches the user's evolution material data. On success it logs an analytics event through
 * FlurryManager and stores the result as UserEvolutionMaterialDataModel; a failure is only logged
 * as a warning.
 */
using UnityEngine;

public class EvolutionMaterialPagePretask : ConnectionTask
{
	/// <summary>
	/// Initializes a new instance of the <see cref="EvolutionMaterialPagePretask"/> class.
	/// </summary>
	public EvolutionMaterialPagePretask()
	{

	}

	override public void OnStartConnection()
	{
		AddApiRequest(MsgPackDataAPI.CreateConnection<EvolutionMaterialRes>("/user/get_user_evolution_material_data", OnReceiveEvolutionMaterial));
	}

	private void OnReceiveEvolutionMaterial( EvolutionMaterialRes res )
	{
		if( res.header.IsSuccess() )
		{
			FlurryManager.Instance.LogEvent("Use Material");
			Singleton<DataBase>.Instance.SetModel<UserEvolutionMaterialDataModel>(res.userEvolutionMaterialData);
        }
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage );
		}
		
	}
}
