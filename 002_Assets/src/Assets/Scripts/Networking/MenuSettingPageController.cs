/*
 * Settings page: it loads BGM, SE and voice volumes plus three on/off options from PlayerPrefs
 * each time it is enabled. It writes each change back immediately, applying volumes to
 * SoundManager and frame-rate or effect options through CommonScene. Changing SE or voice, or the
 * voice-language option, plays a throttled test sound. Update polls GameManager every frame so
 * that the sign-in, sign-out and record buttons match the current authentication state.
 */
using UnityEngine;
using Daldatra;

public class MenuSettingPageController : UIControllerBase {

    public GameObject GoogleLoginButton;
    public GameObject GoogleLogoutButton;
    public GameObject GoogleRecordButton;
    public GameObject ReturnButton;

    public UISlider BgmSlider;
    public UISlider SeSlider;
    public UISlider VoiceSlider;

    public UIToggle VoiceToggleOn;
    public UIToggle VoiceToggleOff;

    public UIToggle ReduceFpsToggleOn;
    public UIToggle ReduceFpsToggleOff;

    public UIToggle ReduceFxToggleOn;
    public UIToggle ReduceFxToggleOff;

    /// <summary>
    /// These three statics are set only by ReadSettings. The toggle handlers write PlayerPrefs but
    /// leave them unchanged.
    /// </summary>
    public static bool LocalVoiceOn;

    public static bool ReduceFpsOn;

    public static bool ReduceFxOn;

    public UILabel headerLabel;

    private float SELogTime;
    private float VoiceLogTime;
    private AudioClip testVoiceLocalized;
    private AudioClip testVoice;
    private bool canPlaySE = true;
    private bool canPlayVoice = true;
    private bool authenticated;


    void Awake()
    {
        // GameManager is initialised before any button is wired, because the later handlers and
        // Update read its state.
        GameManager.Instance.Init();

        if (GoogleLoginButton != null || GoogleLogoutButton != null)
        {
            // The login and logout buttons share one handler, which signs in or out depending on
            // the current state.
            RegistUIButton(GoogleLoginButton, "OnGoogleLoginButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (GoogleLogoutButton != null)
        {
            RegistUIButton(GoogleLogoutButton, "OnGoogleLoginButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (GoogleRecordButton != null)
        {
            RegistUIButton(GoogleRecordButton, "OnGoogleRecordButtonClicked", UIButtonMessage.Trigger.OnClick);
        }

        

        if (ReturnButton != null)
        {
            RegistUIButton(ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick);
        }

        // Only the On toggle of each pair gets a change handler. Each handler stores 1 or 0 from
        // that toggle's value.
        if (VoiceToggleOn != null)
        {
            EventDelegate.Add(VoiceToggleOn.onChange, OnLocalVoiceClicked);
        }

        if (ReduceFpsToggleOn != null)
        {
            EventDelegate.Add(ReduceFpsToggleOn.onChange, OnReduceFpsClicked);
        }

        if (ReduceFxToggleOn != null)
        {
            EventDelegate.Add(ReduceFxToggleOn.onChange, OnReduceFxClicked);
        }

        //オーディオ
        headerLabel.text = Localization.getText("msg_edit_volume");

        // These hidden states only hold until the first Update, which sets all three Google
        // buttons from the authentication flag.
        GoogleRecordButton.SetActive(false);
        GoogleLoginButton.SetActive(false);

        if (FooterMenuRuntimeModel.Get().IsFooterDisable) {
            ReturnButton.SetActive(true);
        }

        // The two clips come from different bundles. PlayTestVoice uses the "se" clip when the
        // localized-audio option is 1, and the "story_se" clip otherwise.
        testVoice = AssetbundleListModel.getAssetBundle<AudioClip>("story_se", "50001_ultraskill_ja");
        testVoiceLocalized = AssetbundleListModel.getAssetBundle<AudioClip>("se", "se_50001_ultraskill");
    }

    void Update()
    {
        authenticated = GameManager.Instance.Authenticated;

        if (authenticated) {
            GoogleLoginButton.SetActive(false);
            GoogleLogoutButton.SetActive(true);
            GoogleRecordButton.SetActive(true);
        }
        else {
            GoogleLoginButton.SetActive(true);
            GoogleLogoutButton.SetActive(false);
            GoogleRecordButton.SetActive(false);
        }
    }

    void OnEnable()
    {
        SetAtlasTexture(false);
        SetLabelText(false);
        ReadSettings();
    }

    public void OnGoogleLoginButtonClicked() {
        // Clicks are ignored while authentication is already in progress.
        if (GameManager.Instance.Authenticating) return;

        SignInOut();
    }

    public void OnGoogleRecordButtonClicked() {
        GameManager.Instance.ShowAchievementsUI ();
    }

    public void ReadSettings()
    {
        //前にいるページのスクリプトを止める対処
        canPlaySE = false;
        // Setting the clock values makes the test SE stay silent for the next 1 second. The test
        // voice also waits 1 second, because its 2-second gap starts with a 1-second head start.
        canPlayVoice = false;
        SELogTime = Time.time;
        VoiceLogTime = Time.time - 1.0f;

        BgmSlider.value = PlayerPrefs.GetFloat("bgm_value", 0.7f);
        SeSlider.value = PlayerPrefs.GetFloat("se_value", 0.8f);
        VoiceSlider.value = PlayerPrefs.GetFloat("voice_value", 1.0f);

        int local = PlayerPrefs.GetInt("localized_audio", 1);
        int reduceFps = PlayerPrefs.GetInt("reduce_fps", 0);
        int reduceFx = PlayerPrefs.GetInt("reduce_fx", 0);


        // Any stored value above 0 counts as on. The handlers only ever store 0 or 1.
        LocalVoiceOn = local > 0 ? true : false;
        VoiceToggleOn.value = LocalVoiceOn;
        VoiceToggleOff.value = !LocalVoiceOn;
        VoiceToggleOn.startsActive = LocalVoiceOn;
        VoiceToggleOff.startsActive = !LocalVoiceOn;

        ReduceFpsOn = reduceFps > 0 ? true : false;
        ReduceFpsToggleOn.value = ReduceFpsOn;
        ReduceFpsToggleOff.value = !ReduceFpsOn;
        ReduceFpsToggleOn.startsActive = ReduceFpsOn;
        ReduceFpsToggleOff.startsActive = !ReduceFpsOn;

        ReduceFxOn = reduceFx > 0 ? true : false;
        ReduceFxToggleOn.value = ReduceFxOn;
        ReduceFxToggleOff.value = !ReduceFxOn;
        ReduceFxToggleOn.startsActive = ReduceFxOn;
        ReduceFxToggleOff.startsActive = !ReduceFxOn;
    }

    //音量変更機能
    public void SaveBgmVolumeSetting()
    {
        // The current volume set is read, one channel is changed, and the whole value is assigned
        // back, so the other channels keep their levels.
        SoundVolume volume = SoundManager.Instance.VOLUME;
        volume.BGM = BgmSlider.value;
        SoundManager.Instance.VOLUME = volume;
        PlayerPrefs.SetFloat("bgm_value", BgmSlider.value);
        PlayerPrefs.Save();
    }

    private void PlayTestSE()
    {
        // The flag is reopened once at least 1 second has passed since the last play. For example,
        // with SELogTime 10.0, a call at 10.5 plays nothing, while a call at 11.2 plays and resets
        // the clock to 11.2.
        if (!canPlaySE && !(Time.time - SELogTime < 1.0f))
        {
            canPlaySE = true;
        }
        if (canPlaySE)
        {
            canPlaySE = false;
            Singleton<SoundManager>.Instance.PlaySE("start01");
            SELogTime = Time.time;
        }
    }

    public void SaveSeVolumeSetting()
    {
        SoundVolume volume = SoundManager.Instance.VOLUME;
        volume.SE = SeSlider.value;
        SoundManager.Instance.VOLUME = volume;
        PlayerPrefs.SetFloat("se_value", SeSlider.value);
        PlayerPrefs.Save();

        PlayTestSE();
    }

    private void PlayTestVoice()
    {
        // This is the same throttle as the SE, with a 2-second gap.
        if (!canPlayVoice && !(Time.time - VoiceLogTime < 2.0f))
        {
            canPlayVoice = true;
        }
        if (canPlayVoice)
        {
            canPlayVoice = false;
            int local = PlayerPrefs.GetInt("localized_audio", 1);
            // This reads the stored option, not LocalVoiceOn, so a change just made by
            // OnLocalVoiceClicked is already in effect. If the chosen clip is missing, the other
            // one is tried.
            if (local == 1 && testVoiceLocalized != null)
            {
                SoundManager.Instance.PlaySE(testVoiceLocalized, SoundManager.Instance.VOLUME.VOICE, true);
            }
            else if (testVoice != null)
            {
                SoundManager.Instance.PlaySE(testVoice, SoundManager.Instance.VOLUME.VOICE, true);
            }
            VoiceLogTime = Time.time;
        }
    }

    public void SaveVoiceVolumeSetting()
    {
        SoundVolume volume = SoundManager.Instance.VOLUME;
        volume.VOICE = VoiceSlider.value;
        SoundManager.Instance.VOLUME = volume;
        PlayerPrefs.SetFloat("voice_value", VoiceSlider.value);
        PlayerPrefs.Save();

        PlayTestVoice();
    }


    void OnLocalVoiceClicked()
    {
        PlayerPrefs.SetInt("localized_audio", VoiceToggleOn.value ? 1 : 0);
        PlayerPrefs.Save();

        PlayTestVoice();
    }

    void OnReduceFpsClicked()
    {
        PlayerPrefs.SetInt("reduce_fps", ReduceFpsToggleOn.value ? 1 : 0);
        PlayerPrefs.Save();

        // The quality update runs only when a CommonScene exists. Otherwise the stored value waits
        // until something else reads it.
        CommonScene commonScene = FindObjectOfType<CommonScene>();
        if (commonScene != null) {
            commonScene.updateQuality();
        }
    }

    void OnReduceFxClicked()
    {
        PlayerPrefs.SetInt("reduce_fx", ReduceFxToggleOn.value ? 1 : 0);
        PlayerPrefs.Save();

        CommonScene commonScene = FindObjectOfType<CommonScene>();
        if (commonScene != null) {
            commonScene.updateQuality();
        }
    }
    public void SignInOut() {
        if (!GameManager.Instance.Authenticated) {
            GameManager.Instance.SignIn ();
        } else {
            GameManager.Instance.SignOut ();
        }
    }

    public void OnReturnButtonClicked()
    {
        // The login page loads clean with the loading effect, and the page history is then popped.
        PageSwitchManager.Instance.SwitchPage("login_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new LoginPagePretask(true));
        PageRoot.PopHistory(true);
    }
}
