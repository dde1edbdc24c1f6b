/*
 * Loads the field summaries and menu data for the footer menu, and queues the image of each active
 * field.
 */
using UnityEngine;
using System.Collections.Generic;

public class FooterMenuPagePretask : ConnectionTask
{
	private bool forceLoad;
	public FooterMenuPagePretask( bool forceLoad =false)
	{
		this.forceLoad = forceLoad;
	}
	
	override public void OnStartConnection()
	{
		useUnload = false;

		if( forceLoad )
		{
			// With forceLoad, the stored FieldSummaryModel array is removed before GetData runs.
			Singleton<DataBase>.Instance.DeleteModel<FieldSummaryModel[]>();
		}
		GetData<HomeGetFieldSummaryListRequest,FieldSummaryModel[]>( onReceiveFieldSummary, false );
        GetData<MenuRequest,MenuDataModel>( null, false );
	}

	private void onReceiveFieldSummary( FieldSummaryModel[] model  )
	{
		List<string> assetList = new List<string>();
        foreach (FieldSummaryModel fieldSummary in model)
        {          
			// Inactive fields and fields without an image name are skipped.
			if (!fieldSummary.active || string.IsNullOrEmpty(fieldSummary.img)) continue;
			
			assetList.Add(fieldSummary.img + ".png");
		}		
		AddTextureList( "field", assetList, false );
	}
	
	
	
}
