/*
 * Drives the three quest-category tabs (story, free, unit) on a quest selection screen. Awake
 * finds the QuestSelectionPageController by scene object name and asks it which categories are
 * enabled. A disabled tab gets its collider turned off and its label greyed; an enabled tab gets a
 * click handler. A click passes through setSelectedType, which rejects the category already shown,
 * then tweens the highlight image to that tab and has the parent rebuild its quest lists. setLv
 * moves the highlight the same way without rebuilding anything, and it shares the selectedType
 * gate with the clicks.
 */
using UnityEngine;
using System.Collections;

public class SubQuestUIGridController : UIControllerBase 
{
		public GameObject questSortSelectImg;
	
		public GameObject storyButton;
		public GameObject freeButton;
		public GameObject unitButton;
		
		public GameObject questUIGrid;

		public GameObject questSort;

		private QuestUIGridController questUIGridController;
		public UILabel storyLabel;
		public UILabel freeLabel;
		public UILabel unitLabel;

	
		private float lvSelectPositionY = 181;
		private Vector3 pos;
		private float posNumX = 1;

		/// <summary>
		/// Tween duration in seconds for the highlight move after a click; setLv uses a fixed 0.1
		/// instead.
		/// </summary>
		public float speed;
		private QuestSelectionPageController parentController;
		//查询页面中查询级别
		public enum Level
		{
				Story = 0,
				Free,
				Unit,
		}

		/// <summary>
		/// Records the tab chosen by the latest click; setLv leaves it unchanged.
		/// </summary>
		public Level lv;
		/// <summary>
		/// The category currently shown. Because it starts as MainStory, a first click on the story
		/// tab is ignored, and only a click on another tab rebuilds the lists.
		/// </summary>
		EquestType selectedType = EquestType.MainStory;

	private Hashtable typeMap = new Hashtable()
	{
				{EquestType.MainStory, 1},
				{EquestType.FreeQuest, 2},
				{EquestType.UnitQuest, 3}
				
	};


	/// <summary>
	/// Highlight targets for the tabs, all at Y 180, with X stepping left to right: -391, -256,
	/// -120.
	/// </summary>
	private Vector3 storyImgPosi = new Vector3(-391, 180, 0);
	private Vector3 freeImgPosi = new Vector3(-256, 180, 0);
	private Vector3 unitImgPosi = new Vector3(-120, 180, 0);
	private bool storyEnabled;
	private bool freeEnabled;
	private bool unitEnabled;

		void Awake()
		{
				// GameObject.Find returns only active objects, so an active object with exactly
				// this name must exist before this component wakes.
				parentController = GameObject.Find ("QuestSelectionPageController").GetComponent<QuestSelectionPageController> ();
				selectedType = EquestType.MainStory;
				questUIGridController = questSort.transform.GetComponent<QuestUIGridController>();
				storyEnabled = parentController.checkQuestTypeEnabled(EquestType.MainStory);
				if (!storyEnabled)
				{
						storyButton.GetComponent<BoxCollider>().enabled = false;
						storyLabel.color = Color.gray;
				}else
				{
					freeLabel.color = Color.white;
					if (storyButton != null)
					{
						storyButton.GetComponent<BoxCollider>().enabled = true;
							RegistUIButton(storyButton, "OnStoryButtonClick", UIButtonMessage.Trigger.OnClick, 0.5f);

					}
				}
				
				freeEnabled = parentController.checkQuestTypeEnabled (EquestType.FreeQuest);
				// The tutorial check runs before freeEnabled, so the free tab stays disabled
				// during tutorial-controlled steps even when the parent reports it enabled.
				if (TutorialManager.IsNextStepIsControledByTutorial()) 
				{
					freeButton.GetComponent<BoxCollider>().enabled = false;
					freeLabel.color = Color.gray;
				}
				else if (!freeEnabled)
				{
						freeButton.GetComponent<BoxCollider>().enabled = false;
						freeLabel.color = Color.gray;
				}else
				{
						if (freeButton != null)
						{
								freeButton.GetComponent<BoxCollider>().enabled = true;
								RegistUIButton(freeButton, "OnFreeButtonClick", UIButtonMessage.Trigger.OnClick, 0.5f);
				
						}
						freeLabel.color = Color.white;
				}

				unitEnabled = parentController.checkQuestTypeEnabled (EquestType.UnitQuest);
				if (!unitEnabled)
				{
						unitButton.GetComponent<BoxCollider>().enabled = false;
						unitLabel.color = Color.gray;
				}else
				{
						if (unitButton != null)
						{
								unitButton.GetComponent<BoxCollider>().enabled = true;
								RegistUIButton(unitButton, "OnUnitButtonClick", UIButtonMessage.Trigger.OnClick, 0.5f);
				
						}
						unitLabel.color = Color.white;
				}
		}

	/// <summary>
	/// Setlv by the specified type.
	/// </summary>
	/// <param name="type">Type.</param>
	public void setLv(EquestType type)
	{
		// If the type is already selected, the highlight is not moved at all.
		if (!setSelectedType (type)) {
			return;
		}
				// For any other EquestType, selectedType has already been updated, but the
				// highlight stays where it is.
				switch (type)
				{
				case EquestType.MainStory:
						TweenPosition.Begin (questSortSelectImg, 0.1f, storyImgPosi);
						break;
				case EquestType.FreeQuest:
						TweenPosition.Begin (questSortSelectImg, 0.1f, freeImgPosi);
						break;
				case EquestType.UnitQuest:
						TweenPosition.Begin (questSortSelectImg, 0.1f, unitImgPosi);
						break;
				default:
						break;
				}
	}
	        /// <summary>
			/// Raises the story button click event.
			/// </summary>
		public void OnStoryButtonClick ()
		{
		// setSelectedType returns false only when MainStory is already selected, so repeated
		// clicks on the same tab cause no tween and no rebuild.
		if (!setSelectedType (EquestType.MainStory)) {
			return;
		}
				lv = Level.Story;
				TweenPosition.Begin (questSortSelectImg, speed, storyImgPosi);
				updateQuestList (EquestType.MainStory);
		}


		/// <summary>
		/// Raises the more quest button click event.
		/// </summary>
		public void OnFreeButtonClick ()
		{
		if (!setSelectedType (EquestType.FreeQuest)) {
			return;
		}
				lv = Level.Free;
				TweenPosition.Begin (questSortSelectImg, speed, freeImgPosi);
				updateQuestList (EquestType.FreeQuest);
		}

		public void OnUnitButtonClick ()
		{
		if (!setSelectedType (EquestType.UnitQuest)) {
			return;
		}
				lv = Level.Unit;
				TweenPosition.Begin (questSortSelectImg, speed, unitImgPosi);
				updateQuestList (EquestType.UnitQuest);
		}

		/// <summary>
		/// Updates the quest list.
		/// </summary>
		private void updateQuestList(EquestType questType)
		{
				// The category and Normal difficulty are handed to the parent before the Create
				// calls run. The scroll views are made draggable only after both the quest list
				// and the sub-quest list have been rebuilt.
				parentController.setSelectedQuestType(questType);

				parentController.setSubFramePositon(EquestDifficultyLevel.Normal);
				parentController.CreateQuest ();
				parentController.OnQuestSelected ();
				parentController.CreateSubQuest ();

				parentController.SetScrollDraggable();
				parentController.SetSubScrollDraggable ();
		}

		/// <summary>
		/// Combines the check and the update: it returns true and stores the type only when it
		/// differs from the current one. For example, MainStory followed by FreeQuest returns true,
		/// and a second FreeQuest returns false.
		/// </summary>
		private bool setSelectedType(EquestType type)
		{
				if (selectedType == type)
				{
						return false;
				}
				selectedType = type;
				return true;
		}
}
