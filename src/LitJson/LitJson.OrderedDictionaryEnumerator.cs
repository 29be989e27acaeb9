/*
 * Lets ordered JSON object members of string and JsonData pairs be walked through the non-generic
 * IDictionaryEnumerator interface. Every member forwards to the wrapped generic enumerator, so
 * position, MoveNext and Reset behave as that enumerator does.
 */
using System.Collections;
using System.Collections.Generic;

namespace LitJson
{
    internal class OrderedDictionaryEnumerator : IEnumerator, IDictionaryEnumerator
    {
        private IEnumerator<KeyValuePair<string, JsonData>> list_enumerator;

        public OrderedDictionaryEnumerator(IEnumerator<KeyValuePair<string, JsonData>> enumerator)
        {
            this.list_enumerator = enumerator;
        }

        public object Current
        {
            // Returns the current pair boxed as a DictionaryEntry, the shape non-generic
            // dictionary enumeration expects.
            get { return this.Entry; }
        }

        public DictionaryEntry Entry
        {
            get
            {
                KeyValuePair<string, JsonData> keyValuePair = this.list_enumerator.Current;
                return new DictionaryEntry(keyValuePair.Key, keyValuePair.Value);
            }
        }

        public object Key
        {
            get { return this.list_enumerator.Current.Key; }
        }

        public object Value
        {
            get { return this.list_enumerator.Current.Value; }
        }

        public bool MoveNext()
        {
            return this.list_enumerator.MoveNext();
        }

        public void Reset()
        {
            this.list_enumerator.Reset();
        }
    }
}
