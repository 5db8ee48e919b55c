// Stand-in for the Unity engine: UnityEngine.Events (UnityAction, UnityEvent). As in Unity, an event holds
// persistent calls (what the Inspector wires; here a scene builder adds them with AddPersistentListener, the
// stand-in's own host API) and runtime calls (AddListener). Invoke calls the persistent ones first, then the
// runtime ones, from a snapshot; a call whose target Object was destroyed is skipped. Instantiate copies only
// the persistent calls, pointed at the clones of their targets.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public enum UnityEventCallState { Off = 0, EditorAndRuntime = 1, RuntimeOnly = 2 }

    [Serializable]
    public abstract partial class UnityEventBase : ICloneCallbacks
    {
        sealed class Call
        {
            public object target;
            public MethodInfo method;
            public Delegate action;
            public UnityEventCallState state = UnityEventCallState.RuntimeOnly;
        }

        [NonSerialized] readonly List<Call> m_Persistent = new List<Call>();
        [NonSerialized] readonly List<Call> m_Runtime = new List<Call>();

        protected void AddCall(Delegate call)
        {
            if (call != null) m_Runtime.Add(new Call { target = call.Target, method = call.Method, action = call });
        }
        protected void RemoveCall(Delegate call)
        {
            if (call == null) return;
            m_Runtime.RemoveAll(c => ReferenceEquals(c.target, call.Target) && c.method == call.Method);
        }

        /// <summary>The calls to make now: persistent then runtime, skipping switched-off calls and destroyed targets.</summary>
        protected Delegate[] Snapshot()
        {
            List<Delegate> list = new List<Delegate>(m_Persistent.Count + m_Runtime.Count);
            foreach (Call c in m_Persistent)
                if (c.state != UnityEventCallState.Off && Allowed(c)) list.Add(c.action);
            foreach (Call c in m_Runtime)
                if (Allowed(c)) list.Add(c.action);
            return list.ToArray();
        }

        static bool Allowed(Call c)
        {
            return !(c.target is Object o) || o != null;
        }

        void ICloneCallbacks.AfterCopy(object source, Dictionary<object, object> map)
        {
            UnityEventBase src = (UnityEventBase)source;
            foreach (Call c in src.m_Persistent)
            {
                object target = c.target;
                object mapped;
                if (target != null && map.TryGetValue(target, out mapped)) target = mapped;
                Delegate action = c.action;
                if (!ReferenceEquals(target, c.target) && !c.method.IsStatic)
                    action = Delegate.CreateDelegate(c.action.GetType(), target, c.method);
                m_Persistent.Add(new Call { target = target, method = c.method, action = action, state = c.state });
            }
        }

        public override string ToString() { return base.ToString() + " " + GetType().FullName; }
    }

    [Serializable]
    public partial class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { foreach (Delegate d in Snapshot()) ((UnityAction)d)(); }
    }

    [Serializable]
    public partial class UnityEvent<T0> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void Invoke(T0 arg0) { foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
    }

}
