// Part of the plain Unity stand-in: UnityEngine.Events (UnityAction, UnityEvent). Persistent
// listeners (AddPersistentListener, host-only) are those a scene file would bind.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        readonly List<Delegate> m_Persistent = new List<Delegate>();
        readonly List<Delegate> m_Runtime = new List<Delegate>();

        /// <summary>Host-only: a listener as a scene file binds it; RemoveAllListeners keeps it.</summary>
        public void AddPersistentListener(UnityAction call) { m_Persistent.Add(call); }

        protected void AddPersistent(Delegate call) { m_Persistent.Add(call); }
        protected void AddCall(Delegate call) { m_Runtime.Add(call); }
        protected void RemoveCall(Delegate call) { m_Runtime.RemoveAll(d => d.Equals(call)); }

        public void RemoveAllListeners() { m_Runtime.Clear(); }

        /// <summary>Persistent listeners first, then runtime ones, as they were when the call began;
        /// a listener whose target is a destroyed Object is skipped, as in Unity.</summary>
        protected List<Delegate> PrepareInvoke()
        {
            var calls = new List<Delegate>(m_Persistent);
            calls.AddRange(m_Runtime);
            calls.RemoveAll(d => d.Target is Object o && o == null);
            return calls;
        }

        /// <summary>A new event of the same type whose persistent listeners are bound to remap(target);
        /// runtime listeners are not copied (Instantiate uses it).</summary>
        internal UnityEventBase CopyWith(Func<object, object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var d in m_Persistent)
            {
                object target = d.Target == null ? null : remap(d.Target);
                copy.m_Persistent.Add(ReferenceEquals(target, d.Target) ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method));
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }

        public void Invoke()
        {
            foreach (var d in PrepareInvoke())
                ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

        /// <summary>Host-only: a dynamic persistent listener (receives the event's argument).</summary>
        public void AddPersistentListener(UnityAction<T0> call) { AddPersistent(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var d in PrepareInvoke())
            {
                if (d is UnityAction<T0> a)
                    a(arg0);
                else
                    ((UnityAction)d)();
            }
        }
    }
}
