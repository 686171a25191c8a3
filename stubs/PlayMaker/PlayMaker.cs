// Stand-in for PlayMaker (namespace HutongGames.PlayMaker and the global PlayMakerFSM). The FSM graph (states,
// transitions) is scene data and is not written: a host gives an Fsm its States and enters one with SetState, which
// runs the state's actions (OnEnter, then OnUpdate each frame until they Finish, OnExit on leaving). Events sent are
// recorded in Fsm.SentEvents, in order; they move to no state by themselves.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class Fsm
    {
        public MonoBehaviour Owner { get; internal set; }
        public GameObject GameObject { get { return Owner != null ? Owner.gameObject : null; } }
        public FsmState[] States = new FsmState[0];
        public FsmState ActiveState { get; private set; }
        public FsmState PreviousActiveState { get; private set; }
        public string ActiveStateName { get { return ActiveState != null ? ActiveState.Name : ""; } }
        /// <summary>The names of the events sent to this FSM, oldest first.</summary>
        public readonly List<string> SentEvents = new List<string>();

        public void Event(string fsmEventName) { SentEvents.Add(fsmEventName); }
        public void Event(FsmEvent fsmEvent) { if (fsmEvent != null) Event(fsmEvent.Name); }
        public void Event(FsmEventTarget eventTarget, FsmEvent fsmEvent) { Event(fsmEvent); }

        /// <summary>Leaves the active state (its actions' OnExit) and enters the named one (each action's OnEnter).</summary>
        public void SetState(string stateName)
        {
            FsmState next = Array.Find(States, s => s.Name == stateName);
            if (next == null) throw new ArgumentException("No state named " + stateName);
            if (ActiveState != null) foreach (FsmStateAction a in ActiveState.Actions) a.OnExit();
            PreviousActiveState = ActiveState;
            ActiveState = next;
            foreach (FsmStateAction a in next.Actions)
            {
                if (ActiveState != next) return;
                a.Fsm = this; a.Finished = false;
                a.OnEnter();
            }
        }
        /// <summary>Runs OnUpdate of the active state's unfinished actions (PlayMakerFSM calls it each frame).</summary>
        public void Update()
        {
            FsmState s = ActiveState;
            if (s != null) foreach (FsmStateAction a in s.Actions) { if (ActiveState != s) return; if (!a.Finished) a.OnUpdate(); }
        }
    }

    public class FsmState
    {
        public string Name;
        public FsmStateAction[] Actions = new FsmStateAction[0];
    }

    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; set; }
        public GameObject Owner { get { return Fsm != null ? Fsm.GameObject : null; } }
        /// <summary>True once the action has called Finish in its state.</summary>
        public bool Finished { get; set; }
        public virtual void Reset() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual void OnExit() { }
        public void Finish() { Finished = true; }
    }

    public class FsmEvent
    {
        public FsmEvent(string name) { Name = name; }
        public string Name { get; private set; }
    }
    public class FsmEventTarget { }

    public static class FsmTime { public static float RealtimeSinceStartup { get { return Time.realtimeSinceStartup; } } }

    [Serializable] public class FsmString { public string Value = ""; public static implicit operator FsmString(string v) { return new FsmString { Value = v }; } }
    [Serializable] public class FsmInt { public int Value; public static implicit operator FsmInt(int v) { return new FsmInt { Value = v }; } }
    [Serializable] public class FsmBool { public bool Value; public static implicit operator FsmBool(bool v) { return new FsmBool { Value = v }; } }
    [Serializable] public class FsmFloat { public float Value; public static implicit operator FsmFloat(float v) { return new FsmFloat { Value = v }; } }
    [Serializable] public class FsmObject { public UnityEngine.Object Value; }
    [Serializable] public class FsmGameObject { public GameObject Value; }
    public enum OwnerDefaultOption { UseOwner, SpecifyGameObject }
    [Serializable] public class FsmOwnerDefault { public OwnerDefaultOption OwnerOption; public FsmGameObject GameObject = new FsmGameObject(); }

    public enum ActionCategory { Physics, Time }
    public enum UIHint { Variable, FsmEvent }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ActionCategoryAttribute : Attribute { public ActionCategoryAttribute(string category) { } public ActionCategoryAttribute(ActionCategory category) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class UIHintAttribute : Attribute { public UIHintAttribute(UIHint hint) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RequiredFieldAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class CheckForComponentAttribute : Attribute { public CheckForComponentAttribute(Type type) { } }
}

/// <summary>The FSM component: owns one Fsm and runs its active state's updates each frame.</summary>
public class PlayMakerFSM : MonoBehaviour
{
    readonly HutongGames.PlayMaker.Fsm fsm = new HutongGames.PlayMaker.Fsm();
    public HutongGames.PlayMaker.Fsm Fsm { get { fsm.Owner = this; return fsm; } }
    public string ActiveStateName { get { return fsm.ActiveStateName; } }
    public void SendEvent(string eventName) { Fsm.Event(eventName); }
    void Update() { Fsm.Update(); }
}
