/*
 * Shows one dropped reward. It removes the previous icon under itemIconRoot, adds a fresh item
 * icon built from the model, and formats the name label by item type.
 */
using UnityEngine;

public class DropItemBaseController : MonoBehaviour
{
    public GameObject itemIconRoot;
    public GameObject itemIcon;
    public UILabel itemName;

    public void Init(RewardItemEffectModel model)
    {
        GameObjectUtility.ClearChildren(itemIconRoot);

        GameObject go = GameObjectUtility.AddChild(itemIconRoot, itemIcon);
        ItemIconController controller = go.GetComponent<ItemIconController>();
        controller.CategoryId = model.itemType;
        controller.ObjectId = model.itemId;
        controller.CardImg = model.unitImg;
        controller.Init();

        // アイテムによって表示を変える
        switch (model.itemType)
        {
            // ゴールド
            case 4:
                // Gold uses the localized gold word as the name, and model.itemId fills the count
                // slot of the format.
                itemName.text = string.Format(Daldatra.Localization.getText("text_item_count"), Daldatra.Localization.getText("text_gold"), model.itemId);
                break;
            // 個数付きで表示するアイテム
            case 3:
            // These types share the count format with the item's own name, again taking
            // model.itemId as the count.
            case 5:
            case 6:
            case 7:
                itemName.text = string.Format(Daldatra.Localization.getText("text_item_count"), model.name, model.itemId);
                break;
            //ユニット
            case 1:
                // Concatenating string.Empty turns a null name into an empty string.
                itemName.text = model.name + string.Empty;
                break;
            //それ以外
            default:
                itemName.text = model.name;
                break;
        }
    }
}
