/*
 * Fills a partner entry as soon as its model is assigned: the setter calls Init, which writes the
 * owner's name, level and distance, shows the leader's icon from textures already loaded, and
 * shows or hides the frame from isSelected. Callers that change isSelected later must call
 * DispSelectFrame themselves.
 */
using UnityEngine;

// A partner party on the joint quest's partner list: its owner, distance and leader, framed when chosen.
public class JointFriendSelectBaseController : UIControllerBase
{
    public UILabel UserNameLabel;
    public UILabel UserLevelLabel;
    public UILabel DistanceLabel;
    public UITexture LeaderTexture;
    public GameObject SelectFrame;

    public bool isSelected;

    private JointPartnerPartyDataModel _model;
    public JointPartnerPartyDataModel model
    {
        get { return _model; }
        set { _model = value; Init(); }
    }

    private void Init()
    {
        UserNameLabel.text = _model.userData.name;
        UserLevelLabel.text = _model.userData.level.ToString();
        DistanceLabel.text = _model.userDistance + "m";
        // Starts from the first unit of the first party, which therefore must not be empty; the
        // loop then takes the last unit flagged as leader, e.g. flags 0,1,1 pick the third.
        PartyUnitModel leader = _model.partyList[0].partyUnit[0];
        foreach (PartyUnitModel unit in _model.partyList[0].partyUnit)
        {
            if (unit.isLeaderUnit == 1)
            {
                leader = unit;
            }
        }
        // noWarning is true, so a texture that is not loaded just leaves the icon empty.
        TextureModel texture = TextureListModel.GetTextureModel("unit/icon", leader.img + ".png", true);
        LeaderTexture.mainTexture = texture == null ? null : texture.Texture;
        DispSelectFrame();
    }

    public void DispSelectFrame()
    {
        SelectFrame.SetActive(isSelected);
    }
}
