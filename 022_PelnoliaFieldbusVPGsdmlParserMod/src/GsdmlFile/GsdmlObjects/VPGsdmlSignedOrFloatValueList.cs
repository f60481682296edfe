/*
 * Parses a value-list attribute of signed or floating-point numbers into ranges of double. It
 * accepts single values and min..max pairs separated by single spaces, each number with an
 * optional decimal fraction and exponent. One regular expression separates the first item from the
 * repeated following items. Repeated groups keep every capture, and Parse turns each capture into
 * a range; the base class then sorts them.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    /// <summary>
    /// for direktly entered xml entity:
    /// SUITABLE_FOR atr: format: integer value (0..9)
    ///                   or integer value .. integer value
    ///                   or blank separeted: integer alue integer value
    /// </summary>
    public class VPGsdmlSignedOrFloatValueList : VPGsdmlBaseValueList<double>
    {
        /// <summary>
        /// Group 3 and group 6 are the bounds of a first-item range, and group 9 is a first single
        /// value. Groups 14 and 17 are the bounds of each later range, and group 20 is each later
        /// single value with its leading space. The remaining inner groups only hold fractions and
        /// exponents.
        /// </summary>
        private static readonly Regex _regex = new Regex(@"(((-?\d+(\.\d+)?([eE]-?\d+)?)\.\.(-?\d+(\.\d+)?([eE]-?\d+)?))|(-?\d+(\.\d+)?([eE]-?\d+)?))(( (-?\d+(\.\d+)?([eE]-?\d+)?)\.\.(-?\d+(\.\d+)?([eE]-?\d+)?))|( -?\d+(\.\d+)?([eE]-?\d+)?))*");

        public VPGsdmlSignedOrFloatValueList(string rawValue)
            : base(rawValue)
        {

        }

        protected override void Parse()
        {
            if (string.IsNullOrEmpty(this.RawValue))
                return;

            // Match is not anchored: it uses the first match in the text, and anything after the
            // matched part is ignored. An empty or null RawValue leaves no ranges, which makes the
            // list invalid.
            Match match = _regex.Match(this.RawValue);
            if (match.Success)
            {
                //single value
                if (match.Groups[9].Success)
                {
                    // The invariant culture makes '.' the decimal separator whatever the current
                    // culture. The default float style accepts the leading space captured by group
                    // 20.
                    var newValue = double.Parse(match.Groups[9].Value, CultureInfo.InvariantCulture.NumberFormat);
                    _ranges.Add(Tuple.Create(newValue,newValue));
                }
                
                // Single values are added before ranges; the final order comes from the base sort.
                // For "-1.5 0..2e1 3" the ranges added are (-1.5,-1.5), (3,3), (0,20), which sort
                // to (-1.5,-1.5), (0,20), (3,3).
                if (match.Groups[20].Success)
                {
                    foreach (var singleValue in match.Groups[20].Captures.Cast<Capture>())
                    {
                        var newValue = double.Parse(singleValue.Value, CultureInfo.InvariantCulture.NumberFormat);
                        _ranges.Add(Tuple.Create(newValue, newValue));
                    }
                }

                //range
                if (match.Groups[3].Success && match.Groups[6].Success)
                {
                    var min = double.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture.NumberFormat);
                    var max = double.Parse(match.Groups[6].Value, CultureInfo.InvariantCulture.NumberFormat);
                    _ranges.Add(Tuple.Create(min, max));
                }

                if (match.Groups[14].Success && match.Groups[17].Success)
                {
                    // Each later range captures both its bounds in the same repetition, so the two
                    // capture lists have equal length and Zip pairs them in order.
                    var minStrings = match.Groups[14].Captures.Cast<Capture>().Select(c => c.Value);
                    var maxStrings = match.Groups[17].Captures.Cast<Capture>().Select(c => c.Value);
                    var tuples = minStrings.Zip(maxStrings, (minString, maxString) =>
                        Tuple.Create(double.Parse(minString, CultureInfo.InvariantCulture.NumberFormat),
                            double.Parse(maxString, CultureInfo.InvariantCulture.NumberFormat)));
                    foreach (var tuple in tuples)
                    {
                        _ranges.Add(tuple);
                    }
                }
            }
            
        }
    }
}
