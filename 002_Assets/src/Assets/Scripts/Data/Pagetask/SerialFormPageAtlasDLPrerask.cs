/*
 * Connection task whose constructor and start step are empty, so it queues no requests or assets.
 */
using UnityEngine;

//シリアルフォーム画面用プレタスク
public class SerialFormPageAtlasDLPrerask : ConnectionTask
{
	public SerialFormPageAtlasDLPrerask(  )
	{
	}
	
	public override void OnStartConnection()
	{
	}
}
