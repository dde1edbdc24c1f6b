/*
 * Ties a field object to a BattleStage from Init until it is destroyed, and keeps the panel object
 * it added as its child.
 */
using UnityEngine;
using Amoeba;

public class BattleField : MonoBehaviour
{
	[HideInInspector]
	public BattleStage stage;

	[HideInInspector]
	public GameObject panel;

	public void Init(BattleStage stage)
	{
		this.stage = stage;
		stage.AddFieldObject(this);
	}

	public void SetPanel(GameObject panel)
	{
		this.panel = GameObjectUtility.AddChild(gameObject, panel);
	}

	public void ClearPanal()
	{
		Destroy(panel);
		panel = null;
	}

	private void OnDestroy()
	{
		// Init was never called, so there is nothing to unregister.
		if(stage == null)
		{
			return;
		}

		stage.RemoveFieldObject(this);
	}
}
