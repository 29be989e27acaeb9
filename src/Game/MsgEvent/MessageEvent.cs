/*
 * Carries one message through the message center. It holds a required type string, an optional
 * sender, content and reply callback, and a string-keyed data bag created lazily. Every
 * constructor chains to the four-argument one, which rejects an empty type and copies any given
 * entries in through the indexer. Send and the static SendMsg helpers hand the message to the
 * MessageCenter singleton, which calls listeners before Send returns, so a listener may call reply
 * during the send. Implementing IEnumerable together with Add(string, object) allows
 * collection-initializer syntax to fill the bag.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Game.MsgEvent
{
    public class MessageEvent : IEnumerable<KeyValuePair<string, object>>
    {
        /// <summary>
        /// A listener can call this to pass data back to the sender; the argument defaults to null.
        /// </summary>
        public delegate void MessageReplyDelegate(object replyData = null);

        /// <summary>
        /// Stays null until a key is set, so a message without data allocates no dictionary.
        /// </summary>
        private Dictionary<string, object> m_DicDatas;

        public MessageEvent(string messageType) : this(messageType, null) { }
        public MessageEvent(string messageType, object sender) : this(messageType, sender, null) { }

        public MessageEvent(string messageType, object sender, object content) : this(messageType, sender, content, null) { }

        public MessageEvent(string messageType, object sender, object content, Dictionary<string, object> dataDic)
        {
            if (string.IsNullOrEmpty(messageType))
            {
                // Thrown before any property is assigned.
                throw new Exception("Message() : messageType should not be null !");
            }
            this.type = messageType;
            this.sender = sender;
            this.content = content;

            // Entries are copied one by one, so later adding or removing keys in the caller's
            // dictionary does not change this message.
            if (dataDic != null && dataDic.Count > 0)
            {
                foreach (var keyPair in dataDic)
                {
                    this[keyPair.Key] = keyPair.Value;
                }
            }
        }

        public string type { get; private set; }

        public object sender { get; private set; }

        public object content { get; set; }

        public MessageReplyDelegate reply { get; set; }

        public object this[string key]
        {
            get
            {
                // A null or empty key, a missing key and a stored null value all return null; use
                // ContainsKey to tell them apart.
                if (m_DicDatas != null && !string.IsNullOrEmpty(key))
                {
                    object data = null;
                    if (m_DicDatas.TryGetValue(key, out data))
                    {
                        return data;
                    }
                }
                return null;
            }
            set
            {
                // Setting with a null or empty key is silently ignored.
                if (!string.IsNullOrEmpty(key))
                {
                    if (m_DicDatas == null)
                    {
                        m_DicDatas = new Dictionary<string, object>();
                    }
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
            if (m_DicDatas != null)
                foreach (KeyValuePair<string, object> kvp in m_DicDatas)
                    yield return kvp;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // With no data this yields nothing, as the generic form does.
            if (m_DicDatas != null)
                return m_DicDatas.GetEnumerator();
            return GetEnumerator();
        }

        public void Add(string key, object value)
        {
            // Unlike Dictionary.Add, an existing key is overwritten instead of throwing.
            this[key] = value;
        }

        public void Remove(string key)
        {
            // Removing a key that is absent, null or empty does nothing.
            if (m_DicDatas != null && !string.IsNullOrEmpty(key))
            {
                if (m_DicDatas.ContainsKey(key))
                {
                    m_DicDatas.Remove(key);
                }
            }
        }

        public bool ContainsKey(string key)
        {
            if (m_DicDatas != null && !string.IsNullOrEmpty(key))
            {
                return m_DicDatas.ContainsKey(key);
            }
            return false;
        }

        public void Send()
        {
            // Listeners run synchronously on the calling thread.
            Singleton<MessageCenter>.Instance.SendMessage(this);
        }

        public static void SendMsg(string messageType)
        {
            var msg = new MessageEvent(messageType);
            msg.Send();
        }

        public static void SendMsg(string messageType, object content)
        {
            var msg = new MessageEvent(messageType);
            msg.content = content;
            msg.Send();
        }

        public static void SendMsg(string messageType, MessageReplyDelegate reply)
        {
            var msg = new MessageEvent(messageType);
            msg.reply = reply;
            msg.Send();
        }
    }
}
