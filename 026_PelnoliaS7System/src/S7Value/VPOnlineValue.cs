using System;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.S7Value.Interface;

namespace Pelnolia.S7System.S7Value
{
    /// <summary>
    /// Class VPOnlineValue.
    /// </summary>
    public class VPOnlineValue
    {
        #region Properties

        /// <summary>
        /// Gets the value as IVPS7VariableValue.
        /// </summary>
        /// <value>The value.</value>
        public IVPS7VariableValue Value { get; }

        /// <summary>
        /// Gets the time stamp.
        /// </summary>
        /// <value>The time stamp.</value>
        public DateTime TimeStamp { get; }

        /// <summary>
        /// Gets the Tag.
        /// </summary>
        /// <value>The Tag of Value.</value>
        public object Tag { get; }

        /// <summary>
        /// Gets the value as string format.
        /// </summary>
        /// <value>The value as string.</value>
        public string ValueAsString { get; private set; }

        /// <summary>
        /// Gets the label: the time stamp in format ss.fff
        /// </summary>
        /// <value>The label.</value>
        public string Label => TimeStamp.ToString("ss.fff");

        /// <summary>
        /// Gets the value as double (far beyond than int.MaxValue).
        /// </summary>
        /// <value>The value as double.</value>
        public double ValueAsDouble { get; }

        /// <summary>
        /// Returns the formatted time stamp.
        /// </summary>
        /// <value>The formatted time stamp.</value>
        public string FormatedTimeStamp => TimeStamp.ToString("hh:mm:ss.fff");

        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <value>The content.</value>
        public object Content { get;}

        /// <summary>
        /// Gets or sets the online error code.
        /// </summary>
        /// <value>The online error code.</value>
        public byte OnlineErrorCode { get; set; }
        #endregion // Properties

        /// <summary>
        /// Initializes a new instance of the <see cref="VPOnlineValue" /> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="tag">The tag.</param>
        public VPOnlineValue(IVPS7VariableValue value, object tag = null)
        {
            // Valitatation stage #1
            if (value == null) return;
            // A null value leaves every property at its default, with ValueAsDouble at zero and
            // ValueAsString null.
            Value = value;
            Content = value.Value;
            // The stamp is local time at construction, and Label and FormatedTimeStamp both format
            // it.
            TimeStamp = DateTime.Now;
            Tag = tag;

            // Content must be set before this call, since the numeric conversion reads it.
            ValueAsDouble = GetDoubleValue();
            ValueAsString = Value?.ValueAsDisplayFormat ?? string.Empty;
        }

        /// <summary>
        /// Gets the value as format.
        /// </summary>
        /// <returns>System.String.</returns>
        public string GetValue(bool isExpertMode)
        {
            // Without a value, the stored display string is returned regardless of expert mode.
            return Value?.GetValueAsSpecificFormat(isExpertMode) ?? ValueAsString;
        }

		/// <summary>
		/// Refreshes ValueAsString from the current value.
		/// </summary>
		public void RefreshCurrentValue()
		{
			// Only the display string is refreshed; ValueAsDouble, Content and TimeStamp keep the
			// values taken when the instance was built.
			ValueAsString = Value?.ValueAsDisplayFormat ?? string.Empty;
		}

		/// <summary>
		/// Returns a <see cref="string" /> that represents this instance.
		/// </summary>
		/// <returns>A <see cref="string" /> that represents this instance.</returns>
		public override string ToString()
        {
            return ValueAsString;
        }

        /// <summary>
        /// Turns the captured content into a number for charts; any data type not listed below
        /// gives zero.
        /// </summary>
        internal double GetDoubleValue()
        {
            var retVal = 0.0;
            if (Content == null) return retVal;

            switch (Value.S7DataTypeSubstituation)
            {
                case S7DataTypeBaseDefinition.EVPS7DataTypes.BOOL:
                    // Content holding a "#" prefix, such as a typed literal, is left at zero
                    // rather than passed to the conversion.
                    if (Content.ToString().LastIndexOf("#", StringComparison.Ordinal) < 0)
                    {
                        retVal = Math.Abs(Convert.ToDouble(Content));
                    }
                    break;

                case S7DataTypeBaseDefinition.EVPS7DataTypes.DATE:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.DATE_AND_TIME:
                    // Dates are charted by day of year, so the year is dropped and 31 Dec and 1
                    // Jan are far apart.
                    retVal = Convert.ToDouble(((DateTime)Content).DayOfYear);
                    break;

                case S7DataTypeBaseDefinition.EVPS7DataTypes.TIME_OF_DAY:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.TIME:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.S5TIME:
                    // All time types are charted in milliseconds, so 1.5 s gives 1500.
                    retVal = Convert.ToDouble(((TimeSpan)(Content)).TotalMilliseconds);
                    break;

                case S7DataTypeBaseDefinition.EVPS7DataTypes.CHAR:
                    // ReSharper disable once EmptyGeneralCatchClause
                    try
                    {
                        // A char is charted by its code, so 'A' gives 65; a content that is not a
                        // char leaves zero.
                        retVal = Convert.ToDouble(Convert.ToInt32((char) Content));
                    }
                    catch (System.Exception)
                    {
                        //ignored
                    }
                    break;

                case S7DataTypeBaseDefinition.EVPS7DataTypes.STRING:
                    //is not displayable as numeric value
                    retVal = Convert.ToDouble(Content.GetHashCode());
                    break;

                case S7DataTypeBaseDefinition.EVPS7DataTypes.BYTE:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.WORD:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.DWORD:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.INT:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.DINT:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.REAL:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.TIMER:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.COUNTER:
                    // Numeric types go through their text and the current culture's parse; text
                    // that fails to parse leaves zero.
                    if (double.TryParse(Content.ToString(), out double resultVal))
                    {
                        retVal = resultVal;
                    }
                    break;

            }
            return retVal;
        }
    }
}
