/*
 * Null-or-empty checks as extension methods: strings use string.IsNullOrEmpty, and collections
 * count as empty when null or of Count zero.
 */
using System.Collections.Generic;

namespace cyreno.Unity.Infrastructure.Extensions
{
    public static class CommonExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
        {
            return collection == null || collection.Count == 0;
        }
    }
}
