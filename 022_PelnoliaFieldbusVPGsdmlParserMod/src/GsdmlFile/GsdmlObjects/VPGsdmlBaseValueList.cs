/*
 * Base for parsed GSDML value-list attributes. A derived class turns RawValue into inclusive (min,
 * max) ranges, storing a single value as a range with equal bounds. The constructor stores the raw
 * text, calls the derived Parse, then sorts the ranges by lower bound, so Ranges comes out in
 * ascending order of start.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    /// <summary>
    /// for direktly entered xml entity:
    /// SUITABLE_FOR atr: format: integer value (0..9)
    ///                   or integer value .. integer value
    ///                   or blank separeted: integer alue integer value
    /// </summary>
    public abstract class VPGsdmlBaseValueList<T> where T: IComparable<T>
    {
        protected List<Tuple<T, T>> _ranges = new List<Tuple<T, T>>();
        /// <summary>
        /// Parse runs from this base constructor before the derived constructor body, so an
        /// override may only use RawValue, _ranges and static members.
        /// </summary>
        protected VPGsdmlBaseValueList(string rawValue)
        {
            this.RawValue = rawValue;
            this.Parse();
            _ranges.Sort((tuple1, tuple2) => tuple1.Item1.CompareTo(tuple2.Item1));
        }

        protected abstract void Parse();

        public IEnumerable<Tuple<T,T>> Ranges => this._ranges;

        public T Minimum
        {
            get
            {
                // Returns 0 (the default) for an empty list or when any range is reversed. For
                // ranges (1,1), (3,5), (8,8), Minimum is 1 and Maximum is 8.
                if (!_ranges.Any() || (!IsValid))
                    return default(T);

                return _ranges.Select(tuple => tuple.Item1).Min();
            }
        }

        public T Maximum
        {
            get
            {
                if (!_ranges.Any() || (!IsValid))
                    return default(T);

                return _ranges.Select(tuple => tuple.Item2).Max();
            }
        }

        /// <summary>
        /// public methods and properties
        /// </summary>
        public string RawValue { get; private set; }

        public bool IsValid => Validate();

        protected virtual bool Validate()
        {
            if (_ranges.Any())
            {
                // A single reversed range such as (5,3) makes the whole list invalid, and an empty
                // list is invalid too.
                return (_ranges.All(tuple => tuple.Item1.CompareTo(tuple.Item2) <= 0));
            }

            return false;
        }
    }
}
