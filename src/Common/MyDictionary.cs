/*
 * A Dictionary marked serializable; the protected constructor lets binary deserialization rebuild
 * it through the base class.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lanravia
{
    /// <summary>
    /// 可序列化的字典
    /// </summary>
    [Serializable]
    public class MyDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public MyDictionary() { }

        protected MyDictionary(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
