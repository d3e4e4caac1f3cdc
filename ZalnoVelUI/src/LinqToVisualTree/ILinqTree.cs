/*
 * Declares a tree node abstraction that exposes its children and its parent.
 */
using System.Collections.Generic;

namespace LinqToVisualTree
{
    public interface ILinqTree<T>
    {
        IEnumerable<T> Children();

        T Parent { get; }
    }
}
