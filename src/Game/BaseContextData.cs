/*
 * Holds a named unit of context: an optional name and data object, plus two string-keyed maps, one
 * of values and one of parameterless callbacks, each created only on its first valid write. Every
 * value write goes through the indexer, including Add and the constructor's dictionary seeding, so
 * a repeated key overwrites instead of throwing, and null or empty keys are dropped. Lookups on a
 * missing key, a null or empty key, or a map not yet created return null or false instead of
 * throwing. Enumeration walks only the value map, never the callbacks.
 */
using System.Collections;
using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// As a unit of context, to pass extra data.
    /// </summary>
    public abstract class BaseContextData : IEnumerable<KeyValuePair<string, object>>
    {
        /// <summary>
        /// Stays null until the first write with a non-empty key, which is why every reader checks
        /// it first.
        /// </summary>
        private Dictionary<string, object> m_DicDatas = null;
        /// <summary>
        /// Callback map, kept apart from the value map and likewise created on the first valid
        /// AddAction.
        /// </summary>
        private Dictionary<string, System.Action> m_DicActions = null;

        public BaseContextData() : this(null) { }
        public BaseContextData(string dataName) : this(dataName, null) { }
        public BaseContextData(string dataName, object data) : this(dataName, data, null) { }
        /// <summary>
        /// All the shorter constructors end here; dataDic entries are copied one by one through the
        /// indexer, so an entry with an empty key is skipped.
        /// </summary>
        public BaseContextData(string dataName, object data, Dictionary<string, object> dataDic)
        {
            this.name = dataName;
            this.data = data;

            if (dataDic != null && dataDic.Count > 0)
            {
                foreach (var dataPair in dataDic)
                {
                    this[dataPair.Key] = dataPair.Value;
                }
            }
        }

        #region Properties
        public string name { get; private set; }

        public object data { get; set; }

        /// <summary>
        /// 获取或设置键值对数据(Key-Value)。请注意特性的是，如果字典中存在该key的数据，则覆盖之；反之则添加这个数据。
        /// </summary>
        public object this[string key]
        {
            get
            {
                // Null or empty keys and a map never written to both fall through to null, so a
                // stored null and a missing key look the same; ContainsKey tells them apart.
                if (m_DicDatas != null && !string.IsNullOrEmpty(key))
                {
                    object value = null;
                    if (m_DicDatas.TryGetValue(key, out value))
                    {
                        return value;
                    }
                }

                return null;
            }

            set
            {
                // A null or empty key makes the set a no-op, so such a key never reaches
                // Dictionary, which would throw on a null key.
                if (!string.IsNullOrEmpty(key))
                {
                    if (m_DicDatas == null)
                    {
                        m_DicDatas = new Dictionary<string, object>();
                    }

                    // Avoids the exception Add throws on a duplicate key; setting "hp" to 10 and
                    // then to 20 leaves one entry holding 20.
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
        #endregion

        #region IEnumerable<T>
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            // Returning early lets an empty context enumerate as empty without touching the null
            // map.
            if (m_DicDatas == null)
            {
                yield break;
            }

            foreach (KeyValuePair<string, object> kvp in m_DicDatas)
            {
                yield return kvp;
            }
        }
        #endregion

        #region IEnumerable
        IEnumerator IEnumerable.GetEnumerator()
        {
            if (m_DicDatas == null)
            {
                // Like the generic enumerator, nothing stored yet enumerates as empty.
                return GetEnumerator();
            }

            return m_DicDatas.GetEnumerator();
        }
        #endregion

        /// <summary>
        /// 添加数据
        /// </summary>
        public void Add(string key, object value)
        {
            this[key] = value;
        }

        /// <summary>
        /// 移除数据
        /// </summary>
        public void Remove(string key)
        {
            // Removing a missing or empty key, or removing from a context with no values, does
            // nothing.
            if (m_DicDatas != null
                   && !string.IsNullOrEmpty(key)
                   && m_DicDatas.ContainsKey(key))
            {
                m_DicDatas.Remove(key);
            }
        }

        /// <summary>
        /// 键值是否存在
        /// </summary>
        public bool ContainsKey(string key)
        {
            if (m_DicDatas != null
                   && !string.IsNullOrEmpty(key))
            {
                return m_DicDatas.ContainsKey(key);
            }

            return false;
        }

        /// <summary>
        /// 添加操作（Action回调）
        /// </summary>
        /// <param name="key">为这个Action定义一个key</param>
        public void AddAction(string key, System.Action action)
        {
            // Null actions and empty keys are ignored; an existing key is replaced, not chained,
            // so only the last action per key is kept.
            if (!string.IsNullOrEmpty(key) && action != null)
            {
                if (m_DicActions == null)
                {
                    m_DicActions = new Dictionary<string, System.Action>();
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

        /// <summary>
        /// 移除操作（Action回调）
        /// </summary>
        public void RemoveAction(string key)
        {
            if (m_DicActions != null
                   && !string.IsNullOrEmpty(key)
                   && m_DicActions.ContainsKey(key))
            {
                m_DicActions.Remove(key);
            }
        }

        /// <summary>
        /// 操作（Action回调）键值是否存在
        /// </summary>
        public bool ContainsActionKey(string key)
        {
            if (m_DicActions != null && !string.IsNullOrEmpty(key))
            {
                return m_DicActions.ContainsKey(key);
            }

            return false;
        }

        /// <summary>
        /// 获取指定的action
        /// </summary>
        public System.Action GetAction(string key)
        {
            if (m_DicActions != null && !string.IsNullOrEmpty(key))
            {
                System.Action action = null;
                // Returns the stored delegate without invoking it; callers run it themselves.
                if (m_DicActions.TryGetValue(key, out action))
                {
                    return action;
                }
            }

            return null;
        }
    }
}
