using System;
using System.Globalization;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Pelnolia.S7System.S7Configuration.Implementations
{
    /// <summary>
    /// Represents the parameter instance parameter value with a 'value converter'.
    /// Useful to display a device depended value as an physical value.
    /// </summary>
    internal class VPS7ParameterValueWithConverter : VPS7ParameterValue, IVPS7ParameterValueWithConverter
    {
        private string _converterParameter;

        // Default constructor.
        public VPS7ParameterValueWithConverter() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPS7ParameterValueWithConverter"/> class.
        /// </summary>
        /// <param name="definition">the definition.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="converterType">Name of the converter type.</param>
        public VPS7ParameterValueWithConverter(XContainer definition, IVPS7ParameterOwner owner, string converterType) : base(definition, owner)
        {
            // converterType has the form "TypeName,AssemblyName". Index 1 is the assembly and
            // index 0 is the type. A string without a comma throws here.
            string[] typeParameters = converterType.Split(',');
            Converter = (IVPS7ParameterValueConverter)Activator.CreateInstance(typeParameters[1], typeParameters[0]).Unwrap();

            XElement defElement = definition.XPathSelectElement(VPS7ParameterValueConsts.Definition);
            // With no definition element, the converter keeps no parameter. This leaves
            // MeasureModeConverter returning values unchanged.
            if (defElement == null) { return; }
            if (ExistAttribute(defElement, VPS7ParameterValueConsts.ConverterParameter))
            {
                // The setter runs while Converter is already set, so it pushes the parameter and
                // raises a change notification. The next line then assigns the same value again,
                // when a parameter is present.
                ConverterParameter = defElement.Attribute(VPS7ParameterValueConsts.ConverterParameter)?.Value;
            }
            if (_converterParameter != null) { Converter.ConverterParameter = _converterParameter; }
        }

        /// <summary>
        /// Converter methods.
        /// </summary>
        public IVPS7ParameterValueConverter Converter { get; set; }

        /// <summary>
        /// Gets or sets the personal converter parameter.
        /// The parameter depends on the selected converter.
        /// </summary>
        public string ConverterParameter
        {
            get { return _converterParameter; }
            set
            {
                _converterParameter = value;
                // The parameterless constructor leaves Converter null. A parameter set before the
                // Converter is assigned is only stored, and it must be pushed to the converter
                // later.
                if (Converter != null)
                {
                    Converter.ConverterParameter = _converterParameter;
                    // The displayed converted value depends on the parameter, so bindings are told
                    // to refresh it.
                    RaisePropertyChanged(nameof(ValueAsConvertedString));
                }
            }
        }

        /// <summary>
        /// Gets or sets the value as converted string.
        /// </summary>
        /// <value>
        /// The value as converted string.
        /// </value>
        /// <remarks>The established converter converts the physical value to the device value.</remarks>
        public override string ValueAsConvertedString
        {
            get
            {
                if (Converter == null)
                {
                    return ValueAsString;
                }
                return Converter.Convert(ValueAsString);
            }
            set
            {
                // Converted text is written back as the device value. Without a converter it is
                // stored unchanged.
                ValueAsString = (Converter != null) ? Converter.ConvertBack(value) : value;
            }
        }

        /// <summary>
        /// Gets the minimum value as converted string.
        /// </summary>
        /// <value>
        /// The minimum value as converted string.
        /// </value>
        public override string MinValueAsConvertedString
        {
            get
            {
                if (Converter == null)
                {
                    return MinValue.ToString(CultureInfo.InvariantCulture);
                }

                // Min and max are formatted invariantly before conversion. They are parsed as
                // device integers, so a fractional MinValue or MaxValue would throw in
                // MeasureModeConverter.
                return this.Converter.Convert(MinValue.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Gets the maximum value as converted string.
        /// </summary>
        /// <value>
        /// The maximum value as converted string.
        /// </value>
        public override string MaxValueAsConvertedString
        {
            get
            {
                if (Converter == null)
                {
                    return MaxValue.ToString(CultureInfo.InvariantCulture);
                }

                return this.Converter.Convert(MaxValue.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Gets or sets the default value as converted string.
        /// </summary>
        /// <value>
        /// The default value as converted string.
        /// </value>
        public override string DefaultValueAsConvertedString
        {
            get
            {
                if (Converter == null)
                {
                    return DefaultValueAsString;
                }
                return Converter.Convert(DefaultValueAsString);
            }
            set
            {
                DefaultValueAsString = (Converter != null) ? Converter.ConvertBack(value) : value;
            }
        }
    }
}
