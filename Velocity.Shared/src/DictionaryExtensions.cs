using System.Collections.Generic;

namespace Velocity.Shared
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// The value under the key if it is a string; null when the key is absent.
        /// </summary>
        public static string GetStringOrNull(this IDictionary<string, object> dictionary, string key)
        {
            object value;
            return dictionary.TryGetValue(key, out value) ? value as string : null;
        }
    }
}
