/*
 * Fills one partner entry on the friend select screen from a PartnerDataModel when Init is called:
 * name, level, summon points, leader stats and leader skill text. Friend and non-friend entries
 * differ in their icon, skill color and secondary skill labels. Init then rebuilds the unit icon
 * under the "Unit" child on the 2D popup layer, using the saved display preference. Taps on the
 * icon's colliders are routed to the FriendSelectPageController object's
 * OnFriendSelectButtonClicked.
 */
using UnityEngine;

public class FriendSelectBaseController : UIControllerBase {
    /// 배경
    public UISprite FriendBackground;
    /// 아이콘
    public UISprite IconFriend;
    /// 아이콘(만우절 Anpan 전용)
    public UISprite IconGuest;
    /// 유저닉네임
    public UILabel UserNameLabel;
    /// 소환pt
    public UILabel SummonPtLabel;
    /// 최근로그인
    public UILabel LastLoginLabel;
    /// 하단 종족전용 HP/ATK/DEF
    public GameObject StatusContainer;
    /// 리더스킬
    public GameObject SkillContainer;
    /// HP
    public UILabel HPNum;
    /// ATK
    public UILabel ATKNum;
    /// DEF
    public UILabel DEFNum;
    /// 리더스킬 종족전용(think카틴카틴)
    public UILabel SkillName;
    /// 리더스킬 설명(think카틴카틴)
    public UILabel SkillDetail;
    /// 리더스킬 종족전용(friend_request_popup_page 용 하단라벨)
    public UILabel FriendSkillName;
    /// 리더스킬 설명(friend_request_popup_page 용 하단라벨)
    public UILabel FriendSkillDetail;
    /// 유저Lv
    public UILabel UserLv;
    /// 하단 종족전용 소환pt
    public UILabel StatusSummonPt;
    /// 리더스킬 종족전용 소환pt
    public UILabel SkillSummonPt;
    /// 유닛아이콘 (보이지 않는 배경)
    public GameObject UnitBase;
    /// 리더스킬팝업창 
    public GameObject UnitSkillPopupWindowControllerObj;
    /// 친구배경 SpriteName
    public string FriendBackgroundName;
    /// 게스트배경 SpriteName
    public string GuestBackgroundName;
    /// Model
    public PartnerDataModel model;

    /// <summary>
    /// Found by name the first time a collider child needs wiring, then reused for later children
    /// and calls.
    /// </summary>
    private GameObject friendSelectPageController;

    /// <summary>
    /// 초기화
    /// </summary>
    public void Init() {

        // With no model nothing is changed, so the labels keep their previous text.
        if( model != null ) {
            // Friends get the icon object activated and enabled; non-friends get the icon disabled
            // and both skill labels turned gray.
            if( model.isFriend ) {
                if( !IconFriend.gameObject.activeSelf ) {
                    IconFriend.gameObject.SetActive( true );
                }

                IconFriend.enabled = true;
            }
            else {
                IconFriend.enabled = false;
                this.SkillName.color = Color.gray;
                this.SkillDetail.color = Color.gray;
            }

            LastLoginLabel.text = model.lastOnline;
            UserNameLabel.text = model.userData.name + string.Empty;      // 유저명
            UserLv.text = model.userData.level.ToString();      // 유저Lv
            SummonPtLabel.text = model.takeBattleGachaPoint + string.Empty;// 소환pt
            HPNum.text = model.leaderUnit.hp + string.Empty;    // HP
            ATKNum.text = model.leaderUnit.attack + string.Empty;    // ATK
            DEFNum.text = model.leaderUnit.defense + string.Empty;  // DEF
            // A null skill name or statement becomes empty text; otherwise ReplaceNewLine is
            // applied with an empty replacement.
            SkillName.text = model.leaderUnit.leaderSkillName == null ? string.Empty : UILabelUtility.ReplaceNewLine( model.leaderUnit.leaderSkillName, string.Empty );        // 리더스킬 종족전용
            SkillDetail.text = model.leaderUnit.leaderSkillStatement == null ? string.Empty : UILabelUtility.ReplaceNewLine( model.leaderUnit.leaderSkillStatement, string.Empty );        // 리더스킬 설명

            // The secondary skill labels are optional; for non-friends they show a localized
            // message in place of the skill text.
            if( FriendSkillName != null && FriendSkillDetail != null ) {
                if( model.isFriend == true ) {
                    FriendSkillName.text = this.SkillName.text;
                    FriendSkillDetail.text = this.SkillDetail.text;
                }
                else {
                    FriendSkillName.text = string.Empty;
                    FriendSkillDetail.text = Daldatra.Localization.getText("msg_friend_leader_skill_only");
                }
            }
            Transform AtkTexts = transform.Find("StatusContainer/Label_ATK");
            if (AtkTexts != null)
            {
                // A battleType of 4 gives the ATK caption the text_refill_level text; every other
                // value uses text_attack_level.
                if (model.leaderUnit.battleType == 4)
                {
                    AtkTexts.gameObject.GetComponent<UILabel>().text = Daldatra.Localization.getText("text_refill_level");
                }
                else
                {
                    AtkTexts.gameObject.GetComponent<UILabel>().text = Daldatra.Localization.getText("text_attack_level");
                }
            }

            StatusSummonPt.text = "+" + model.takeBattleGachaPoint;// 하단 종족전용 소환pt
            SkillSummonPt.text = "+" + model.takeBattleGachaPoint; // 리더스킬 종족전용 소환pt

            if(model.leaderUnit.isCorrected)
            {
                // Corrected units show NGUI color markup: for example, originHp 1200 with HPNum
                // "1500" becomes "1200[ff0000] => (1500)[-]", with the arrow and corrected value
                // in red.
                this.HPNum.text = model.leaderUnit.originHp + "[ff0000] => " + "(" + this.HPNum.text + ")[-]";
                this.ATKNum.text = model.leaderUnit.originAttack + "[ff0000] => " + "(" + this.ATKNum.text + ")[-]";
                this.DEFNum.text = model.leaderUnit.originDefense + "[ff0000] => " + "(" + this.DEFNum.text + ")[-]";
            }
            
            // 유닛아이콘 만들기
            if( UnitBase != null ) {
                if( transform.FindChild( "Unit" ).gameObject != null ) {
                    // remove all child for safety.
                    foreach( Transform t in transform.FindChild( "Unit" ) ) {
                        Destroy( t.gameObject );
                    }
                }
                GameObject obj = NGUITools.AddChild( transform.FindChild( "Unit" ).gameObject, UnitBase );
                LayerManager.ChangeLayerRecursively(obj.transform, Config.LAYER_2DPOPUP);
                UnitBaseController unitController = obj.GetComponent<UnitBaseController>();
                if( unitController != null ) {
                    // A positive originUnitLevel is written back into the shared model's unitLevel
                    // before the icon reads it.
                    if(model.leaderUnit.originUnitLevel > 0)
                    {
                        model.leaderUnit.unitLevel = model.leaderUnit.originUnitLevel;
                    }
                    unitController.PartyModel = model.leaderUnit;
                    // The saved preference is an index into FriendSelectPageController.showTypes;
                    // -1 means nothing is saved, and the default showType is kept.
                    int preference = PlayerPrefs.GetInt("friend_select_page_preference", -1);
                    if(preference != -1)
                    {
                        unitController.showType = FriendSelectPageController.showTypes[preference];
                    }
                    unitController.Init();
                    //오른쪽 화면터치로 오른쪽슬라이드 메뉴창 나오게 하도록 하기 위해 롱터치 예외처리 함
                    LongPressTrigger lpTrigger = obj.GetComponent<LongPressTrigger>();
                    lpTrigger.enabled = false;
                }
                Transform t_Unit = base.gameObject.transform.FindChild("Unit");
                // Each child of "Unit" that has a BoxCollider gets a click handler whose message
                // goes to the FriendSelectPageController object instead of this one.
                foreach( Transform t in t_Unit ) {
                    if( t.gameObject.GetComponent<BoxCollider>() != null ) {
                        if( !friendSelectPageController ) {
                            friendSelectPageController = GameObject.Find("FriendSelectPageController");
                        }
                        RegistUIButton( t.gameObject, friendSelectPageController, "OnFriendSelectButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "dummy" );
                    }
                }


                // The icon is activated last, after its model, layer and click wiring are set.
                obj.SetActive( true );
            }
        }
    }
}
