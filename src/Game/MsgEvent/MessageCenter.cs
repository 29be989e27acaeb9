/*
 * Dispatches messages to subscribers by message-type string, synchronously on the sending thread.
 * Listeners are kept in two tables, ordinary and global, and each per-type list stays sorted by
 * descending priority as entries are inserted. SendMessage, reached through MessageEvent.Send,
 * calls the type's ordinary listeners and then its global ones. Adding the same delegate twice for
 * one type is ignored. RemoveListener and RemoveAllListener touch only the ordinary table, so
 * global listeners stay registered.
 */
using System;
using System.Collections.Generic;
using Game.Loop;
using UnityEngine;

namespace Game.MsgEvent
{
    // 消息中心(订阅-发布模式)
    public class MessageCenter : Singleton<MessageCenter>
    {
        /// <summary>
        /// Pairs a handler with its priority. Clear nulls the handler so that a dispatch already
        /// holding this entry in its copied list skips it.
        /// </summary>
        private class ListenerInfo
        {
            public Action<MessageEvent> dispachEvent;
            public int priority;
            public void Clear()
            {
                dispachEvent = null;
                priority = -1;
            }
        }
        /// <summary>
        /// Ordinary listeners per message type; these are the only ones the remove methods affect.
        /// </summary>
        private Dictionary<string, List<ListenerInfo>> m_DicMessageEvents = new Dictionary<string, List<ListenerInfo>>();
        /// <summary>
        /// Global listeners per type. They run after the ordinary ones, and no method here removes
        /// them.
        /// </summary>
        private Dictionary<string, List<ListenerInfo>> m_DicGlobalMessageEvents = new Dictionary<string, List<ListenerInfo>>();

        public void AddListener(string messageType, Action<MessageEvent> dispachEvent, int priority = -1)
        {
            if (string.IsNullOrEmpty(messageType) || dispachEvent == null)
            {
                return;
            }
            List<ListenerInfo> listsListener = null;
            // Creates the per-type list when the first listener for that type arrives.
            if (!m_DicMessageEvents.TryGetValue(messageType, out listsListener))
            {
                listsListener = new List<ListenerInfo>();
                m_DicMessageEvents.Add(messageType, listsListener);
            }
            // Delegates compare equal when they share method and target. Re-adding one with a
            // different priority is therefore ignored, and the first priority stays.
            if (!listsListener.Exists(x => x.dispachEvent == dispachEvent))
            {
                ListenerInfo listenerInfo = new ListenerInfo();
                listenerInfo.dispachEvent = dispachEvent;
                listenerInfo.priority = priority;
                InsertSortByPriority(ref listsListener, listenerInfo);
            }
        }

        /// <summary>
        /// Same rules as AddListener, but the entry goes into the global table.
        /// </summary>
        public void AddGlobalListener(string messageType, Action<MessageEvent> dispachEvent, int priority = -1)
        {
            if (string.IsNullOrEmpty(messageType) || dispachEvent == null)
            {
                return;
            }
            List<ListenerInfo> listsListener = null;
            if (!m_DicGlobalMessageEvents.TryGetValue(messageType, out listsListener))
            {
                listsListener = new List<ListenerInfo>();
                m_DicGlobalMessageEvents.Add(messageType, listsListener);
            }
            if (!listsListener.Exists(x => x.dispachEvent == dispachEvent))
            {
                ListenerInfo listenerInfo = new ListenerInfo();
                listenerInfo.dispachEvent = dispachEvent;
                listenerInfo.priority = priority;
                InsertSortByPriority(ref listsListener, listenerInfo);
            }
        }

        public void RemoveListener(string messageType, Action<MessageEvent> dispachEvent)
        {
            if (string.IsNullOrEmpty(messageType) || dispachEvent == null)
            {
                return;
            }
            List<ListenerInfo> listsListener = null;
            if (m_DicMessageEvents.TryGetValue(messageType, out listsListener))
            {
                int index = listsListener.FindIndex(x => x.dispachEvent == dispachEvent);
                if (index != -1)
                {
                    // Nulling before removal matters: a dispatch in progress still holds this
                    // entry in its copy, and the null handler makes it skip the removed listener.
                    listsListener[index].Clear();
                    listsListener.RemoveAt(index);

                    // remove empty lists
                    if (listsListener.Count <= 0)
                    {
                        // An emptied list is dropped, so the next AddListener for this type starts
                        // a new one.
                        m_DicMessageEvents.Remove(messageType);
                    }
                }
            }
        }

        public void RemoveAllListener()
        {
            if (m_DicMessageEvents.Count > 0)
            {
                foreach (var keyPair in m_DicMessageEvents)
                {
                    foreach (var info in keyPair.Value)
                    {
                        // Each entry is cleared so that any dispatch still running skips it.
                        info.Clear();
                    }
                    keyPair.Value.Clear();
                }
                m_DicMessageEvents.Clear();
            }
        }

        public void SendMessage(MessageEvent message)
        {
            if (message == null)
            {
                return;
            }

            DoMessageDispatcher(message.type, message);
        }

        private void DoMessageDispatcher(string messageType, MessageEvent message)
        {
            // Each dispatch copies the listeners into its own pooled list, so listeners may add or
            // remove themselves, or send another message, without breaking the loop.
            List<ListenerInfo> dispatchTemp = ListPool<ListenerInfo>.Pop();
            List<ListenerInfo> eventList = null;
            // Ordinary listeners run first, in priority order; the global pass follows.
            if (m_DicMessageEvents.TryGetValue(messageType, out eventList))
            {
                dispatchTemp.Clear();
                dispatchTemp.AddRange(eventList);
                for (int i = 0; i < dispatchTemp.Count; i++)
                {
                    Action<MessageEvent> dispachEvent = dispatchTemp[i].dispachEvent;
                    if (dispachEvent != null)
                    {
                        dispachEvent(message);
                    }
                }
            }

            List<ListenerInfo> eventListGlobal = null;
            if (m_DicGlobalMessageEvents.TryGetValue(messageType, out eventListGlobal))
            {
                // Clearing the shared temporary list keeps the ordinary listeners from being
                // called a second time in the global pass.
                dispatchTemp.Clear();
                dispatchTemp.AddRange(eventListGlobal);
                for (int i = 0; i < dispatchTemp.Count; i++)
                {
                    Action<MessageEvent> dispachEvent = dispatchTemp[i].dispachEvent;
                    if (dispachEvent != null)
                    {
                        dispachEvent(message);
                    }
                }
            }
            // The temporary list goes back to the pool only after both passes have finished.
            ListPool<ListenerInfo>.Push(dispatchTemp);
        }

        /// <summary>
        /// priority越大  优先级越高
        /// </summary>
        private void InsertSortByPriority(ref List<ListenerInfo> list, ListenerInfo item)
        {
            // Because the comparison is strict, a new item lands after existing items of equal
            // priority. For example, inserting 0 into [5, 0, 0] appends it, while inserting 3
            // stops at index 1 and gives [5, 3, 0, 0]. With the default of -1, a listener goes
            // after all non-negative ones.
            bool inserted = false;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].priority < item.priority)
                {
                    list.Insert(i, item);
                    inserted = true;
                    break;
                }
            }
            if (!inserted)
            {
                list.Add(item);
            }
        }
    }
}
