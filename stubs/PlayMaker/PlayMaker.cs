// Stand-in for PlayMaker (namespace HutongGames.PlayMaker and the global PlayMakerFSM). The FSM graph (states,
// transitions) is scene data and is not written: no state is entered here. Events sent are recorded in
// Fsm.SentEvents, in order; they move to no state by themselves.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class Fsm
    {
        public MonoBehaviour Owner { get; internal set; }
        public GameObject GameObject { get { return Owner != null ? Owner.gameObject : null; } }
        public FsmState ActiveState { get; private set; }
        public FsmState PreviousActiveState { get; private set; }
        public string ActiveStateName { get { return ActiveState != null ? ActiveState.Name : ""; } }
        /// <summary>The names of the events sent to this FSM, oldest first.</summary>
        public readonly List<string> SentEvents = new List<string>();

        public void Event(string fsmEventName) { SentEvents.Add(fsmEventName); }
        public void Event(FsmEvent fsmEvent) { if (fsmEvent != null) Event(fsmEvent.Name); }
        /// <summary>
        /// The target is ignored and the event is recorded on this FSM, whereas PlayMaker sends it
        /// to the FSMs the target names.
        /// </summary>
        public void Event(FsmEventTarget eventTarget, FsmEvent fsmEvent) { Event(fsmEvent); }
    }

    public class FsmState
    {
        public string Name;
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
        /// <summary>
        /// PlayMaker's FsmEvent can be made with a name, but here Name stays null, so sending one
        /// records null.
        /// </summary>
        public string Name { get; private set; }
    }
    public class FsmEventTarget { }

    public static class FsmTime { public static float RealtimeSinceStartup { get { return Time.realtimeSinceStartup; } } }

    [Serializable] public class FsmString { public string Value = ""; }
    [Serializable] public class FsmInt { public int Value; public static implicit operator FsmInt(int v) { return new FsmInt { Value = v }; } }
    [Serializable] public class FsmBool { public bool Value; }
    [Serializable] public class FsmFloat { public float Value; public static implicit operator FsmFloat(float v) { return new FsmFloat { Value = v }; } }
    [Serializable] public class FsmObject { public UnityEngine.Object Value; }
    [Serializable] public class FsmGameObject { public GameObject Value; }
    public enum OwnerDefaultOption { UseOwner }
    [Serializable] public class FsmOwnerDefault { public OwnerDefaultOption OwnerOption; public FsmGameObject GameObject = new FsmGameObject(); }

    public enum ActionCategory { Physics, Time }
    public enum UIHint { Variable, FsmEvent }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ActionCategoryAttribute : Attribute { public ActionCategoryAttribute(string category) { } public ActionCategoryAttribute(ActionCategory category) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class UIHintAttribute : Attribute { public UIHintAttribute(UIHint hint) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RequiredFieldAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class CheckForComponentAttribute : Attribute { public CheckForComponentAttribute(Type type) { } }
}

/// <summary>The FSM component: owns one Fsm.</summary>
public class PlayMakerFSM : MonoBehaviour
{
    readonly HutongGames.PlayMaker.Fsm fsm = new HutongGames.PlayMaker.Fsm();
    public HutongGames.PlayMaker.Fsm Fsm { get { fsm.Owner = this; return fsm; } }
    public string ActiveStateName { get { return fsm.ActiveStateName; } }
    public void SendEvent(string eventName) { Fsm.Event(eventName); }
}
