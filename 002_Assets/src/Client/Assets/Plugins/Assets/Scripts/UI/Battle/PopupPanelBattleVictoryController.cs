/*
 * Shows a victory popup that blocks battle UI input while it is up, and refreshes atlas textures
 * and labels on enable. Its OK button hides the popup window. In the third to sixth tutorial
 * battles it also sends the matching battle-end tutorial status to the server, and when that
 * connection finishes the main scene loads on the area page. In any other battle OK only hides the
 * window.
 */
using UnityEngine;

public class PopupPanelBattleVictoryController : UIControllerBase
{

    public GameObject PopupOKButton;

    public GameObject PopupWindow;
	
	// Use this for initialization
	void Awake () {
        Debug.Log("Awake PopupPanelBattleVictoryController");
        if (PopupOKButton != null)
        {
            RegistUIButton(PopupOKButton, "OnPopupOKButtonClicked");
        }
	}
	
	protected void OnEnable()
	{
        Debug.Log("OnEnable PopupPanelBattleVictoryController");

        // 操作を受け付けない
        GameObject.FindGameObjectWithTag("BattleUICamera").GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_NONE);
        SetAtlasTexture();
        SetLabelText();
      
	}
	
    public void OnPopupOKButtonClicked()
    {
        PopupWindow.SetActive(false);

        // The checks run in order, so at most one status is sent per press.
        if (TutorialManager.IsThirdBattle())
        {
            // リザルトポップアップクリア時に呼び出す
            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.ThirdBattleEnd, (api) =>
            {
                // OnSetTutorialStatusFinish runs only as the completion callback of this
                // connection.
                Singleton<BasicConnectionUtility>.Instance.StartConnection(api, OnSetTutorialStatusFinish);
            });
        }
        else if (TutorialManager.IsFourthBattle())
        {
            // リザルトポップアップクリア時に呼び出す
            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FourthBattleEnd, (api) =>
            {
                Singleton<BasicConnectionUtility>.Instance.StartConnection(api, OnSetTutorialStatusFinish);
            });
        }
        else if (TutorialManager.IsFifthBattle())
        {
            // リザルトポップアップクリア時に呼び出す
            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FifthBattleEnd, (api) =>
            {
                Singleton<BasicConnectionUtility>.Instance.StartConnection(api, OnSetTutorialStatusFinish);
            });
        }
        else if( TutorialManager.IsSixthBattle() )
        {
            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.SixthBattleEnd,(api)=>
                                              {
                                                  Singleton<BasicConnectionUtility>.Instance.StartConnection(api, OnSetTutorialStatusFinish);
                                              });
        }
    }

    private void OnSetTutorialStatusFinish()
    {
        Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", "area_page", PageSwitchManager.Effect.Loading, new AreaPagePretask(1, 1, false));
    }
}
