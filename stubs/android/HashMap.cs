// Stand-in for the Java class java.util.HashMap: put, and the entries to read.
using System.Collections.Generic;

namespace java.util
{
    public class HashMap
    {
        public readonly Dictionary<object, object> entries = new Dictionary<object, object>();

        /// <summary>Sets the key's value; answers the value it had before (null when none).</summary>
        public object put(object key, object value)
        {
            entries.TryGetValue(key, out object old);
            entries[key] = value;
            return old;
        }
    }
}
