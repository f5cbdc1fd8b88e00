using System.Collections.Generic;
using System.Reflection;

namespace Bramevex.Util
{
    /// <summary>
    /// A dictionary that keeps its keys in insertion order (_Keys).
    /// </summary>
    public class XDictionary<TKey, TValue>
    {
        public readonly List<TKey> _Keys = new List<TKey>();
        private readonly Dictionary<TKey, TValue> values = new Dictionary<TKey, TValue>();

        public int Count { get { return _Keys.Count; } }

        public TValue this[TKey key]
        {
            get { return values[key]; }
            set
            {
                if (!values.ContainsKey(key))
                {
                    _Keys.Add(key);
                }
                values[key] = value;
            }
        }

        /// <summary>
        /// The public properties of T, name to value, in the order GetProperties gives them.
        /// </summary>
        public static XDictionary<string, object> GetNamedParams<T>(T target)
        {
            var result = new XDictionary<string, object>();
            foreach (PropertyInfo property in typeof(T).GetProperties())
            {
                result[property.Name] = property.GetValue(target);
            }
            return result;
        }
    }
}
