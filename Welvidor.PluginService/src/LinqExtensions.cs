/*
 * Flattens a tree into a lazy depth-first, pre-order sequence.
 */
using System;
using System.Collections.Generic;

namespace Welvidor.PluginService
{
    public static class LinqExtensions
    {
        public static IEnumerable<T> GetDescendants<T>(
           this IEnumerable<T> source, Func<T, IEnumerable<T>> DescendBy)
        {
            foreach (T value in source)
            {
                yield return value;

                IEnumerable<T> children = DescendBy(value);
                if (children != null)
                {
                    // Each node is yielded before its subtree, and a null child set ends that
                    // branch; for roots A and B, where A has child C, the output is A, C, B.
                    foreach (T child in DescendBy(value).GetDescendants(DescendBy))
                    {
                        yield return child;
                    }
                }
            }
        }
    }
}
