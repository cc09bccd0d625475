/*
 * Walks any sequence once and passes each element with its zero-based position, counting from 0,
 * to the supplied callback.
 */
using System;
using System.Collections.Generic;


namespace CalriRo.CrossCutting
{
    public static class Extensions
    {
        public static void ForEachWithIndex<T>(this IEnumerable<T> enumerable, Action<T, int> handler)
        {
            int idx = 0;
            foreach (var item in enumerable)
            {
                handler(item, idx++);
            }
        }
    }
}
