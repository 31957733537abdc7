using System;
using System.Collections.Generic;

namespace cymeTo.Core.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// List&lt;T&gt;.ForEach for other collections (ObservableCollection, arrays, queries).
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
            {
                action(item);
            }
        }
    }
}
