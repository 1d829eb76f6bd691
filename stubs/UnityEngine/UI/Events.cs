// Stand-in for the Unity engine's UI events (UnityEngine.Events: UnityEvent, UnityAction), written for this project.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>A listener saved with a view: the method of that name on the target, called with the event's arguments or with none.</summary>
    [Serializable]
    public class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;

        /// <summary>
        /// Unlike Unity, which matches parameter types, skips calls set to Off and can pass a
        /// stored argument, this stub runs a method of the saved name that takes the event's
        /// argument count or none.
        /// </summary>
        internal void Invoke(object[] args)
        {
            if (m_Target == null) return;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = m_Target.GetType(); t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(flags | BindingFlags.DeclaredOnly))
                    if (m.Name == m_MethodName && (m.GetParameters().Length == args.Length || m.GetParameters().Length == 0))
                    {
                        m.Invoke(m_Target, m.GetParameters().Length == 0 ? null : args);
                        return;
                    }
        }
    }

    // Runtime listeners are not serialized, so a copy made by Instantiate starts with none; the persistent ones (from a view) are copied.
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] List<Delegate> calls = new List<Delegate>();
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        List<Delegate> Calls { get { return calls ?? (calls = new List<Delegate>()); } }
        protected void AddCall(Delegate call) { if (call != null) Calls.Add(call); }
        protected void RemoveCall(Delegate call) { if (call != null) Calls.RemoveAll(c => c.Equals(call)); }
        /// <summary>Calls the persistent listeners, then hands out the runtime ones to call, in Unity's order.</summary>
        protected Delegate[] Snapshot(params object[] args)
        {
            // Persistent listeners run before the runtime list is copied, so a runtime listener
            // they add runs in this same Invoke; Unity copies both lists first.
            if (m_PersistentCalls != null) foreach (PersistentCall p in m_PersistentCalls.ToArray()) p.Invoke(args);
            return Calls.ToArray();
        }
        public void RemoveAllListeners() { Calls.Clear(); }
        public int GetPersistentEventCount() { return m_PersistentCalls == null ? 0 : m_PersistentCalls.Count; }
        public override string ToString() { return base.ToString() + " " + GetType().FullName; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { foreach (Delegate d in Snapshot()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0) { foreach (Delegate d in Snapshot(arg0)) ((UnityAction<T0>)d)(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (Delegate d in Snapshot(arg0, arg1)) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (Delegate d in Snapshot(arg0, arg1, arg2)) ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2); }
    }
}
