/*
 * Adds IsNullOrEmpty for any sequence: true when it is null or has no elements.
 */
using System.Collections.Generic;
using System.Linq;

namespace myPortalSmartAddin.Helpers
{
    internal static class EnumerableExtensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }
    }
}
