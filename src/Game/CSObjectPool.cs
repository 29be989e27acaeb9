/*
 * Recycles instances of a reference type through a stack. Pop reuses the most recently pushed
 * object or constructs a new one, and Push stores an object back. The optional onPop and onPush
 * callbacks run on each object as it leaves or enters the stack, so callers can reset its state
 * there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Game
{
    public class CSObjectPool<T> where T : class, new()
    {
        Stack<T> m_ObjStack;
        Action<T> m_OnPop;
        Action<T> m_OnPush;

        public CSObjectPool(Action<T> onPop, Action<T> onPush)
        {
            m_ObjStack = new Stack<T>();
            m_OnPop = onPop;
            m_OnPush = onPush;
        }

        public T Pop()
        {
            T obj = null;
            if (m_ObjStack.Count == 0)
            {
                obj = new T();
            }
            else
            {
                obj = m_ObjStack.Pop();
            }

            // Call pop action
            if (obj != null && m_OnPop != null)
            {
                m_OnPop(obj);
            }

            return obj;
        }

        public void Push(T obj)
        {
            if (obj == null)
            {
                return;
            }

            // Check if already in the pool
            if (m_ObjStack.Count > 0 && object.ReferenceEquals(m_ObjStack.Peek(), obj))
            {
                // Reached only when obj is already the top entry, for example when the same object
                // is pushed twice in a row. The stack is left unchanged; only the top entry is
                // compared.
                Debug.LogError(string.Format("CSObjectPool error. Trying to push object that is already in the pool, obj = {0}", obj));
                return;
            }

            // Call push action
            if (m_OnPush != null)
            {
                m_OnPush(obj);
            }

            m_ObjStack.Push(obj);
        }
    }
}
