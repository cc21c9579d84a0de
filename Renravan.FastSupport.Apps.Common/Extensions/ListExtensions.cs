/*
 * Adds AddRange to any IList. A List uses its own bulk AddRange, while other lists receive the
 * items one Add at a time in enumeration order. A null list or null items throws
 * ArgumentNullException before anything is added.
 */
using System;
using System.Collections.Generic;

namespace Renravan.FastSupport.Apps.Common.Extensions
{
    public static class ListExtensions
    {
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            if (list == null) throw new ArgumentNullException(nameof(list));
            if (items == null) throw new ArgumentNullException(nameof(items));

            if (list is List<T>) ((List<T>)list).AddRange(items);
            else
            {
                foreach (var item in items) list.Add(item);
            }
        }
    }
}
