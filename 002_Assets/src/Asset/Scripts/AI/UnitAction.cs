/*
 * Defines the per-animator-state callbacks a unit runs: start with the previous state info, every
 * frame, every physics frame, and finish with the next state info. There are three
 * implementations: a shared no-op, a MonoBehaviour with virtual no-ops to override, and a handler
 * that forwards each callback to a delegate.
 */
using UnityEngine;
using System;

public interface UnitAction {
    void OnStart(AnimatorStateInfo prev);
    void OnFrame();
    void OnPhysicsFrame();
    void OnFinish(AnimatorStateInfo next);
}

public class EmptyUnitAction : UnitAction {
    /// <summary>
    /// Shared no-op action, usable wherever a UnitAction is required but nothing should run.
    /// </summary>
    public static EmptyUnitAction instance = new EmptyUnitAction();

    public void OnStart(AnimatorStateInfo prev) {
    }

    public void OnFrame() {
    }

    public void OnPhysicsFrame() {
    }

    public void OnFinish(AnimatorStateInfo next) {
    }
}

public class UnitActionComponent : MonoBehaviour, UnitAction {
    public virtual void OnStart(AnimatorStateInfo prev) {
    }

    public virtual void OnFrame() {
    }

    public virtual void OnPhysicsFrame() {
    }

    public virtual void OnFinish(AnimatorStateInfo next) {
    }
}

public class UnitActionHandler : UnitAction {
    /// <summary>
    /// Every delegate defaults to DoNothing, so callbacks a constructor leaves unset run
    /// harmlessly; a null passed to a constructor is stored and throws when invoked.
    /// </summary>
    public Action OnFrameHander = DoNothing;
    public Action OnPhysicsFrameHander = DoNothing;
    public Action<AnimatorStateInfo> OnStartHandler = DoNothing;
    public Action<AnimatorStateInfo> OnFinishHandler = DoNothing;

    /// <summary>
    /// Sets only the frame callback; start, physics and finish remain no-ops.
    /// </summary>
    public UnitActionHandler(Action OnFrame) {
        this.OnFrameHander = OnFrame;
    }

    public UnitActionHandler(Action<AnimatorStateInfo> OnStart, Action OnFrame, Action<AnimatorStateInfo> OnFinish) {
        this.OnStartHandler = OnStart;
        this.OnFrameHander = OnFrame;
        this.OnFinishHandler = OnFinish;
    }

    public UnitActionHandler(Action<AnimatorStateInfo> OnStart, Action OnFrame, Action OnPhysicsFrame, Action<AnimatorStateInfo> OnFinish) {
        this.OnStartHandler = OnStart;
        this.OnFrameHander = OnFrame;
        this.OnPhysicsFrameHander = OnPhysicsFrame;
        this.OnFinishHandler = OnFinish;
    }

    public void OnStart(AnimatorStateInfo prev) {
        OnStartHandler(prev);
    }

    public void OnFrame() {
        OnFrameHander();
    }

    public void OnPhysicsFrame() {
        OnPhysicsFrameHander();
    }

    public void OnFinish(AnimatorStateInfo next) {
        OnFinishHandler(next);
    }

    /// <summary>
    /// The two overloads give matching no-op targets for both the Action and
    /// Action&lt;AnimatorStateInfo&gt; fields.
    /// </summary>
    public static void DoNothing() {
    }

    public static void DoNothing(AnimatorStateInfo info) {
    }
}
