// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityEvent<T0>, UnityAction): runtime listeners
// plus the inspector's persistent calls (target + parameterless method name, called by reflection);
// no editor, no persistent calls with arguments, no call states.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public UnityEngine.Object target;
        public string methodName;

        // A GameObject target: the first of its components declaring the method; a component: itself.
        internal void Invoke()
        {
            if (target == null || string.IsNullOrEmpty(methodName)) return;
            // This searches the components and never the GameObject's own methods; Unity calls the
            // method on the target object itself.
            if (target is GameObject go)
            {
                foreach (var c in go.GetComponents<Component>())
                {
                    if (c == null) continue;
                    var m = Find(c.GetType(), methodName);
                    if (m != null) { m.Invoke(c, null); return; }
                }
                return;
            }
            Find(target.GetType(), methodName)?.Invoke(target, null);
        }

        static MethodInfo Find(Type t, string name)
        {
            for (; t != null && t != typeof(object); t = t.BaseType)
            {
                var m = t.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        protected void InvokePersistent()
        {
            if (m_PersistentCalls == null) return;
            foreach (var call in m_PersistentCalls.ToArray()) call?.Invoke();
        }

        public abstract void RemoveAllListeners();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] UnityAction m_Calls;

        public void AddListener(UnityAction call) { m_Calls += call; }

        public override void RemoveAllListeners() { m_Calls = null; }

        public void Invoke()
        {
            InvokePersistent();
            m_Calls?.Invoke();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] UnityAction<T0> m_Calls;

        public override void RemoveAllListeners() { m_Calls = null; }

        public void Invoke(T0 arg0)
        {
            InvokePersistent();
            m_Calls?.Invoke(arg0);
        }
    }
}
