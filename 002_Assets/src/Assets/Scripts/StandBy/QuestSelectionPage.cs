/*
 * A quest selection page that picks its background music from the selected battle's field, falling
 * back to bgm_kingdom when no field summaries are loaded. EnableCamera waits one second, then
 * restores input on NGUICamera and turns the quest colliders back on through the
 * QuestSelectionPageController found by name.
 */
using UnityEngine;
using System.Collections;
using Daldatra;

public class QuestSelectionPage : PageRoot
{
	public Camera NGUICamera;
	protected override void onOpen(params object[] parameters)
	{
		BattleSelectedModel model = BattleSelectedModel.Get();
		AudioClip bgm = null;

		if( DataBase.Instance.GetModel<FieldSummaryModel[]>() != null )
		{
			// fieldId is used as a 1-based index: fieldId 3 reads element 2, while 0 or a value
			// past the array length throws an IndexOutOfRangeException.
			string bgmname = DataBase.Instance.GetModel<FieldSummaryModel[]>() [ model.fieldId - 1 ].bgm;
			
			// The field's clip is loaded with false as the third argument, where the fallback
			// below passes true.
			bgm = AssetbundleListModel.getAssetBundle<AudioClip>( "bgm", bgmname, false );

		}
		else
		{
			bgm = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", "bgm_kingdom", true);
		}
		
		if( bgm == null )
		{
			Debug.LogError( Localization.getText( "debug_13_11" ) );
		}
		else
		{
			SoundManager.Instance.PlayBGM( bgm, true, true );
		}
	}


	IEnumerator EnableCamera()
	{
		yield return new WaitForSeconds( 1.0f );
		if (NGUICamera != null)
		{	
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = ( 1 << Config.LAYER_DEFAULT );
		}
		
		// GameObject.Find returns only active objects with this exact name, so the colliders are
		// re-enabled only when such an object exists and carries the controller.
		GameObject questdislist = GameObject.Find( "QuestSelectionPageController" );
		if( questdislist != null )
		{
			QuestSelectionPageController con = questdislist.GetComponent<QuestSelectionPageController>();
			if( con != null )
			{
				con.SetQuestCollider(true);
			}
		}
	}
}
