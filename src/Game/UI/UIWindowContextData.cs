/*
 * Bundles what is handed to a UI window: an optional name, one main data object, and two lazily
 * created string-keyed tables, one of values and one of callbacks. Every constructor chains into
 * the four-argument one, which copies a given dictionary in through the indexer. Both tables
 * ignore null or empty keys, treat a table that was never created as empty, and overwrite the old
 * entry when a key repeats.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Game.UI
{
    /// <summary>
    /// 窗口的对象数据
    /// </summary>
    public class UIWindowContextData : IEnumerable<KeyValuePair<string, object>>
    {
        public UIWindowContextData() : this(null)
        {
        }
        public UIWindowContextData(string dataName) : this(dataName, null)
        {
        }
        public UIWindowContextData(string dataName, object data) : this(dataName, data, null)
        {
        }
        /// <summary>
        /// Copies dataDic entry by entry rather than keeping the reference, so later changes to the
        /// caller's dictionary do not show here; an empty-string key in it is dropped by the
        /// indexer.
        /// </summary>
        public UIWindowContextData(string dataName, object data, Dictionary<string, object> dataDic)
        {
            name = dataName;
            this.data = data;
            if (dataDic != null && dataDic.Count > 0)
            {
                foreach (var kvp in dataDic)
                {
                    this[kvp.Key] = kvp.Value;
                }
            }
        }

        // Key/Value 数据对象集合
        Dictionary<string, object> m_DicDatas;
        /// <summary>
        /// Stays null until the first AddAction call with a valid key and action, which is why
        /// every action method checks it for null first.
        /// </summary>
        Dictionary<string, Action> m_DicActions;

        #region IEnumerator接口
        /// <summary>
        /// 数据名称
        /// </summary>
        public string name { get; private set; }

        /// <summary>
        /// 数据
        /// </summary>
        public object data { get; set; }

        /// <summary>
        /// KeyValue数据存储
        /// </summary>
        public object this[string key]
        {
            // Returns null both for a missing key and for a key stored with a null value;
            // ContainsKey tells the two apart.
            get
            {
                if (m_DicDatas != null && !string.IsNullOrEmpty(key))
                {
                    object ret = null;
                    if (m_DicDatas.TryGetValue(key, out ret))
                    {
                        return ret;
                    }
                }
                return null;
            }
            set
            {
                if (!string.IsNullOrEmpty(key))
                {
                    // Created on the first valid write only, so a context that never stores values
                    // allocates no dictionary.
                    if (m_DicDatas == null)
                    {
                        m_DicDatas = new Dictionary<string, object>();
                    }
                    // Checking first makes a repeated key replace its value instead of throwing as
                    // Dictionary.Add would.
                    if (m_DicDatas.ContainsKey(key))
                    {
                        m_DicDatas[key] = value;
                    }
                    else
                    {
                        m_DicDatas.Add(key, value);
                    }
                }
            }
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            // Yields nothing while no value has been stored; the actions table is never part of
            // the enumeration.
            if (m_DicDatas == null) yield break;
            foreach (KeyValuePair<string, object> kvp in m_DicDatas)
            {
                yield return kvp;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // With no table this falls back to the generic iterator, which yields nothing;
            // otherwise the dictionary's own enumerator gives the same pairs.
            if (m_DicDatas == null) return GetEnumerator();
            return m_DicDatas.GetEnumerator();
        }
        #endregion

        /// <summary>
        /// 添加KeyValue键值对
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Add(string key, object value)
        {
            // Going through the indexer means a duplicate key overwrites and a null or empty key
            // is ignored; with IEnumerable this also enables collection-initializer syntax.
            this[key] = value;
        }

        /// <summary>
        /// 删除KeyValue键值对
        /// </summary>
        /// <param name="key"></param>
        public void Remove(string key)
        {
            // Removing an absent key, or any key before values exist, is a no-op.
            if (m_DicDatas != null && !string.IsNullOrEmpty(key) && m_DicDatas.ContainsKey(key))
            {
                m_DicDatas.Remove(key);
            }
        }

        /// <summary>
        /// 是否存在KeyValue键值对
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool ContainsKey(string key)
        {
            if (m_DicDatas != null && !string.IsNullOrEmpty(key))
            {
                return m_DicDatas.ContainsKey(key);
            }
            return false;
        }

        public void AddAction(string key, Action action)
        {
            // A null action is ignored rather than stored, so passing null cannot clear a key;
            // RemoveAction does that.
            if (!string.IsNullOrEmpty(key) && action != null)
            {
                if (m_DicActions == null)
                {
                    m_DicActions = new Dictionary<string, Action>();
                }
                if (m_DicActions.ContainsKey(key))
                {
                    m_DicActions[key] = action;
                }
                else
                {
                    m_DicActions.Add(key, action);
                }
            }
        }

        public void RemoveAction(string key)
        {
            if (m_DicActions != null && !string.IsNullOrEmpty(key) && m_DicActions.ContainsKey(key))
            {
                m_DicActions.Remove(key);
            }
        }

        public bool ContainsActionKey(string key)
        {
            if (m_DicActions != null && !string.IsNullOrEmpty(key))
            {
                return m_DicActions.ContainsKey(key);
            }
            return false;
        }

        /// <summary>
        /// Returns null for an unknown key, so callers must check the result before invoking it.
        /// </summary>
        public Action GetAction(string key)
        {
            if (m_DicActions != null && !string.IsNullOrEmpty(key))
            {
                Action ret = null;
                if (m_DicActions.TryGetValue(key, out ret))
                {
                    return ret;
                }
            }
            return null;
        }
    }

}
