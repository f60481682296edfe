/*
 * Parses a value-list attribute of unsigned integers, as used for slot lists, into ranges of
 * ulong. It accepts single values and min..max pairs separated by single spaces. One regular
 * expression separates the first item from the repeated following items, whose groups keep every
 * capture. Parse adds single values first, then ranges, and the base class sorts them by lower
 * bound.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    /// <summary>
    /// for direktly entered xml entity:
    /// SUITABLE_FOR atr: format: integer value (0..9)
    ///                   or integer value .. integer value
    ///                   or blank separeted: integer alue integer value
    /// </summary>
    public class VPGsdmlValueList : VPGsdmlBaseValueList<ulong>
    {
        /// <summary>
        /// Groups 3 and 4 are the bounds of a first-item range, and group 5 is a first single
        /// value. Groups 8 and 9 are the bounds of each later range, and group 10 is each later
        /// single value with its leading space.
        /// </summary>
        private static readonly Regex _regex = new Regex(@"(((\d+)\.\.(\d+))|(\d+))(( (\d+)\.\.(\d+))|( \d+))*");

        public VPGsdmlValueList(string rawValue)
            : base(rawValue)
        {
            
        }

        protected override void Parse()
        {
            if (string.IsNullOrEmpty(this.RawValue))
                return;

            // Match is not anchored: the first match in the text is used and anything after it is
            // ignored. An empty or null RawValue leaves no ranges, so the list is invalid and
            // Minimum returns 0.
            Match match = _regex.Match(this.RawValue);
            if (match.Success)
            {
                //single value
                if (match.Groups[5].Success)
                {
                    // ulong.Parse throws OverflowException for a number above ulong.MaxValue and
                    // accepts the leading space captured by group 10.
                    var newValue = ulong.Parse(match.Groups[5].Value);
                    _ranges.Add(Tuple.Create(newValue,newValue));
                }
                
                if (match.Groups[10].Success)
                {
                    foreach (var singleValue in match.Groups[10].Captures.Cast<Capture>())
                    {
                        var newValue = ulong.Parse(singleValue.Value);
                        _ranges.Add(Tuple.Create(newValue, newValue));
                    }
                }

                //range
                if (match.Groups[3].Success && match.Groups[4].Success)
                {
                    var min = ulong.Parse(match.Groups[3].Value);
                    var max = ulong.Parse(match.Groups[4].Value);
                    _ranges.Add(Tuple.Create(min, max));
                }

                if (match.Groups[8].Success && match.Groups[9].Success)
                {
                    var minStrings = match.Groups[8].Captures.Cast<Capture>().Select(c => c.Value);
                    var maxStrings = match.Groups[9].Captures.Cast<Capture>().Select(c => c.Value);
                    // Each later range captures both its bounds in the same repetition, so Zip
                    // pairs the minimum and maximum strings one to one in order.
                    var tuples = minStrings.Zip(maxStrings, (minString, maxString) => Tuple.Create(ulong.Parse(minString), ulong.Parse(maxString)));
                    foreach (var tuple in tuples)
                    {
                        _ranges.Add(tuple);
                    }
                }
            }
            
        }
    }
}
