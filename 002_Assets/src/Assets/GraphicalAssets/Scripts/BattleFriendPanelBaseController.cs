/*
 * Places a friend's marker panel in the battle scene at the friend's distance along x, and shows
 * their name and unit icon. It then shows or hides the panel as the battle reports distance. Init
 * must run after model and battleContext are set. Init subscribes checkDisp, which unsubscribes
 * itself once the friend has been passed.
 */
using UnityEngine;

public class BattleFriendPanelBaseController : UIControllerBase
{
    public BattleContext battleContext
    {
        get;
        set;
    }

    public FriendDistanceModel model
    {
        get;
        set;
    }

    public UITexture unit;

    public UILabel userName;

    public void Init()
    {
        transform.position = new Vector3(model.distance, -2.9f, 8);
        transform.Rotate(20, 0, 0);
        transform.localScale = new Vector3(0.008f, 0.008f, 0.008f);
        userName.text = model.userName;

        var unitTexture = TextureListModel.GetTextureModel("unit/icon", model.unitImg + ".png");
        
        if (unitTexture != null)
        {
            unit.mainTexture = unitTexture.Texture;
        }

        battleContext.OnFriendPanelDisp += checkDisp;
    }

    public void checkDisp(int distance)
    {
        // For example, model.distance 100 shows the panel for reported distances 90 to 100 and
        // leaves it unchanged from 101 to 109. At 110 or more it hides the panel and stops
        // listening.
        if (model.distance - 10 <= distance && model.distance >= distance)
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }

        if (model.distance + 10 <= distance)
        {
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }

            battleContext.OnFriendPanelDisp -= checkDisp;
        }
    }
}
