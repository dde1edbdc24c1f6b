/*
 * Copies one partner unit's fields into its widgets; Init reads model directly, so assign model
 * before calling it.
 */
using UnityEngine;

// One unit of a joint quest partner's party: icon, name, level and status.
public class JointQuestPartnerPartyUnitBaseController : UIControllerBase
{
    public UITexture UnitTexture;
    public UILabel NameLabel;
    public UILabel LevelLabel;
    public UILabel HpLabel;
    public UILabel AttackLabel;
    public UILabel DefenseLabel;
    public GameObject LeaderIcon;

    public PartyUnitModel model;

    public void Init()
    {
        // Only a texture already in the cache is shown; otherwise the icon is cleared, and no
        // warning is logged.
        TextureModel texture = TextureListModel.GetTextureModel("unit/icon", model.img + ".png", true);
        UnitTexture.mainTexture = texture == null ? null : texture.Texture;
        NameLabel.text = model.name;
        LevelLabel.text = model.unitLevel.ToString();
        HpLabel.text = model.hp.ToString();
        AttackLabel.text = model.attack.ToString();
        DefenseLabel.text = model.defense.ToString();
        LeaderIcon.SetActive(model.isLeaderUnit == 1);
    }
}
