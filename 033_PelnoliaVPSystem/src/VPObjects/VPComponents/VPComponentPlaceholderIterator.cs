/*
 * Selects a run of placeholders from racks flattened in order. The run starts at the one matching
 * a given rack and slot, optionally stops before another, and keeps only those passing a filter.
 * The selection is built once in the constructor and stored as a list, and the item methods pair
 * it positionally with item sequences.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelnolia.VPSystem.VPObjects.VPComponents
{
    public class VPComponentPlaceholderIterator
    {
        private readonly IEnumerable<IVPComponentPlaceholder> _placeholders;

        public VPComponentPlaceholderIterator(IEnumerable<IEnumerable<IVPComponentPlaceholder>> placeholders, IVPComponentPlaceholder fromPlaceholder, Func<IVPComponentPlaceholder, bool> predicate)
            : this(placeholders, fromPlaceholder, null, predicate)
        {
        }

        public VPComponentPlaceholderIterator(IEnumerable<IEnumerable<IVPComponentPlaceholder>> placeholders, IVPComponentPlaceholder fromPlaceholder, IVPComponentPlaceholder toPlaceholder, Func<IVPComponentPlaceholder, bool> predicate)
        {
            // SkipWhile drops entries until both rack and slot equal the start placeholder, which
            // is itself kept. If nothing matches, the result is empty.
            var allPlaceholders =
                placeholders.SelectMany(rack => rack).SkipWhile(
                    placeholder =>
                        placeholder.RackNumber != fromPlaceholder.RackNumber ||
                        placeholder.SlotNumber != fromPlaceholder.SlotNumber);

            if (toPlaceholder != null)
            {
                // TakeWhile stops before the end placeholder, so it is excluded. For example,
                // start slot 2 and end slot 5 in one rack give slots 2, 3 and 4.
                allPlaceholders = allPlaceholders.TakeWhile(
                    placeholder =>
                        placeholder.RackNumber != toPlaceholder.RackNumber ||
                        placeholder.SlotNumber != toPlaceholder.SlotNumber);
            }

            // The filter is applied after the range is cut, so placeholders it rejects still act
            // as range bounds.
            _placeholders = allPlaceholders.Where(predicate).ToList();
        }

        public IEnumerable<IVPComponentPlaceholder> GetPlaceholders()
        {
            return _placeholders;
        }

        public bool DoesItemListMatches<T>(IEnumerable<T> items, Func<IVPComponentPlaceholder, T, bool> matchPredicate)
        {
            var itemCount = items.Count();
            // More items than placeholders fails at once. With 2 items and 5 placeholders, only
            // the first 2 placeholders are compared.
            if (itemCount > _placeholders.Count()) return false;
            // The non-short-circuit & with seed true evaluates every pair, and an empty item list
            // returns true.
            return _placeholders.Take(itemCount).Zip(items, matchPredicate).Aggregate(true, (acc, matchResult) => acc & matchResult);
        }

        public void ActOnItemPlaceholderPairs<T>(IEnumerable<T> items, Action<IVPComponentPlaceholder, T> action)
        {
            var itemCount = items.Count();
            // The Take limits the pairs to itemCount, and Zip stops at the shorter sequence. With
            // more items than placeholders, the extra items get no action.
            foreach (var element in _placeholders.Take(itemCount).Zip(items, (placeholder, item) => new { placeholder, item }))
            {
                action(element.placeholder, element.item);
            }
        }
    }
}
