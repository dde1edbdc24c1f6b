/*
 * Runs fever mode. Outside fever, fixed-step time counts toward the next allowed fever item drop.
 * During fever, time counts toward the configured duration, and the remaining whole seconds go to
 * the UI each frame. NoticeFever starts a fever and switches the stage to its fever look. Passing
 * the duration calls Finish, which clears the flags, raises the finish events and switches the
 * stage back. The fever clock runs only after timeCountStart is set from outside, and pauses
 * during a boss appearance or while inAnotherWorld is set.
 */
using UnityEngine;

public class BattleFeverComponent : BattleBehaviour
{
    public event System.Action OnStartFever;
    public event System.Action OnFinishFever;

    public event System.Action OnFeverEffectStart;
    public event System.Action OnFeverEffectFinish;

    private bool _isFever;
    /// <summary>
    /// Seconds of the current fever; reset to zero on every start.
    /// </summary>
    private float time;
    private float timeUntilNextOrb;
    /// <summary>
    /// 5.23 코인 부스트 연출 중일때에도 시간이 멈추기 위한 변수
    /// </summary>
    public bool timeCountStart;

    /// <summary>
    /// 피버 지속시간
    /// </summary>
    private int feverDurationTime;
    /// <summary>
    /// 피버 아이템 드랍 간격
    /// </summary>
    private int feverDropInterval;

    protected override void OnInit()
    {
        context.battleFeverComponent = this;

        feverDurationTime = context.startData.setting.ftModeDuration;
        feverDropInterval = context.startData.setting.ftModeDropItemTimeInterval;
    }

    void Update()
    {
        UpdateUI();
    }

    void UpdateUI()
    {
        if (_isFever)
        {
            // Remaining seconds are truncated: a duration of 10 and time of 3.7 shows 7.
            context.ui.SetFeverModeCount(feverDurationTime - (int)time);
        }
    }

    void FixedUpdate()
    {
        //피버모드 아이템 대기시간
        if (context.canDropFeverItem == false && _isFever == false)
        {
            timeUntilNextOrb +=Time.fixedDeltaTime;
            // With an interval of 30, canDropFeverItem turns true just after 30 seconds, and the
            // count restarts from zero.
            if (timeUntilNextOrb > feverDropInterval)
            {
                context.canDropFeverItem = true;
                timeUntilNextOrb = 0;
            }
        }

        if (_isFever == false || timeCountStart == false || context.isBossAppearAnimationPlaying)
        {
            return;
        }

        if (context.inAnotherWorld == false)
        {
            time += Time.fixedDeltaTime;
        }

        if (time > feverDurationTime)
        {
            Finish();
        }
    }

    private void OnStart(bool isContinue)
    {
        time = 0;

        // A continued fever, or a start while already in fever, resets the timer without adding a
        // new fever to the end data.
        if (_isFever == false && isContinue == false)
        {
            context.endData.totalFeverCnt++;
        }

        context.isFeverTime = _isFever = true;

        if (OnStartFever != null)
        {
            OnStartFever();
        }
    }

    private void Finish()
    {
        context.isFeverTime = _isFever = false;

        if (OnFinishFever != null)
        {
            OnFinishFever();
        }

        NoticeFinishFever();
    }

    public void NoticeFever(bool isContinue = false)
    {
        OnStart(isContinue);
        OnFeverEffectStart();

        context.stage.SwitchNormalFeverStage(true);
    }

    public void NoticeFinishFever()
    {
        OnFeverEffectFinish();
        // The next fever's clock waits until timeCountStart is set again.
        timeCountStart = false;

        context.stage.SwitchNormalFeverStage(false);
    }
}
