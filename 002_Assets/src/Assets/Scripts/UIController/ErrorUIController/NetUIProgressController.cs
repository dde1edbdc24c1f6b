/*
 * Drives a loading screen with a progress bar, rotating loading tips and an optional
 * recording-start button. OnEnable takes the tips from the DataBase cache, or requests them from
 * the server and caches the reply, and shuffles them. Tips then change every secondDelay real
 * seconds or on a tap. SetProgress either sets the bar at once or stores a target that Update
 * moves the slider toward at EffectSPD per second; IsEffect reports whether that animation is
 * still running.
 */
using Daldatra;
using UnityEngine;

/// <summary>
/// 通信プログレスUIコントローラ です。
/// </summary>
public class NetUIProgressController : UIControllerBase
{
	public enum Effect
	{
		None, Math_Lerp
	};

	/// <summary>
	/// Given in slider units per second. The slider spans 0 to 1, so at 10.5 a full bar fills in
	/// about 0.1 s.
	/// </summary>
	public float EffectSPD = 10.5f;

	public UISlider Slider;
	public UILabel NowValue;
	public UILabel MaxValue;
	public UILabel TipLabel;
	public GameObject TipFrame;
	public Transform UnitRoot;
	public GameObject SlimePrefab;
	public GameObject EveryplayStart;

	private Effect mEffect;
	private float mProgress;
	private bool mIsEffect;

	private int Now;
	private int Max;

	// ローディングメッセージデータ
	private LoadingTipMstModel[] loadingTips;
	private int tipCount;

	// メッセージ変更用タイマー
	private float oldTime;
	private int secondDelay = 6;	// メッセージを変更する時間
	/// <summary>
	/// The whole seconds counted since oldTime at the last check; Update compares against it so
	/// each second is handled once.
	/// </summary>
	private int pt;
	#region UnityMethod

	private void Awake()
	{
		if (TipFrame != null)
		{
			RegistUIButton(this.TipFrame, "OnTipFrameClicked");
		}

		if (EveryplayStart != null)
		{
			RegistUIButton(this.EveryplayStart, "OnEveryplayStartClicked");
		}
	}

	private void OnEnable()
	{
		// エブリプレイボタン有効/無効の切り替え
		if (Kamcord.IsEnabled() && TutorialManager.CanOpenKamcord() && KamcordManager.Instance.isEnableMode)
		{
			EveryplayStart.SetActive(true);
		}
		else
		{
			EveryplayStart.SetActive(false);
		}

		this.loadingTips = Singleton<DataBase>.Instance.GetModel<LoadingTipMstModel[]>();
		tipCount = 0;
		pt = 0;
		oldTime = Time.realtimeSinceStartup;

		// With an empty cache, the reply arrives later and OnTipFrameClicked returns early while
		// loadingTips is null. The first tip then appears at the next timed change or tap.
		if (this.loadingTips == null)
		{
			MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<LoadingTipRes>("/user/getLoadingTips", OnReceiveLoadingTips);
			Singleton<BasicConnectionUtility>.Instance.StartConnection(api, null, PageSwitchManager.Effect.None);
		}
		else
		{
			// 最初のシャッフリング
			this.loadingTips = ArrayUtility.Shuffle(this.loadingTips);
			this.OnTipFrameClicked();
		}
		UICustomButtonMessage.noMessage = false;
	}


	/// <summary>
	/// サーバーからロードしたロード文言データ受信コールバック
	/// </summary>
	/// <param name="res">Res.</param>
	private void OnReceiveLoadingTips(LoadingTipRes res)
	{
		// On failure loadingTips stays null, so the tips stay blank and only a warning is logged.
		if (res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel<LoadingTipMstModel[]>(res.loadingTips);
			this.loadingTips = res.loadingTips;

			// ロード文言データシャッフリング
			this.loadingTips = ArrayUtility.Shuffle(this.loadingTips);
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	/// <summary>
	/// Raises the tip frame clicked event.
	/// </summary>
	private void OnTipFrameClicked()
	{
		if (this.loadingTips == null || this.loadingTips.Length == 0)
		{
			return;
		}

		// The index wraps around the list. With 3 tips, tipCount 0, 1, 2, 3 gives tips 0, 1, 2, 0.
		int elemNo = this.tipCount % this.loadingTips.Length;
		TipLabel.text = UILabelUtility.ReplaceNewLine(loadingTips[elemNo].content);
		this.tipCount++;
	}

	/// <summary>
	/// Raises the Everyplay start clicked event.
	/// </summary>
	private void OnEveryplayStartClicked()
	{
		KamcordManager.Instance.isRecordingEnabled = true;
		EveryplayStart.SetActive(false);
		FlurryManager.Instance.LogEvent("Use Kamcord");
	}
	#endregion

	#region UtilityMethod
	/// <summary>
	/// プログレスバーを動かす
	/// </summary>
	/// <param name="now">Now.</param>
	/// <param name="max">Max.</param>
	/// <param name="effect">Effect.</param>
	public void SetProgress(int now, int max, Effect effect = Effect.None)
	{
		Now = now;
		Max = max;
		// For example, now 3 and max 4 give 0.75; now 5 and max 4 give 1.25, which is clamped to
		// 1.
		float newVal = (float)now / (float)max;
		if (newVal < 0)
		{
			newVal = 0;
		}
		else if (newVal > 1.0f)
		{
			newVal = 1.0f;
		}
		// MaxValue changes at once in both modes, but under an effect NowValue is only updated in
		// Update.
		MaxValue.text = "/" + max;
		this.mEffect = effect;
		if (this.mEffect == Effect.None)
		{
			Slider.value = newVal;
			NowValue.text = now.ToString();
		}
		else
		{
			// Update only moves the slider upward. If the target is below the current value, the
			// first Update jumps straight to it: at 0.8 with a target of 0.5, the step gives a
			// value of at least 0.5, which is clamped to 0.5.
			mProgress = newVal;
			mIsEffect = true;
		}
	}

	/// <summary>
	/// 表示を入れ替える
	/// </summary>
	/// <param name="b">[true表示][false非表示]</param>
	public void SetVisible(bool b)
	{
		Slider.gameObject.SetActive(b);
		NowValue.gameObject.SetActive(b);
		MaxValue.gameObject.SetActive(b);
		if (!b)
		{
			Slider.value = 0;
			MaxValue.text = Localization.getText("text_0percent");
		}
	}

	/// <summary>
	/// プログレスバーのエフェクトがかかっているか
	/// </summary>
	/// <returns><c>true</c>, if effect was ised, <c>false</c> otherwise.</returns>
	public bool IsEffect()
	{
		return mIsEffect;
	}
	#endregion

	private void Update()
	{
		// ロード文言
		float progress = Time.realtimeSinceStartup - oldTime;
		// Elapsed time is cut to whole seconds, so 12.3 s gives 12, and 12 % 6 == 0 changes the
		// tip. The pt check stops repeats within the same second, and pt != 0 skips the first
		// second.
		int newpt = (int)progress;
		if (newpt != pt)
		{
			pt = newpt;
			if (pt != 0 && pt % secondDelay == 0)
			{
				this.OnTipFrameClicked();
			}
		}

		// プログレスバー
		if (!mIsEffect)
			return;

		// The bar uses scaled Time.deltaTime, while the tip timer uses real time, so a changed
		// time scale affects only the bar.
		float numValue = Slider.value + EffectSPD * Time.deltaTime;
		numValue = numValue >= mProgress ? mProgress : numValue;
		Slider.value = numValue;
		if (numValue >= mProgress)
			mIsEffect = false;
		// The count shown is the fraction times Max, truncated: 0.5 with Max 40 shows 20. When Now
		// equals Max, the exact Now is shown at once, even mid-animation.
		NowValue.text = ((int)(numValue * Max)).ToString();
		if (Now == Max)
		{
			NowValue.text = Now.ToString();
		}
	}
}
