/*
 * Builds the rotating circle of summon-field icons each time the object is enabled. It reads the
 * field summaries from DataBase and removes earlier icons while keeping the template. It then
 * clones the template once for each active summary. One icon is chosen to be released first: the
 * preferred field, then the rotation-panel field, then the event field, then a summary flagged
 * isFirst, and otherwise the existing or first-created item. The icons are linked into a closed
 * ring of previous and next items, and after two frames the circle releases the chosen icon.
 */
using UnityEngine;
using System.Collections.Generic;

public class SummonFieldSelectorController : UIControllerBase 
{
		public UICircle UiCircle;

		public GameObject FieldIconBase;
		public GameObject FirstItem;

		public SummonFieldSelectorController ()
		{
		}

		
		void OnEnable()
		{
				SummonFieldSummaryModel[] summaryModels = Singleton<DataBase>.Instance.GetModel<SummonFieldSummaryModel[]> ();
				// Without summaries, nothing is rebuilt and the existing icons stay as they are.
				if (summaryModels == null) 
				{
						return;
				}

				// Every child except the template is removed, so icons from an earlier enable do
				// not pile up.
				foreach (Transform child in UiCircle.transform) 
				{
						if(child.gameObject != FieldIconBase)
						{
								Destroy(child.gameObject);
						}
				}

				GameObject eventItemObj = null;//活动
				GameObject rotationItemObj = null;
				GameObject firstItemObj = null;
				SummonTopPageParamModel model = Singleton<DataBase>.Instance.GetModel<SummonTopPageParamModel>();
				List<GameObject> ItemList = new List<GameObject>();
				foreach (SummonFieldSummaryModel summaryModel in summaryModels) 
				{
						// Inactive fields get no icon and are left out of the ring.
						if(!summaryModel.active)
						{
								continue;
						}
						GameObject item = CreateRotateItem();
						if (item != null)
						{
								FieldIconBaseController FieldIconBaseComponent = item.GetComponent<FieldIconBaseController>();
					if (FieldIconBaseComponent != null)
					{
						FieldIconBaseComponent.SummonIconModel = summaryModel;
					}
					if (summaryModel.isEvent)
					{
						item.name = "ItemEvent" + summaryModel.fieldId;
						eventItemObj = item;
					}
					else
					{
						item.name = "Item" + summaryModel.fieldId;
					}
					item.SetActive(true);
					// A field id of 0 means no request.
					if (model != null && model.RotationPanelContentFieldId != 0)
					{
						if (model.RotationPanelContentFieldId == summaryModel.fieldId)
						{
							rotationItemObj = item;
						}
					}
					if (model != null && model.PreferredFieldId != 0)
					{
						if (model.PreferredFieldId == summaryModel.fieldId)
						{
							firstItemObj = item;
						}
					}
					// FirstItem is a public field that keeps its value across enables; it is only
					// filled when empty, and any isFirst summary overrides it, with the last
					// flagged one winning.
					if (FirstItem == null)
						{
							FirstItem = item;
						}

						if(summaryModel.isFirst)
						{
								FirstItem = item;	
						}
				}
						
						ItemList.Add(item);
						
				}
				if (model != null)
				{
					// The preferred field is cleared after this pass, so it applies only once. The
					// rotation-panel id is kept.
					model.PreferredFieldId = 0;
				}
				// Later assignments win, which gives the preferred field top priority, then the
				// rotation panel, then the event icon.
				if (eventItemObj != null)
				{
					FirstItem = eventItemObj;
				}
				if (rotationItemObj != null)
				{
						FirstItem = rotationItemObj;
				}
				if (firstItemObj != null)
				{
						FirstItem = firstItemObj;
				}

				//为每个Item的PreItem和NextItem赋值
				for (int i = 0, count = ItemList.Count; i < count; ++i) 
				{
					// The links wrap around the ends. With 3 items, item 0's previous is item 2
					// and item 2's next is item 0; a single item links to itself in both
					// directions.
					GameObject item = ItemList[i];
					FieldIconBaseController FieldIconBaseComponent = item.GetComponent<FieldIconBaseController>();
					if (FieldIconBaseComponent != null)
					{
							if (i > 0)
							{
									FieldIconBaseComponent.SetPreviousItem(ItemList[i -1]);
							}
							else
							{
									FieldIconBaseComponent.SetPreviousItem(ItemList[count - 1]);
							}

							if (i + 1 < count)
							{
									FieldIconBaseComponent.SetNextItem(ItemList[i + 1]);
							}
							else
							{
									FieldIconBaseComponent.SetNextItem(ItemList[0]);
							}
					}

				}
				// The template is hidden so that it does not appear as an icon in the circle.
				FieldIconBase.SetActive(false);
				UiCircle.repositionNow = true;
				if (FirstItem != null) 
				{
						// Release waits two frames after repositionNow is set.
						Singleton<CoroutineUtility>.Instance.WaitFramesAndExecute(2, () =>
		     {UiCircle.Release(FirstItem);});
				}
				SetAtlasTexture(false);
				SetLabelText(false);
		}
	
		/// <summary>
		/// Clones the template as a new child of the circle's object.
		/// </summary>
		public GameObject CreateRotateItem()
		{
				return NGUITools.AddChild(UiCircle.gameObject, FieldIconBase);
		}
}
