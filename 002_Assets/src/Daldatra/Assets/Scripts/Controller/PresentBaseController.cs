/*
 * Shows one entry in the present list: the name, the reward count, the message, and an item icon
 * cloned from ItemIconBase under Item. Init runs on the next Update whenever _init is false, which
 * happens at start, after OnDisable and after Refresh. Init destroys the previous icon first, so
 * rebuilds do not stack icons.
 */
using UnityEngine;

public class PresentBaseController : UIControllerBase
{
	private const int STATUS_NOT_RECEIVE = 0;
	private const int STATUS_RECEIVED = 1;
	private const int STATUS_DELETE = 2;
	
	private const int SEND_FROM_GACHA 			= 1;
	private const int SEND_FROM_MEDAL_EXCHANGE 	= 2;
	private const int SEND_FROM_QUEST 			= 3;
	private const int SEND_FROM_BATTLE 			= 4;
	private const int SEND_FROM_COLLECTION_BONUS= 5;
	private const int SEND_FROM_SHOP 			= 6;
	private const int SEND_FROM_EVENT 			= 7;
	private const int SEND_FROM_OTHER 			= 8;
	private const int SEND_FROM_APOLOGY 		= 9;
	
	public UILabel Name;
	public UILabel Description;
	public UILabel Num;
	public PresentDataModel model;
	public GameObject Item;
	public GameObject ItemIconBase;
	
	bool _init = false;
	GameObject _iconChild;
	
	void Awake()
	{
	}
	
	// Update is called once per frame
	void Update () {
		if(!_init) {
			Init();	
		}
	}
	
	void OnDisable()
	{
		_init = false;
	}
	
	private void Init()
	{
		_init = true;
		if(model != null) {
			// These categories take their name from model.detail; every other category asks
			// ItemIconUtility by category and object id.
			if( model.categoryId == (int)Item_category.CARD 
			   || model.categoryId == (int)Item_category.ITEM
			   || model.categoryId == (int)Item_category.MEDAL 
			   || model.categoryId == (int)Item_category.ACHIEVEMENT_FOR_PVP 
			   || model.categoryId == (int)Item_category.STAMP_DUNGEON){
				Name.text = model.detail.name;
			}else{
				Name.text = ItemIconUtility.GetItemName(model.categoryId, model.objectId);	
			}
			
			if(_iconChild != null) {
				Object.Destroy(_iconChild);
			}
			var child = NGUITools.AddChild(Item, ItemIconBase);
			_iconChild = child;
			
			ItemIconController controller = child.GetComponent<ItemIconController>();
			
			controller.CategoryId = model.categoryId;
			controller.ObjectId = model.objectId;
			controller.CardImg = model.detail.img;
			controller.Init();
			// The localized "text_reward_count" format receives model.num as its first argument.
			Num.text = string.Format( Daldatra.Localization.getText("text_reward_count"),model.num);
			Description.text = model.message;
		}
	}
	
	/// <summary>
	/// Only clears _init; the rebuild happens on the next Update.
	/// </summary>
	public void Refresh()
	{
		_init = false;
	}
}
