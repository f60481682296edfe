using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Pelnolia.VPSystem.VPManagement.SettingsManagement
{
    /// <summary>
    /// Typed accessors over the string Value. Each setter writes invariant-culture text and sets
    /// Type to match, so ProvideValue parses it back to the same type.
    /// </summary>
    public class VPViewContainerSetting : VPSetting
    {
        #region Public Fields

        /// <summary>
        /// Gets or sets the current value as double value of the view property.
        /// </summary>
        /// <value>
        /// The  value as double value of the view property.
        /// </value>
        [XmlIgnore]
        public double ValueAsDouble
        {
            get
            {
                // Gives 0 when Type is not Double or the text does not parse.
                if (this.ProvideValue() is double value)
                {
                    return value;
                }

                return 0.0D;
            }
            set
            {
                Value = value.ToString(CultureInfo.InvariantCulture);
                Type = System.TypeCode.Double;
            }
        }

        /// <summary>
        /// Gets or sets the current value as long value of the view property.
        /// </summary>
        /// <value>
        /// The  value as long value of the view property.
        /// </value>
        [XmlIgnore]
        public long ValueAsLong
        {
            get
            {
                // Gives 0 when Type is not Int64 or the text does not parse.
                if (this.ProvideValue() is long value)
                {
                    return value;
                }

                return 0;
            }
            set
            {
                Value = value.ToString(CultureInfo.InvariantCulture);
                Type = System.TypeCode.Int64;
            }
        }

        /// <summary>
        /// Gets or sets the current value to indicate a boolean value of the view property.
        /// </summary>
        /// <value>
        /// The  value as boolean value of the view property.
        /// </value>
        [XmlIgnore]
        public bool ValueAsBool
        {
            get
            {
                if (this.ProvideValue() is bool value)
                {
                    return value;
                }

                return false;
            }
            set
            {
                // Writes "True" or "False", which bool.TryParse reads back.
                Value = value.ToString(CultureInfo.InvariantCulture);
                Type = System.TypeCode.Boolean;
            }
        }

        #endregion
    }
}
