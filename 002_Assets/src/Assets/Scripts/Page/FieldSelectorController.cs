/*
 * Rebuilds the field-selection ring each time the object is enabled. It destroys old icons under
 * the circle, clones the template icon once per active field summary, and links the icons into a
 * wraparound previous/next chain. It then hides the template and flags the circle to reposition.
 * The icon marked first is released two frames later.
 */
using System.Collections.Generic;
using UnityEngine;

public class FieldSelectorController : UIControllerBase
{
	public UICircle UiCircle;
	public GameObject FieldIconBase;

	void OnEnable(){
		FieldSummaryModel[] models = Singleton<DataBase>.Instance.GetModel<FieldSummaryModel[]>();
		if (models == null){
			return;
		}
		
		// Every child except the template is destroyed, so the template can be cloned again.
		foreach(Transform tf in UiCircle.transform) {
			if (tf.gameObject != FieldIconBase)
			{
				Destroy(tf.gameObject);
			}
		}
		
		GameObject FirstItem = null;
		List<GameObject> GameObjects = new List<GameObject>();
		foreach (FieldSummaryModel model in models)
		{
			if (!model.active){
				continue;
			}
			GameObject NewItem = CreateRotateItem();
			if (NewItem != null)
			{
				FieldIconBaseController IconController = NewItem.GetComponent<FieldIconBaseController>();
				if (IconController != null)
				{
					IconController.IconModel = model;
				}

				if (model.isEvent)
				{
					NewItem.name = "ItemEvent" + model.fieldId;
				}
				else
				{
					NewItem.name = "Item" + model.fieldId;
				}

				// After the first run the template is inactive, so clones start inactive too.
				NewItem.SetActive(true);

				if (model.isFirst)
				{
					FirstItem = NewItem;
				}
			}
			
			GameObjects.Add(NewItem);
		}

		// With three icons, icon 0's previous is icon 2 and icon 2's next is icon 0. A single icon
		// links to itself.
		for (int i = 0, max = GameObjects.Count; i < max; i++ )
		{
			GameObject GameObject = GameObjects[i];
			FieldIconBaseController IconController = GameObject.GetComponent<FieldIconBaseController>();
			if (IconController != null)
			{
				if (i > 0)
				{
					IconController.SetPreviousItem(GameObjects[i - 1]);
				}
				else
				{
					IconController.SetPreviousItem(GameObjects[max - 1]);
				}

				if (i + 1 < max)
				{
					IconController.SetNextItem(GameObjects[i + 1]);
				}
				else
				{
					IconController.SetNextItem(GameObjects[0]);
				}
			}
		}

		FieldIconBase.SetActive(false);
		UiCircle.repositionNow = true;
		
		if (FirstItem != null)
		{
			Singleton<CoroutineUtility>.Instance.WaitFramesAndExecute(2, ()=> UiCircle.Release(FirstItem));
		}
		SetAtlasTexture();
		SetLabelText();
	}

	public GameObject CreateRotateItem()
	{
		// Clones the template as a child of the circle.
		return NGUITools.AddChild(UiCircle.gameObject, FieldIconBase);
	}
}
