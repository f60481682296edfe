using System;
using System.Globalization;

namespace Pelnolia.S7System.S7Datatype.Base
{
    /// <summary>
    /// Base of the one-bit S7 data types: "TRUE"/"FALSE" or 1/0.
    /// </summary>
    internal class S7OneBool : S7DataTypeBaseDefinition
    {
        internal S7OneBool(string tag) : base(tag) { }

        public override double MinValue { get { return 0; } }

        public override double MaxValue { get { return 1; } }

        public override double RawToDouble(string value)
        {
            bool flag;
            // bool.TryParse takes "true" and "false" in any letter case and ignores the
            // surrounding blanks.
            if (bool.TryParse(value?.Trim(), out flag))
            {
                return flag ? 1 : 0;
            }
            double number;
            // Only a number equal to 1 counts as true; "2", "0.5", null or unparsable text all
            // give 0.
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) && Math.Abs(number - 1) < double.Epsilon ? 1 : 0;
        }
    }
}
