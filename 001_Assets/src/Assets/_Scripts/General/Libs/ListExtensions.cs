using System.Collections.Generic;

namespace ne_util
{
    /// <summary>
    /// List helpers of the ne_util library.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// The first entry, or the default value if the list is null or empty.
        /// </summary>
        public static T first<T>(this IList<T> list)
        {
            return list == null || list.Count == 0 ? default(T) : list[0];
        }
    }
}
