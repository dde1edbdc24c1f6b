/*
 * Shows one reward item: it replaces any earlier icon under itemIconRoot with a clone of the
 * itemIcon prefab, fills the clone's ItemIconController from the model, calls its Init, and sets
 * the name label.
 */
using UnityEngine;


// Common script.

public class TowerItemBaseController : MonoBehaviour
{


    public GameObject itemIconRoot;
    public GameObject itemIcon;
    public UILabel itemName;

    public void Init(RewardItemEffectModel model)
    {
        // Clearing first keeps repeated Init calls from stacking icons.
        GameObjectUtility.ClearChildren(itemIconRoot);
        GameObject clone = GameObjectUtility.AddChild(itemIconRoot, itemIcon);

        ItemIconController iconController = clone.GetComponent<ItemIconController>();

        iconController.CategoryId = model.itemType;
        iconController.ObjectId = model.itemId;
        iconController.CardImg = model.unitImg;
        iconController.Init();
 
        // Concatenating string.Empty turns a null name into an empty label.
        itemName.text = model.name + string.Empty;
    }


}
