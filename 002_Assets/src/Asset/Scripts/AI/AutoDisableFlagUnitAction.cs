using UnityEngine;
using System;

// An action whose animation is played once: on entering it the animator's "state" flag goes back to idle.
public class AutoDisableFlagUnitAction : UnitActionComponent {
    public Action<AnimatorStateInfo> OnStartHandler = UnitActionHandler.DoNothing;
    public Action OnFrameHander = UnitActionHandler.DoNothing;
    public Action<AnimatorStateInfo> OnFinishHandler = UnitActionHandler.DoNothing;

    public override void OnStart(AnimatorStateInfo prev) {
        GetComponent<Animator>().SetInteger("state", (int)UnitAnimatorState.Idle);
        OnStartHandler(prev);
    }

    public override void OnFrame() {
        OnFrameHander();
    }

    public override void OnFinish(AnimatorStateInfo next) {
        OnFinishHandler(next);
    }
}
