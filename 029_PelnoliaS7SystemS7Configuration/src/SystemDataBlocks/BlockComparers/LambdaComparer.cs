using System;
using System.Collections.Generic;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockComparers
{
    /// <summary>
    /// Equality comparer from a function, for SequenceEqual over parsed block entries. The hash
    /// code is the same for all items, so every pair goes to the function.
    /// </summary>
    internal class LambdaComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> _equals;

        public LambdaComparer(Func<T, T, bool> equals)
        {
            _equals = equals;
        }

        public bool Equals(T x, T y)
        {
            return _equals(x, y);
        }

        public int GetHashCode(T obj)
        {
            return 0;
        }
    }
}
