// Working replacement of the BRIRENEX.Common (also known as TMS.Common) library, written from the
// callers: the extension methods the game calls.
using System.Collections.Generic;
using UnityEngine;

namespace BRIRENEX.Common.Extensions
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

        /// <summary>
        /// Destroys the GameObject the engine's way (at the end of the frame).
        /// </summary>
        public static void Destroy(this GameObject gameObject)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}
