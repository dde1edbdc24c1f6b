/*
 * Shows one friend search result row. On enable it spawns a unit icon under its "Unit" child, and
 * Init fills its labels from FriendData. ShowTexture sets the leader unit's icon texture once the
 * row has reached the given panel position. A tap on the row opens the player info page for that
 * user, and a tap on the request button raises OnFriendRequestCb; both are ignored while the
 * result page controller reports isWorking.
 */
using UnityEngine;

public class FriendSearchResultBaseController : FriendInfoBaseController {
    public GameObject FriendRequestButton;
    public FriendDataModel FriendData;

    private FriendSearchResultPageController fsrpc;
    private UnitBaseController unitController;

    public delegate void OnFriendRequest( GameObject sender );
    /// <summary>
    /// Subscribers receive this row's GameObject; with no subscriber, a tap on the request button
    /// does nothing.
    /// </summary>
    public event OnFriendRequest OnFriendRequestCb;

    protected void Awake() {
        RegistUIButton( this.gameObject, "OnFriendListInfoClicked", UIButtonMessage.Trigger.OnClick );

        if( FriendRequestButton != null ) {
            RegistUIButton( FriendRequestButton, "OnFriendRequestButtonClicked", UIButtonMessage.Trigger.OnClick );
        }
    }

    protected void Start() {
    }

    protected void OnEnable() {
        // The result page controller is found by type once and cached; both click handlers read
        // its isWorking flag.
        if( fsrpc == null ) {
            fsrpc = FindObjectOfType( typeof( FriendSearchResultPageController ) ) as FriendSearchResultPageController;
        }

        if( UnitBase != null ) {
            if( transform.FindChild( "Unit" ).gameObject != null ) {
                // remove all child for safety.
                foreach( Transform t in transform.FindChild( "Unit" ) ) {
                    Destroy( t.gameObject );
                }
            }
            // Each enable builds a fresh UnitBase copy after the old children are destroyed, and
            // unitController points at that copy for Init.
            GameObject obj = NGUITools.AddChild( transform.FindChild( "Unit" ).gameObject, UnitBase );
            obj.SetActive( true );
            unitController = obj.GetComponent<UnitBaseController>();
        }
    }

    public override void Init() {
        // _init is set even when FriendData is null, in which case no labels are filled.
        _init = true;
        if( FriendData != null ) {
            LastLoginLabel.text = FriendData.lastOnline;
            UserNameLabel.text = FriendData.userData.name + string.Empty;
            HPNum.text = FriendData.leaderUnitData.hp + string.Empty;
            ATKNum.text = FriendData.leaderUnitData.attack + string.Empty;
            DEFNum.text = FriendData.leaderUnitData.defense + string.Empty;
            UserLv.text = FriendData.userData.level.ToString();
            SkillName.text = FriendData.leaderUnitData.unitMst.leaderSkill.name;
            SkillDetail.text = UILabelUtility.ReplaceNewLine( FriendData.leaderUnitData.unitMst.leaderSkill.statement, string.Empty );
            
            CreateInfo(unitController);
        }
    }

    private void CreateInfo( UnitBaseController c ) {
        if( c != null ) {
            // isShowTexture decides whether the model is assigned through UnitModel or
            // UnitModelNotDrawTexture; in the second case ShowTexture can supply the icon texture
            // later.
            if( isShowTexture ) {
                c.UnitModel = FriendData.leaderUnitData;
            }
            else {
                c.UnitModelNotDrawTexture = FriendData.leaderUnitData;
            }
            c.collider.enabled = false; // 텍스쳐 갯수를 세기위해 충돌체크 받으면 안됨.. 위치는 변경되어도 터치 이벤트는 부모에게만 가야함.
            c.Init();
            this.gameObject.SetActive( true );
        }
    }

    public void ShowTexture( float panelY ) {

        // For example, with panelY 100, a row at local y -300 gives 225 - 100 = 125 and goes on,
        // while a row at -500 gives 25 - 100 < 0 and returns.
        float currentPanelY = this.transform.localPosition.y + 525f;     //panel Y 축 절대 값

        if( currentPanelY - panelY < 0 ) {
            return;
        }

        TextureModel model = null;

        if( FriendData ) {
            model = TextureListModel.GetTextureModel("unit/icon", FriendData.leaderUnitData.unitMst.img + ".png", true);
        }

        Transform unitBase = this.transform.FindChild("Unit/UnitBase(Clone)");

        // The texture is assigned only while the icon has none, so later calls leave it unchanged.
        if (model != null &&
        unitBase.GetComponent<UnitBaseController>().UnitTexture.mainTexture == null) {
            unitBase.GetComponent<UnitBaseController>().UnitTexture.mainTexture = model.Texture;
        }
    }
    #region AniCallBack

    public void OnFriendRequestButtonClicked() {

        if( fsrpc.isWorking ) { return; }

        if( OnFriendRequestCb != null ) {
            OnFriendRequestCb( this.gameObject );
        }
    }

    #endregion

    private void OnFriendListInfoClicked() {
        if( fsrpc.isWorking ) { return; }

        var pretask = new MenuPlayerinfoPagePretask( true, FriendData.userData.uid );
        pretask.SetUnloadTextureAll( false, false );
        Singleton<PageSwitchManager>.Instance.SwitchPage( "menu_playerinfo_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, pretask, null );
    }
}
