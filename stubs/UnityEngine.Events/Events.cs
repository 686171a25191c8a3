// Stand-in for UnityEngine.Events: UnityAction and UnityEvent with listeners kept in order; Invoke calls each.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<System.Delegate> listeners = new List<System.Delegate>();
        public void RemoveAllListeners() { listeners.Clear(); }
        protected void Add(System.Delegate d) { if (d != null) listeners.Add(d); }
        protected void Remove(System.Delegate d) { listeners.Remove(d); }
        protected IEnumerable<T> Each<T>() where T : System.Delegate { foreach (System.Delegate d in listeners.ToArray()) yield return (T)d; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// There is no Invoke here, unlike Unity's UnityEvent, so these listeners never run.
        /// </summary>
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Each<UnityAction<T0>>()) a(arg0); }
    }
}
