/*
 * Runs the skip button of a blank tutorial conversation page: a click works out the next
 * conversation step range and opens the conversation page with it. Awake registers
 * OnSkipButtonClicked on the button. The click handler reads TutorialManager.order and serif_id
 * and gets the range start from ConversationNextStepFrom and the range end from
 * ConversationNextStepTo. When the static flag nextStageChangeID is set, it first moves serif_id
 * on with ConversationNextID. ConversationNextStepTo sets that flag on certain ranges, so the
 * change of id happens on the following click.
 */
using UnityEngine;

public class ConversationBlankPageController : UIControllerBase
{
	public UnityEngine.GameObject SkipButton;


	// Use this for initialization
	void Awake ()
	{
		Debug.Log("ConversationBlankPageController Awake");
		
		// With no SkipButton assigned, no click handler is registered.
		if(SkipButton != null)
		{
			RegistUIButton(SkipButton, "OnSkipButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
	}

	void Start()
	{

	}

	static int currentOrder = 0;
	static int nextOrder = 0;

	/// <summary>
	/// 获取チュートリアル会話管理表のNextIDの値(01→10001、10001→10002...)
	/// </summary>
	static int ConversationNextID (int lastId)
	{
		// The ids form a cycle: 1 → 10001 → 10002 … → 10014 → 1. Any other id logs a warning and
		// gives 0, which no case here maps.
		switch (lastId)
		{
			
			// 10001 → 10002
			case 1:     return 10001;  
			case 10001: return 10002;  
			case 10002: return 10003;  
			case 10003: return 10004;  
			case 10004: return 10005;  
			case 10005: return 10006;  
			case 10006: return 10007;  
			case 10007: return 10008;  
			case 10008: return 10009;  
			case 10009: return 10010;  
			case 10010: return 10011; 
			case 10011: return 10012;
			case 10012: return 10013;
			case 10013: return 10014; 
			case 10014: return 1; 
			
			default: 
				Debug.LogWarning("ConversationNextID  lastId unknown " + lastId);
				break;
		}
		return 0;
	}
	
	/// <summary>
	/// 获取ConversationNextStepFrom
	/// </summary>
	static int ConversationNextStepFrom (int lastId)
	{
		// Pre-increment returns lastId + 1, so an order of 17 gives a from of 18.
		return ++ lastId;
	}
		
	/// <summary>
	/// Static, so it is shared by every instance and carries over from one click to the next. It is
	/// set inside ConversationNextStepTo and cleared in OnSkipButtonClicked.
	/// </summary>
	static bool nextStageChangeID;
		
	/// <summary>
	/// 获取ConversationNextStepTo
	/// </summary>
	static int ConversationNextStepTo (int id, int from)
	{
		// 1
		if (id == 1)
		{
			// Each case maps the first step of a range to its last step, for example 18 → 25. Some
			// cases return from itself, which makes a one-step range. An unknown from logs a
			// warning and falls back to 1.
			switch (from)
			{
				case 1:    
					return 17; 
				case 18:	
					return 25; 
				case 26:	
					return 44; 
				case 45:	
					return 62; 
				case 63:	
					return 66; 
				case 67:	
					return 100; 
				case 101:	
					return 126; 
				case 127:	
					return 141;  
				case 142:	
					return 147; 
				case 148:	
					return 169; 
				
				case 170:	
					return 171; 
				case 172:	
					return 172; 
				case 173:	
					return 173; 
				case 174:	
					return 174; 
				case 175:	
					return 176;

				case 177:	
					return 177; 
				case 178:	
					return 178; 
				case 179:	
					return 179; 
				case 180:	
					return 182;
				case 183:	
					return 185;

				case 186:	
					return 193;

				case 194:	
					return 194; 
				case 195:	
					return 197; 
				case 198:	
					// This is the last range of id 1, so the next click moves serif_id to 10001.
					nextStageChangeID = true;
					return 198; 

				default:   
					Debug.LogWarning("ConversationNextStepTo  from unknown " + from);
					break;
			}
			return 1;
		}


		// 10001
		else if (id == 10001)
		{
			// For ids 10001 to 10014 only from 1 has a mapping, and any other from gives 1. Id
			// 10004 is the exception, with a second range: 35 → 36.
			switch (from)
			{
				case 1:    
					nextStageChangeID = true;
					return 32; 
				default:   break;
			}
			return 1;
		}

		// 10002
		else if (id == 10002)
		{
			switch (from)
			{
				case 1:    
					nextStageChangeID = true;
					return 1; 
				default:   break;
			}
			return 1;
		}

		// 10003
		else if (id == 10003)
		{
			switch (from)
			{
				case 1:    
					nextStageChangeID = true;
					return 3; 
				default:   break;
			}
			return 1;
		}

		// 10004
		else if (id == 10004)
		{
			switch (from)
			{
				case 1:    
					return 34; 

				case 35:    
					nextStageChangeID = true;
					return 36; 
				default:   break;
			}
			return 1;
		}

		// 10005
		else if (id == 10005)
		{
			switch (from)
			{
				case 1:    
					nextStageChangeID = true;
					return 16; 
				default:   break;
			}
			return 1;
		}

		// 10006
		else if (id == 10006)
		{
			switch (from)
			{
				case 1:    
					nextStageChangeID = true;
					return 5; 
				default:   break;
			}
			return 1;
		}

		// 10007
		else if (id == 10007)
		{
			switch (from)
			{
				case 1:    
					nextStageChangeID = true;
					return 6; 
				default:   break;
			}
			return 1;
		}

		// 10008
		else if (id == 10008)
		{
			switch (from)
			{
				case 1:    
					nextStageChangeID = true;
					return 12; 
				default:   break;
			}
			return 1;
		}

		// 10009
		else if (id == 10009)
		{
			switch (from)
			{
				case 1:    
					nextStageChangeID = true;
					return 10; 
				default:   break;
			}
			return 1;
		}

		// 10010
		else if (id == 10010)
		{
			switch (from)
			{
				case 1:    
					nextStageChangeID = true;
					return 11; 
				default:   break;
			}
			return 1;
		}

		// 10011
		else if (id == 10011)
		{
			switch (from)
			{
				case 1:    
					nextStageChangeID = true;
					return 28; 
				default:   break;
			}
			return 1;
		}

		// 10012
		else if (id == 10012)
		{
			switch (from)
			{
				case 1:    
					nextStageChangeID = true;
					return 10; 
				default:   break;
			}
			return 1;
		}

		// 10013
		else if (id == 10013)
		{
			switch (from)
			{
				case 1:    
					nextStageChangeID = true;
					return 4; 
				default:   break;
			}
			return 1;
		}

		// 10014
		else if (id == 10014)
		{
			switch (from)
			{
				case 1:    
					nextStageChangeID = true;
					return 81; 

				default:   break;
			}
			return 1;
		}

		// An id that is not listed returns 1 without logging.
		return 1;
	}
	
	private SerifDetailModel detailModel;

	void OnEnable()
	{
		// atlasTextureの設定
		SetAtlasTexture();

		// ラベルに文字を設定
		SetLabelText();	
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	/// <summary>
	/// スキップボタン　クリック
	/// </summary>
	public void OnSkipButtonClicked()
	{
		int from = ConversationNextStepFrom(TutorialManager.order);
		// from is computed before serif_id changes and is then reset to 1 for the new id. For
		// example, id 1 with order 198 gives from 199; the flag moves the id to 10001 and from to
		// 1, and ConversationNextStepTo gives 32 and sets the flag again.
		if (nextStageChangeID)
		{
			TutorialManager.serif_id = ConversationNextID(TutorialManager.serif_id);
			from = 1;
			nextStageChangeID = false;
		}

		Debug.Log ("TutorialManager.order " + TutorialManager.order);
		int to = ConversationNextStepTo(TutorialManager.serif_id, from);
		// order keeps the start of the range, not its end, and the next click adds one to whatever
		// order holds by then.
		TutorialManager.order = from;


		// TUTORIAL.8
		Debug.Log("TutorialManager.serif_id " + TutorialManager.serif_id + "    from " + from + "    to " + to);
		// The page task carries the id and the inclusive from/to step range to show.
		Singleton<PageSwitchManager>.Instance.SwitchPage (
			"conversation_page",			// 移动先のページ名
			PageSwitchManager.Effect.Loading,				// 遷移時のエフェクト
			PageSwitchManager.LoadType.Normal,				// ロードの種類（通常 or 常駐ページ化）
			new TutorialConversationPagePretask(TutorialManager.serif_id, from, to, false),	// 各ページ情報
			null);	
	}
}
