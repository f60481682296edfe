/*
 * Holds one configurable parameter value with its range, its sets of allowed choices and the rules
 * that push its changes into sibling parameters, and serves it to bound views through change
 * notifications and IDataErrorInfo validation. It is built either from an XML definition node,
 * through CreateInstance or the first constructor, or from an external parameter definition, whose
 * text tables or value assignments become the choice sets. Setting ValueAsString is the central
 * path: it picks the matching choice entry, runs SetDependencies, tells the owner and applies side
 * effects tied to particular groups of system data block 0000. Dependency actions aimed at a
 * locked value are queued and replayed in order by Unlock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.XPath;

using Pelnolia.S7System.S7Configuration.ExternalDefinitions;
using Pelnolia.S7System.S7Configuration.Language;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.S7System.S7Configuration.Implementations
{
    public class VPS7ParameterValue : VPViewModelBase, IVPS7ParameterValue, IDataErrorInfo
    {
        /// <summary>
        /// The only names GetValidationError checks; any other property name reports no error, and
        /// IsValid requires all three to report none.
        /// </summary>
        private static readonly string[] ValidatedProperties = {"ValueAsString", "MinValue", "MaxValue"};
        /// <summary>
        /// Dependency actions waiting for Unlock, filled by HandleDependencyRequest while locked
        /// and by EnqueueDependencyRequest at any time.
        /// </summary>
        private readonly List<Action<IVPS7Parameter>> _dependencyQueue = new List<Action<IVPS7Parameter>>();
        /// <summary>
        /// True only while the ActiveValidValue setter writes ValueAsString, so SetActiveValidValue
        /// then also matches the language key and keeps the chosen entry when several entries share
        /// one value string.
        /// </summary>
        private bool _adjustValueToActiveValidValue;
        private bool _isEditable = true;
        /// <summary>
        /// Set by LoadValue so that loading a stored value raises no ValueAsString notifications
        /// and does not call the owner's change callback.
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// Set when the definition gives a minValue or isEditable attribute; ValidValuesAsString
        /// then lists the numeric range for non-enum types instead of a single empty entry.
        /// </summary>
        private bool _isIntervallDefined;
        private VPS7ParameterValidValuesCollection _validValuesCollection;
        private VPS7ParameterValidValues _activeValidValues;
        private VPS7ParameterValidValue _activeValidValue;
        private string _defaultValueAsString;
        private double _maxValue;
        private double _minValue;
        private string _valueAsString;
        /// <summary>
        /// While true, HandleDependencyRequest queues actions instead of running them.
        /// </summary>
        private bool _locked;
        private string _refValueAsString;

        /// <summary>
        /// Without a definition node the object stays empty and even Owner is left unset. The node
        /// must hold the definition element, whose data type attribute has to name a known type,
        /// and a configuration element.
        /// </summary>
        public VPS7ParameterValue(XNode definition = null, IVPS7ParameterOwner owner = null)
        {
            if (definition == null)
            {
                return;
            }
            Owner = owner;
            var xdefinition = definition.XPathSelectElement(VPS7ParameterValueConsts.Definition);
            if (xdefinition == null)
            {
                return;
            }
            var attribute = xdefinition.Attribute(VPS7ParameterValueConsts.DataType);
            if (attribute != null)
            {
                DataType = S7DataTypeBaseDefinition.ParseParameterDataType(attribute.Value);
            }
            if (DataType == null)
            {
                throw new System.Exception("S7Datentyp " + xdefinition.Attribute("dataType").Value + " nicht bekannt !!!");
            }
            // Order matters: DataType must exist before ReadDefinitionValues falls back to its
            // limits, and the default must already be the current value before ReadValidValues and
            // CheckforBoolType look up the matching entry by it.
            ReadDefinitionValues(definition, xdefinition);
            ReadValidValues(xdefinition);
            ReadDependencies(xdefinition);
        }

        /// <summary>
        /// Builds the value from an external parameter definition: bit, byte and range data come
        /// straight from it, and its default becomes both the default and the current value.
        /// </summary>
        public VPS7ParameterValue(IVPExternalParameterDefinition gsdParameter, IVPS7ParameterOwner owner)
        {
            Owner = owner;
            GsdParameter = gsdParameter;
            DataType = S7DataTypeBaseDefinition.ParseParameterDataType(gsdParameter.DataType);
            if (DataType == null)
            {
                throw new System.Exception(string.Format(
                    VPS7SystemConfigurationLanguageManager.Instance.GetText(22007188, "Kein gültiger S7Datentyp: '{0}'"),
                    gsdParameter.DataType));
            }
            BitPosition = gsdParameter.BitPosition;
            EndBit = gsdParameter.EndBit;
            BytePosition = (int) gsdParameter.ByteOffset;
            _defaultValueAsString = _valueAsString = gsdParameter.DefaultValue;
            _minValue = gsdParameter.MinValue;
            _maxValue = gsdParameter.MaxValue;
            // A 64-bit range past the 32-bit limits makes the value read-only, for example
            // Unsigned64 with a maximum of 5000000000; ValueAsInt narrows values to int. Setting
            // IsEditable also passes the flag to subparameters.
            if ((DataType.Tag == "Unsigned64" && _maxValue > uint.MaxValue) ||
                (DataType.Tag == "Signed64" && (_maxValue > int.MaxValue || _minValue < int.MinValue)))
            {
                IsEditable = false;
            }
            // CreateValidValues needs Owner and GsdParameter already set, and gets the default
            // because the current value equals it at this point.
            CreateValidValues(_defaultValueAsString);
            // The range is taken from the choice list when the maximum is zero: choices 1, 4 and 7
            // give min 1 and max 7. If ValueAsInt cannot convert an entry, the external range is
            // put back.
            if (Math.Abs(_maxValue) <= 0 && Math.Abs(_minValue) >= 0)
            {
                if (ActiveValidValues != null && ActiveValidValues.Any())
                {
                    try
                    {
                        _maxValue = ActiveValidValues.Max(v => v.ValueAsInt);
                        _minValue = ActiveValidValues.Min(v => v.ValueAsInt);
                    }
                    catch
                    {
                        _minValue = gsdParameter.MinValue;
                        _maxValue = gsdParameter.MaxValue;
                    }
                }
            }
        }

        /// <summary>
        /// A null value counts as default; the comparison ignores case under the current culture,
        /// so "TRUE" matches a default of "true".
        /// </summary>
        public bool IsDefault => _valueAsString == null ||
                                 string.Equals(_valueAsString, _defaultValueAsString,
                                     StringComparison.CurrentCultureIgnoreCase);

        /// <summary>
        /// Setting the flag copies it to every subparameter of an owning VPS7Parameter; a value
        /// that is not editable skips all validation in GetValidationError.
        /// </summary>
        public bool IsEditable
        {
            get { return _isEditable; }
            set
            {
                _isEditable = value;
                var parameter = Owner as VPS7Parameter;
                if (parameter != null && parameter.SubParameters != null)
                {
                    foreach (var subParam in parameter.SubParameters)
                    {
                        subParam.Value.IsEditable = _isEditable;
                    }
                }
                RaisePropertyChanged(nameof(IsEditable));
            }
        }

        public byte EndBit { get; set; }

        public bool IsIntervallDefined => _isIntervallDefined;

        /// <summary>
        /// Parameter IDs named by the first dependency whose ParameterValue equals the current
        /// value exactly (case-sensitive), each ID once; null when there are no dependencies or
        /// none matches.
        /// </summary>
        public List<int> DependencyIds =>
            Dependencies?.FirstOrDefault(x => x.ParameterValue == ValueAsString)?.Dependencies.Select(t => t.ParameterId)
                .Distinct()
                .ToList();

        public IVPS7ParameterOwner Owner { get; set; }

        public IVPExternalParameterDefinition GsdParameter { get; set; }

        /// <summary>
        /// A new reference value raises a change for ValueAsString rather than for itself, so views
        /// bound to the value refresh; an equal value raises nothing.
        /// </summary>
        public string RefValueAsString
        {
            get { return _refValueAsString; }
            set
            {
                if (_refValueAsString == value) return;
                _refValueAsString = value;
                RaisePropertyChanged(nameof(ValueAsString));
            }
        }

        public IVPS7ParameterValueDependencies Dependencies { get; set; }

        /// <summary>
        /// Orders the active choice set for display, evaluated anew on each enumeration. When every
        /// caption is a number with a unit, entries sort by that number, so "100 ms" and "20 ms"
        /// give 20 then 100; otherwise, when every value string parses as int, they sort by
        /// ValueAsInt; otherwise the set's own order is kept. Nothing is yielded when no set is
        /// active.
        /// </summary>
        public IEnumerable<VPS7ParameterValidValue> ValidValues
        {
            get
            {
                if (_activeValidValues != null)
                {
                    var regexNumberWithUnit = new Regex(@"^(\d+(\.{1}\d+)?)\s?[A-Za-z]+$");
                    if (_activeValidValues.All(item => regexNumberWithUnit.Match(item.ValueCaption).Success))
                    {
                        var regexGetNumber = new Regex(@"^(\d+(\.{1}\d+)?)");
                        foreach (var item in
                            _activeValidValues.OrderBy(
                                item =>
                                    double.Parse(regexGetNumber.Match(item.ValueCaption).Groups[0].Value,
                                        CultureInfo.InvariantCulture)))
                        {
                            yield return item;
                        }
                    }
                    else if (
                        _activeValidValues.All(
                            item => int.TryParse(item.ValueAsString, out var unused)))
                    {
                        foreach (var item in _activeValidValues.OrderBy(item => item.ValueAsInt))
                        {
                            yield return item;
                        }
                    }
                    else
                    {
                        foreach (var item in _activeValidValues)
                        {
                            yield return item;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replacing the collection only raises a change for ActiveValidValues; the active set
        /// itself is not switched here.
        /// </summary>
        public VPS7ParameterValidValuesCollection ValidValuesCollection
        {
            get { return _validValuesCollection; }
            set
            {
                _validValuesCollection = value;
                RaisePropertyChanged(nameof(ActiveValidValues));
            }
        }

        /// <summary>
        /// Switching sets keeps the current value if the new set contains it, else falls to the
        /// default entry, else the first entry, and an empty set makes First throw. The entry is
        /// assigned through ActiveValidValue, which writes ValueAsString and so runs the
        /// dependencies.
        /// </summary>
        public VPS7ParameterValidValues ActiveValidValues
        {
            get { return _activeValidValues; }
            set
            {
                _activeValidValues = value;
                var newActiveValidValue =
                    _activeValidValues.FirstOrDefault(
                        validValue => validValue.ValueAsString == ValueAsString);
                if (newActiveValidValue == null)
                {
                    newActiveValidValue =
                        _activeValidValues.FirstOrDefault(validValue => validValue.ValueAsString == DefaultValueAsString) ??
                        _activeValidValues.First();
                }
                RaisePropertyChanged(nameof(ActiveValidValues));
                RaisePropertyChanged(nameof(ValidValues));
                ActiveValidValue = newActiveValidValue;
                RaisePropertyChanged(nameof(DefaultValueAsUiString));
            }
        }

        /// <summary>
        /// Choice strings for the view. An active set yields its values sorted by ValueAsInt;
        /// without one, non-enum types with no defined interval yield a single empty string, and
        /// the rest yield every whole number in the range, so min 1 and max 3 yield "1", "2" and
        /// "3".
        /// </summary>
        public IEnumerable<string> ValidValuesAsString
        {
            get
            {
                if (_activeValidValues != null)
                {
                    foreach (var item in _activeValidValues.OrderBy(item => item.ValueAsInt))
                    {
                        yield return item.ValueAsString;
                    }
                }
                else if (!((DataType == S7DataTypeBaseDefinition.DT_BYTE_ENUM) || (DataType == S7DataTypeBaseDefinition.DT_U_INT16_ENUM) || (DataType == S7DataTypeBaseDefinition.DT_U_INT32_ENUM)) && !_isIntervallDefined)
                {
                    yield return string.Empty;
                }
                else
                {
                    for (var i = (long) _minValue; i <= _maxValue; i++)
                    {
                        yield return i.ToString(CultureInfo.InvariantCulture);
                    }
                }
            }
        }

        public S7DataTypeBaseDefinition DataType { get; set; }

        /// <summary>
        /// With nothing chosen yet, the getter picks the first entry of the active set and stores
        /// that choice.
        /// </summary>
        public VPS7ParameterValidValue ActiveValidValue
        {
            get
            {
                if (_activeValidValue == null && _activeValidValues != null && _activeValidValues.Count > 0)
                {
                    _activeValidValue = _activeValidValues[0];
                }
                return _activeValidValue;
            }
            set
            {
                // An entry with the same language key and value string counts as unchanged, so
                // rebinding the same choice writes nothing.
                if (value != null && _activeValidValue != null &&
                    _activeValidValue.LangKey ==
                    value.LangKey &&
                    String.Equals(_activeValidValue.ValueAsString, value.ValueAsString,
                        StringComparison.InvariantCulture))
                {
                    return;
                }
                _activeValidValue = value;
                // The flag is raised only around this write, so SetActiveValidValue matches this
                // entry's language key too. If the value string is already current, the
                // ValueAsString setter skips that lookup and this assignment stands as made.
                _adjustValueToActiveValidValue = true;
                ValueAsString = _activeValidValue.ValueAsString;
                _adjustValueToActiveValidValue = false;
                RaisePropertyChanged(nameof(ActiveValidValue));
                RaisePropertyChanged(nameof(ValueAsUiString));
            }
        }

        public virtual string DefaultValueAsString
        {
            get { return _defaultValueAsString; }
            set
            {
                if (value == _defaultValueAsString)
                {
                    return;
                }
                _defaultValueAsString = value;
                RaisePropertyChanged(nameof(DefaultValueAsString));
            }
        }

        /// <summary>
        /// Text shown for the default: BOOL gives the active or inactive caption, a default that
        /// matches a choice gives that choice's caption with info, and anything else gives the raw
        /// default. The setter writes the field without any notification.
        /// </summary>
        public string DefaultValueAsUiString
        {
            get
            {
                if (DataType.Tag == "BOOL")
                {
                    return _defaultValueAsString.ToLower() == "true" ? VPS7SystemConfigurationLanguageManager.Instance.GetText(22000002, "@aktiv") : VPS7SystemConfigurationLanguageManager.Instance.GetText(22000003, "@inaktiv");
                }
                if (ValidValues == null || !ValidValues.Any())
                {
                    return _defaultValueAsString;
                }
                foreach (var match in ValidValues.Where(validValue => validValue.ValueAsString == _defaultValueAsString))
                {
                    return match.ValueCaptionWithInfo;
                }
                return _defaultValueAsString;
            }
            set { _defaultValueAsString = value; }
        }

        /// <summary>
        /// A plain pass-through to DefaultValueAsString; being virtual, a derived type can put a
        /// conversion here.
        /// </summary>
        public virtual string DefaultValueAsConvertedString
        {
            get { return DefaultValueAsString; }
            set { DefaultValueAsString = value; }
        }

        /// <summary>
        /// TIME and DATE values are parsed with DateTime.Parse under the current culture; other
        /// types, and a null value, are returned as the string.
        /// </summary>
        public object ValueAsObject
        {
            get
            {
                if (DataType.Tag == "TIME")
                {
                    if (ValueAsString != null)
                    {
                        return DateTime.Parse(ValueAsString);
                    }
                }
                if (DataType.Tag == "DATE")
                {
                    if (ValueAsString != null)
                    {
                        return DateTime.Parse(ValueAsString);
                    }
                }
                return ValueAsString;
            }
            set
            {
                // Only TIME and DATE are written: TIME in the culture's long time pattern, DATE in
                // its short date pattern. Any other type or a null value leaves the value
                // unchanged.
                if (DataType.Tag == "TIME" && value != null)
                {
                    ValueAsString = $"{value:T}";
                }
                else if (DataType.Tag == "DATE" && value != null)
                {
                    ValueAsString = $"{value:d}";
                    // A date in group 11 of system data block 0000 also sets the parameter two
                    // identifiers further on to the weekday number, where Sunday is 0, so a
                    // Wednesday writes "3".
                    var parameter = Owner as VPS7Parameter;
                    if (((parameter?.Owner as VPS7ParameterGroup)?.GroupIdentifier == 11) &&
                        (((VPS7ParameterGroup) parameter.Owner).Owner is VPS7SystemDataBlock0000))
                    {
                        var parameterWoche =
                            ((VPS7ParameterGroup) parameter.Owner)[parameter.Identifier + 2];
                        if (parameterWoche != null)
                        {
                            parameterWoche.Value.ValueAsString = $"{(int) ((DateTime) value).DayOfWeek:d}";
                        }
                    }
                }
            }
        }

        public string ValueAsString
        {
            get { return _valueAsString; }
            set
            {
                // Writing the same value still reapplies dependencies and raises IsDefault, so a
                // reassignment refreshes dependent parameters.
                if (value == _valueAsString)
                {
                    SetDependencies();
                    RaisePropertyChanged(nameof(IsDefault));
                    return;
                }
                var parameter = Owner as VPS7Parameter;
                var group = parameter?.Owner as VPS7ParameterGroup;
                var dataBlock0000 = group?.Owner as VPS7SystemDataBlock0000;
                // Group 4 of data block 0000 holds local data sizes: a change that would push the
                // used bytes past LocalDataSizeParameterValue is refused and the group is notified
                // instead. With 200 used, a current 50 and a limit of 256, a new 100 gives 250 and
                // is taken, while 120 gives 270 and is refused. The new value must parse as int
                // here.
                if (group?.GroupIdentifier == 4)
                {
                    if ((dataBlock0000?.LocalDataSizeParameterValue != null) &&
                        (this != dataBlock0000.LocalDataSizeParameterValue) &&
                        (dataBlock0000.UsedBytesLocalData - ValueAsInt + int.Parse(value) >
                         dataBlock0000.LocalDataSizeParameterValue.ValueAsInt))
                    {
                        ((VPS7ParameterGroup) parameter.Owner).ChangeParameterValue(this);
                        return;
                    }
                }
                // The field is written before the choice lookup and the dependency run, since both
                // read it.
                _valueAsString = value;
                if (_validValuesCollection != null)
                {
                    // Normally any language key matches; while ActiveValidValue is writing, only
                    // its own key does.
                    Func<int, bool> langKeyPredicate = langKey => true;
                    if (_adjustValueToActiveValidValue)
                    {
                        langKeyPredicate = langKey => langKey == ActiveValidValue.LangKey;
                    }
                    SetActiveValidValue(_valueAsString, langKeyPredicate);
                }
                SetDependencies();
                RaisePropertyChanged(nameof(IsDefault));
                // LoadValue suppresses these notifications and the owner callback, but
                // dependencies and IsDefault still run.
                if (!_isLoading)
                {
                    RaisePropertyChanged(nameof(ValueAsString));
                    RaisePropertyChanged(nameof(ValueAsConvertedString));
                    Owner?.OnChangedParamValue(this);
                }
                if (DataType.Tag == "BOOL")
                {
                    RaisePropertyChanged(nameof(ValueAsBool));
                }
                // The remaining steps apply only to a parameter that sits directly in a group, and
                // the group is told of the change before any group-specific step.
                parameter = Owner as VPS7Parameter;
                if (!(parameter?.Owner is VPS7ParameterGroup))
                {
                    return;
                }
                ((VPS7ParameterGroup) parameter.Owner).ChangeParameterValue(this);
                dataBlock0000 = ((VPS7ParameterGroup) parameter.Owner).Owner as VPS7SystemDataBlock0000;
                // In group 4 the local data size parameter's minimum follows UsedBytesLocalData;
                // its MinValue setter resets that size to its default if it now lies below.
                if (((VPS7ParameterGroup) parameter.Owner).GroupIdentifier == 4)
                {
                    if (dataBlock0000?.LocalDataSizeParameterValue != null)
                    {
                        dataBlock0000.LocalDataSizeParameterValue.MinValue = dataBlock0000.UsedBytesLocalData;
                        dataBlock0000.OnPropertyChanged("UsedBytesLocalData");
                    }
                }
                else if (parameter.Identifier == 2 && ((VPS7ParameterGroup) parameter.Owner).GroupIdentifier == 21 &&
                    (dataBlock0000 != null))
                {
                    dataBlock0000.OnPropertyChanged("PlcName");
                    var modulConfiguration = dataBlock0000.Configuration;
                    if (modulConfiguration?.ItemOwner.ItemOwner is IVPCpuDevice)
                    {
                        ((IVPCpuDevice) modulConfiguration.ItemOwner.ItemOwner).Name = _valueAsString;
                    }
                }
                else
                {
                    // Parameter 8 of group 3 carries the MPI address: the data block re-raises
                    // MpiAddress, and the CPU component's MPI element refreshes its AddressInfo.
                    if (parameter.Identifier == 8 && ((VPS7ParameterGroup) parameter.Owner).GroupIdentifier == 3 &&
                        (dataBlock0000 != null))
                    {
                        dataBlock0000.OnPropertyChanged("MpiAddress");
                        // UpdateCo Addressstring
                        var vpmodul = (dataBlock0000.Configuration?.ItemOwner) as VPComponentCpu;
                        var element =
                            vpmodul?.Elements.FirstOrDefault(e => e.ItemData.ItemGroup.Value == "MPI");
                        (element as VPElementCp)?.OnPropertyChanged("AddressInfo");
                    }
                }
            }
        }

        /// <summary>
        /// BOOL shows the active or inactive caption; other types show the chosen entry's caption
        /// with info, or the raw value when no entry is chosen.
        /// </summary>
        public string ValueAsUiString
        {
            get
            {
                if (DataType.Tag == "BOOL")
                {
                    return _valueAsString.ToLower() == "true" ? VPS7SystemConfigurationLanguageManager.Instance.GetText(22000002, "@aktiv") : VPS7SystemConfigurationLanguageManager.Instance.GetText(22000003, "@inaktiv");
                }
                return _activeValidValue == null ? _valueAsString : _activeValidValue.ValueCaptionWithInfo;
            }
        }

        public virtual string ValueAsConvertedString
        {
            get { return ValueAsString; }
            set { ValueAsString = value; }
        }

        public string EnumValueAsString
        {
            get
            {
                var definition = Owner.Definition?.XPathSelectElement("definition");
                if (definition?.XPathSelectElement("validValues") == null)
                {
                    return string.Empty;
                }
                var validValue =
                    definition.XPathSelectElement("validValues/validValue[@value='" + _valueAsString + "']");
                var captionNode = validValue?.XPathSelectElement("name");
                if (captionNode?.Attribute("caption") == null)
                {
                    return string.Empty;
                }
                return captionNode.Attribute("caption")?.Value;
            }
        }

        /// <summary>
        /// Booleans map "true" and "false" to 1 and 0; other types convert through the data type
        /// and are then narrowed to int, so values beyond the int range do not survive.
        /// </summary>
        public int ValueAsInt
        {
            get
            {
                if (DataType.IsBoolean)
                {
                    return bool.Parse(ValueAsString) ? 1 : 0;
                }
                return (int) DataType.RawToInt64(ValueAsString);
            }
        }

        /// <summary>
        /// False for any non-boolean type; for booleans the value must parse as a bool.
        /// </summary>
        public bool ValueAsBool => DataType.IsBoolean && bool.Parse(ValueAsString);

        public int ByteLenght { get; set; }

        public byte BitPosition { get; set; }

        public int BytePosition { get; set; }

        /// <summary>
        /// A maximum above the data type's own limit is cut to that limit, so 300 for a type whose
        /// maximum is 255 becomes 255. A current value above the new maximum is reset to the
        /// default.
        /// </summary>
        public double MaxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                if (DataType != null)
                {
                    if (_maxValue > DataType.MaxValue)
                    {
                        _maxValue = DataType.MaxValue;
                    }
                }
                if (!string.IsNullOrEmpty(ValueAsString) && (ValueAsInt > _maxValue))
                {
                    ValueAsString = DefaultValueAsString;
                }
                RaisePropertyChanged(nameof(IsDefault));
                RaisePropertyChanged(nameof(MaxValueAsConvertedString));
                RaisePropertyChanged(nameof(MaxValue));
                RaisePropertyChanged(nameof(ValidValuesAsString));
            }
        }

        /// <summary>
        /// Unlike MaxValue, the minimum is not bounded by the data type. A current value below it
        /// is reset to the default.
        /// </summary>
        public double MinValue
        {
            get { return _minValue; }
            set
            {
                _minValue = value;
                if (!string.IsNullOrEmpty(ValueAsString) && (ValueAsInt < _minValue))
                {
                    ValueAsString = DefaultValueAsString;
                }
                RaisePropertyChanged(nameof(IsDefault));
                RaisePropertyChanged(nameof(MinValue));
                RaisePropertyChanged(nameof(MinValueAsConvertedString));
                RaisePropertyChanged(nameof(ValidValuesAsString));
            }
        }

        /// <summary>
        /// Numeric non-boolean types report MaxValue; booleans report "True" and other types the
        /// current value.
        /// </summary>
        public virtual string MaxValueAsString
        {
            get
            {
                if (DataType.IsNumerical && !DataType.IsBoolean)
                {
                    return MaxValue.ToString(CultureInfo.InvariantCulture);
                }
                if (!DataType.IsArray && DataType.IsNumerical && !DataType.IsBoolean)
                {
                    return DataType.MaxValue.ToString(CultureInfo.InvariantCulture);
                }
                return DataType.IsBoolean ? bool.TrueString : ValueAsString;
            }
        }

        public virtual string MaxValueAsConvertedString => MaxValueAsString;

        /// <summary>
        /// Non-array numeric types other than BOOL report the data type's minimum rather than
        /// MinValue, numeric arrays report MinValue, booleans report "False" and other types the
        /// current value.
        /// </summary>
        public virtual string MinValueAsString
        {
            get
            {
                if (!DataType.IsArray && DataType.IsNumerical && DataType.Tag != "BOOL")
                {
                    return DataType.MinValue.ToString(CultureInfo.InvariantCulture);
                }
                if (DataType.IsNumerical && (DataType != S7DataTypeBaseDefinition.DT_BOOL))
                {
                    return MinValue.ToString(CultureInfo.InvariantCulture);
                }
                return DataType.IsBoolean ? bool.FalseString : ValueAsString;
            }
        }

        public virtual string MinValueAsConvertedString => MinValueAsString;

        /// <summary>
        /// Error text for the current value; null when it passes or the value is not editable.
        /// </summary>
        public string ValueError => GetValidationError(nameof(ValueAsString));

        /// <summary>
        /// Only the ValueAsString check can fail, because the MinValue and MaxValue cases never set
        /// an error.
        /// </summary>
        public bool IsValid
        {
            get { return ValidatedProperties.All(property => GetValidationError(property) == null); }
        }

        /// <summary>
        /// Builds one choice set with id 1 from the external definition and marks the entry equal
        /// to activeValue as chosen. A text reference number selects a numbered text table from the
        /// station's or else the module's definition file; otherwise the value item's assignments
        /// are used; with no assignments only BOOL and Bit types get choices. With a text
        /// reference, Owner must be a VPS7Parameter inside a VPS7ParameterGroup.
        /// </summary>
        private void CreateValidValues(string activeValue)
        {
            if (GsdParameter.TextReferenceNumber > 0)
            {
                IVPExternalDeviceDefinitionFile definitionFile = null;
                if (((VPS7ParameterGroup)((VPS7Parameter)Owner).Owner).GsdStation != null)
                {
                    definitionFile = ((VPS7ParameterGroup) ((VPS7Parameter) Owner).Owner).GsdStation.Item2.ExternalDeviceDefinitionFile;
                }
                else if (((VPS7ParameterGroup) ((VPS7Parameter) Owner).Owner).GsdModule != null)
                {
                    definitionFile = ((VPS7ParameterGroup) ((VPS7Parameter) Owner).Owner).GsdModule.Item2.GsdFileObject;
                }
                // When neither definition file holds the referenced table, no choice set is built
                // and any earlier one stays.
                if ((definitionFile != null) &&
                    definitionFile.ParamTextEntries.ContainsKey(GsdParameter.TextReferenceNumber))
                {
                    _validValuesCollection = new VPS7ParameterValidValuesCollection();
                    _activeValidValues = new VPS7ParameterValidValues {Id = 1};
                    _validValuesCollection.Add(_activeValidValues);
                    foreach (var entry in definitionFile.ParamTextEntries[GsdParameter.TextReferenceNumber].Values)
                    {
                        var validValue = new VPS7ParameterValidValue
                        {
                            ValueAsString = entry.Key.ToString(CultureInfo.InvariantCulture),
                            FixString = entry.Value
                        };
                        _activeValidValues.Add(validValue);
                        if (entry.Key.ToString(CultureInfo.InvariantCulture) == activeValue)
                        {
                            _activeValidValue = validValue;
                        }
                    }
                }
            }
            else if (GsdParameter.ValueItem != null)
            {
                if (GsdParameter.ValueItem.Assignments.Count > 0)
                {
                    _validValuesCollection = new VPS7ParameterValidValuesCollection();
                    _activeValidValues = new VPS7ParameterValidValues {Id = 1};
                    _validValuesCollection.Add(_activeValidValues);
                    // Allowed ranges are expanded into single values: ranges 0 to 2 and 5 to 5
                    // give 0, 1, 2 and 5, so an assignment of 3 is dropped. With no list, or an
                    // empty one, every assignment is kept.
                    var allowedValues = new List<double>();
                    if (GsdParameter.AllowedValuesList != null)
                    {
                        foreach (var allowedValue in GsdParameter.AllowedValuesList)
                        {
                            for (var value = allowedValue.Item1; value <= allowedValue.Item2; value++)
                            {
                                allowedValues.Add(value);
                            }
                        }
                    }
                    foreach (var assignment in GsdParameter.ValueItem.Assignments)
                    {
                        var newValidValue = new VPS7ParameterValidValue()
                        {
                            ValueAsString = assignment.RawContent,
                            FixString = assignment.Text
                        };
                        if (allowedValues.Contains(Convert.ToDouble(assignment.RawContent)) ||
                            (GsdParameter.AllowedValuesList == null) ||
                            allowedValues.Count == 0)
                        {
                            _activeValidValues.Add(newValidValue);
                            if (assignment.RawContent == activeValue)
                            {
                                _activeValidValue = newValidValue;
                            }
                        }
                    }
                }
                else
                {
                    CheckforBoolType();
                }
            }
        }

        /// <summary>
        /// Gives BOOL types the entries "true" and "false" and Bit types "1" and "0", each with the
        /// range 0 to 1, and chooses the entry matching the current value, which must not be null.
        /// Other types get no choices.
        /// </summary>
        private void CheckforBoolType()
        {
            switch (DataType.Tag)
            {
                case "BOOL":
                {
                    _validValuesCollection = new VPS7ParameterValidValuesCollection();
                    _activeValidValues = new VPS7ParameterValidValues {Id = 1};
                    _validValuesCollection.Add(_activeValidValues);
                    var validValue_true = new VPS7ParameterValidValue {ValueAsString = "true"};
                    var validValue_false = new VPS7ParameterValidValue {ValueAsString = "false"};
                    _activeValidValues.Add(validValue_true);
                    _activeValidValues.Add(validValue_false);
                    _maxValue = 1;
                    _minValue = 0;
                    _activeValidValue = _valueAsString.ToLower() == "true" ? validValue_true : validValue_false;
                }
                    break;
                case "Bit":
                {
                    _maxValue = 1;
                    _minValue = 0;
                    _validValuesCollection = new VPS7ParameterValidValuesCollection();
                    _activeValidValues = new VPS7ParameterValidValues {Id = 1};
                    _validValuesCollection.Add(_activeValidValues);
                    var validValue_1 = new VPS7ParameterValidValue {ValueAsString = "1"};
                    var validValue_0 = new VPS7ParameterValidValue {ValueAsString = "0"};
                    _activeValidValues.Add(validValue_1);
                    _activeValidValues.Add(validValue_0);
                    _activeValidValue = _valueAsString.ToLower() == "1" ? validValue_1 : validValue_0;
                }
                    break;
            }
        }

        /// <summary>
        /// Reads range, flags and layout attributes; a missing minValue or maxValue falls back to
        /// the data type's limits, and numbers parse with the current culture. The definition node
        /// must contain a configuration element, whose defaultValue becomes both the default and
        /// the current value.
        /// </summary>
        private void ReadDefinitionValues(XNode definition, XElement xdefinition)
        {
            if (xdefinition == null)
            {
                return;
            }
            if (ExistAttribute(xdefinition, VPS7ParameterValueConsts.MinValue))
            {
                _minValue = double.Parse(xdefinition.Attribute(VPS7ParameterValueConsts.MinValue).Value);
                _isIntervallDefined = true;
            }
            else
            {
                _minValue = DataType.MinValue;
            }
            // An isEditable attribute also marks the interval as defined.
            if (ExistAttribute(xdefinition, VPS7ParameterValueConsts.IsEditable))
            {
                _isEditable = bool.Parse(xdefinition.Attribute(VPS7ParameterValueConsts.IsEditable).Value);
                _isIntervallDefined = true;
            }
            if (ExistAttribute(xdefinition, VPS7ParameterValueConsts.Locked))
            {
                _locked = bool.Parse(xdefinition.Attribute(VPS7ParameterValueConsts.Locked).Value);
            }
            if (ExistAttribute(xdefinition, VPS7ParameterValueConsts.MaxValue))
            {
                // MaxValue goes through the property, which caps it at the type limit; the current
                // value is still null here, so no reset to the default happens.
                MaxValue = double.Parse(xdefinition.Attribute(VPS7ParameterValueConsts.MaxValue).Value);
            }
            else
            {
                MaxValue = DataType.MaxValue;
            }
            if (ExistAttribute(xdefinition, VPS7ParameterValueConsts.BytePosition))
            {
                BytePosition = int.Parse(xdefinition.Attribute(VPS7ParameterValueConsts.BytePosition).Value);
            }
            if (ExistAttribute(xdefinition, VPS7ParameterValueConsts.ByteLenght))
            {
                ByteLenght = int.Parse(xdefinition.Attribute(VPS7ParameterValueConsts.ByteLenght).Value);
            }
            if (ExistAttribute(xdefinition, VPS7ParameterValueConsts.BitPosition))
            {
                BitPosition = byte.Parse(xdefinition.Attribute(VPS7ParameterValueConsts.BitPosition).Value);
            }
            if (ExistAttribute(xdefinition, VPS7ParameterValueConsts.EndBit))
            {
                EndBit = byte.Parse(xdefinition.Attribute(VPS7ParameterValueConsts.EndBit).Value);
            }
            if (definition.XPathSelectElement(VPS7ParameterValueConsts.Configuration).Attribute(VPS7ParameterValueConsts.DefaultValue) != null)
            {
                _defaultValueAsString = definition.XPathSelectElement(VPS7ParameterValueConsts.Configuration).Attribute(VPS7ParameterValueConsts.DefaultValue).Value;
            }
            _valueAsString = _defaultValueAsString;
        }

        /// <summary>
        /// Each validValues element becomes one set with the id from its id attribute or 1; each
        /// validValue with a value attribute becomes an entry, with captionId and infoCaptionId as
        /// its language keys.
        /// </summary>
        private void ReadValidValues(XNode xdefinition)
        {
            if (xdefinition == null)
            {
                return;
            }
            if (xdefinition.XPathSelectElement(VPS7ParameterValueConsts.ValidValues) != null)
            {
                _validValuesCollection = new VPS7ParameterValidValuesCollection();
                foreach (var xValidValues in xdefinition.XPathSelectElements(VPS7ParameterValueConsts.ValidValues))
                {
                    var pelnoliaValidValues = new VPS7ParameterValidValues {Id = 1};
                    var idAtt = xValidValues.Attribute("id");
                    if (idAtt != null)
                    {
                        pelnoliaValidValues.Id = int.Parse(idAtt.Value);
                    }
                    foreach (
                        var xValidValue in xValidValues.XPathSelectElements(VPS7ParameterValueConsts.ValidValue))
                    {
                        var valueAtt = xValidValue.Attribute("value");
                        if (valueAtt != null)
                        {
                            var pelnoliaValidValue = new VPS7ParameterValidValue
                            {
                                ValueAsString = valueAtt.Value
                            };
                            var captionIDAtt = xValidValue.Attribute("captionId");
                            if (captionIDAtt != null)
                            {
                                pelnoliaValidValue.LangKey = int.Parse(captionIDAtt.Value);
                            }
                            var infoCaptionIDAtt = xValidValue.Attribute("infoCaptionId");
                            if (infoCaptionIDAtt != null)
                            {
                                pelnoliaValidValue.InfoLangKey = int.Parse(infoCaptionIDAtt.Value);
                            }
                            pelnoliaValidValues.Add(pelnoliaValidValue);
                        }
                    }
                    _validValuesCollection.Add(pelnoliaValidValues);
                }
                if (_validValuesCollection.Any())
                {
                    // The range spans every number seen in all sets read so far and is stored
                    // after each set; once a non-numeric value appears, that set and all later
                    // ones leave the range alone. Sets of 1, 5 and 2, 9 give min 1 and max 9.
                    var maxValue = double.MinValue;
                    var minValue = double.MaxValue;
                    var checkMinAndMax = true;
                    foreach (var crtValidValues in _validValuesCollection)
                    {
                        foreach (var validValue in crtValidValues)
                        {
                            if (double.TryParse(validValue.ValueAsString, out double crtValueAsDouble))
                            {
                                // Each value is checked against both the minimum and the maximum.
                                // For example 5 then 3 gives min 3 and max 5.
                                if (crtValueAsDouble < minValue)
                                    minValue = crtValueAsDouble;
                                if (crtValueAsDouble > maxValue)
                                    maxValue = crtValueAsDouble;
                            }
                            else
                            {
                                checkMinAndMax = false;
                                break;
                            }
                        }
                        if (checkMinAndMax)
                        {
                            _maxValue = maxValue;
                            _minValue = minValue;
                        }
                    }
                }
                // No set is active yet, so this picks the first set holding the current value
                // together with its entry; if none holds it, no set becomes active.
                SetActiveValidValue(_valueAsString, x => { return true; });
            }
            else
            {
                CheckforBoolType();
            }
        }

        /// <summary>
        /// With no active set, searches the collection for the first set holding the value,
        /// ignoring case; the entry is stored as a side effect of that search, and if nothing
        /// matches both stay null. With an active set, it matches within that set by value and
        /// language key.
        /// </summary>
        private void SetActiveValidValue(string valueAsString, Func<int, bool> langKeyPredicate)
        {
            if (_activeValidValues == null)
            {
                _activeValidValues = _validValuesCollection.FirstOrDefault(validValues =>
                {
                    _activeValidValue = validValues.FirstOrDefault(validValue =>
                        String.Equals(validValue.ValueAsString, valueAsString, StringComparison.CurrentCultureIgnoreCase)
                    );
                    return _activeValidValue != null;
                });
                return;
            }
            var foundValidValue =
                _activeValidValues.FirstOrDefault(
                    validValue => String.Equals(validValue.ValueAsString, valueAsString, StringComparison.CurrentCultureIgnoreCase) &&
                                   langKeyPredicate(validValue.LangKey));
            // An unmatched "0" in a non-editable value is added as a new entry so it can be shown;
            // any other unmatched value chooses the default entry, or the first one. The value
            // string itself is left as given.
            if (foundValidValue == null)
            {
                if (!IsEditable && valueAsString == "0")
                {
                    foundValidValue = new VPS7ParameterValidValue {ValueAsString = "0"};
                    _activeValidValues.Add(foundValidValue);
                }
                else
                {
                    foundValidValue =
                        _activeValidValues.FirstOrDefault(
                            validValue => String.Equals(validValue.ValueAsString, DefaultValueAsString, StringComparison.CurrentCultureIgnoreCase)) ??
                        _activeValidValues.First();
                }
            }
            _activeValidValue = foundValidValue;
        }

        /// <summary>
        /// Each dependency element under dependencies becomes one VPS7ParameterValueDependency;
        /// without the dependencies element, Dependencies stays null.
        /// </summary>
        private void ReadDependencies(XNode xdefinition)
        {
            if (xdefinition.XPathSelectElement("dependencies") == null)
            {
                return;
            }
            Dependencies = new VPS7ParameterValueDependencies();
            foreach (var xdependency in xdefinition.XPathSelectElements("dependencies/dependency"))
            {
                Dependencies.Add(new VPS7ParameterValueDependency(xdependency));
            }
        }

        protected static bool ExistAttribute(XElement xElement, string attributeName)
        {
            return xElement.Attribute(attributeName) != null;
        }

        string IDataErrorInfo.Error => Error;

        /// <summary>
        /// The object as a whole never reports an error; errors exist only per property.
        /// </summary>
        protected string Error => null;

        /// <summary>
        /// Each query for a property error also raises a change for IsValid, so a bound view
        /// re-reads the overall state.
        /// </summary>
        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                var error = this[propertyName];
                RaisePropertyChanged(nameof(IsValid));
                return error;
            }
        }

        protected string this[string propertyName] => GetValidationError(propertyName);

        /// <summary>
        /// From now on HandleDependencyRequest queues actions instead of running them.
        /// </summary>
        public void Lock()
        {
            _locked = true;
        }

        /// <summary>
        /// Runs the queued actions in arrival order with the owning parameter, then empties the
        /// queue; actions queued by EnqueueDependencyRequest while unlocked run here too.
        /// </summary>
        public void Unlock()
        {
            _locked = false;
            var owner = Owner as VPS7Parameter;
            foreach (Action<IVPS7Parameter> dependencyAction in _dependencyQueue)
            {
                dependencyAction.Invoke(owner);
            }
            _dependencyQueue.Clear();
        }

        /// <summary>
        /// For every nested dependency with the property "visible", sets the visibility of the
        /// mask's parameter with that id from the new value text; other properties are ignored.
        /// </summary>
        private void SetHwGateVisible(IVPS7ParameterMask parameterMask, IVPS7ParameterValueDependency subDependency)
        {
            foreach(var subSubSubDependency in subDependency.Dependencies.SelectMany(subSubDependency => subSubDependency.Dependencies))
            {
                switch (subSubSubDependency.Property)
                {
                    case "visible":
                        var paramItem = parameterMask.Parameters.FirstOrDefault(item => item.Identifier == subSubSubDependency.ParameterId);
                        if (paramItem != null)
                        {
                            paramItem.IsVisible = bool.Parse(subSubSubDependency.NewValue);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Null for names outside ValidatedProperties and for values that are not editable; only
        /// ValueAsString is actually checked.
        /// </summary>
        private string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
            {
                return null;
            }
            if (!_isEditable)
            {
                return null;
            }
            string error = null;
            switch (propertyName)
            {
                case nameof(ValueAsString):
                    error = ValidateValue();
                    break;
                case nameof(MinValue):
                    break;
                case nameof(MaxValue):
                    break;
            }
            return error;
        }

        /// <summary>
        /// For numeric types an empty value gives a fixed message, the default value passes
        /// unchecked, and any other value is checked for parsing, then range, then membership in
        /// the active set, stopping at the first failure.
        /// </summary>
        private string ValidateValue()
        {
            if (DataType == null)
            {
                return null;
            }
            if (DataType.IsNumerical)
            {
                if (ValueAsString.Length > 0)
                {
                    if (IsDefault == false)
                    {
                        string parsingError = DataType.TryParse(ValueAsString);
                        if (!String.IsNullOrEmpty(parsingError))
                        {
                            return parsingError;
                        }
                        var valueAsNumerical = DataType.RawToDouble(ValueAsString);
                        if ((valueAsNumerical < MinValue) || (valueAsNumerical > MaxValue))
                        {
                            return string.Format(VPS7SystemConfigurationLanguageManager.Instance.GetText(22006002), MinValueAsConvertedString,
                                MaxValueAsConvertedString);
                        }
                        if (_activeValidValues == null)
                        {
                            return null;
                        }
                        else if (_activeValidValues.Any(validValue => validValue.ValueAsString == ValueAsString))
                        {
                            return null;
                        }
                        else
                        {
                            // Lists the allowed values for the message; the removal below drops
                            // the last comma, so values 1 and 2 give "1, 2 ".
                            var error = string.Empty;
                            foreach (var validValue in _activeValidValues)
                            {
                                error += validValue.ValueAsString;
                                error += ", ";
                            }
                            if (error.Length > 0)
                            {
                                error = error.Remove(error.Length - 2, 1);
                            }
                            return string.Format(VPS7SystemConfigurationLanguageManager.Instance.GetText(
                                22006001), error);
                        }
                    }
                }
                else
                {
                    return "Ungültiger Wert.";
                }
            }
            else if (!DataType.IsArray && (DataType.Tag != "DATE") && (DataType.Tag != "TIME") &&
                     (ValueAsString.Length > ByteLenght))
            {
                return string.Format(VPS7SystemConfigurationLanguageManager.Instance.GetText(
                    22006000), ByteLenght);
            }
            else if (DataType.Tag == "STRING")
            {
                if (ValueAsString.Length > ByteLenght)
                {
                    return string.Format(VPS7SystemConfigurationLanguageManager.Instance.GetText(22006000), ByteLenght);
                }
                var owner = ((VPS7Parameter) Owner);
                if ((owner.Identifier == 2) && (((VPS7ParameterGroup) owner.Owner).GroupIdentifier == 21))
                {
                    var sysDataBlock = ((VPS7ParameterGroup) owner.Owner).Owner as VPS7SystemDataBlock0000;
                    if (sysDataBlock != null)
                    {
                        var devicenameError =
                            ((IDataErrorInfo) (sysDataBlock.ItemOwner.ItemOwner.ItemOwner as VPDevice))?
                                ["Name"];
                        if (!String.IsNullOrEmpty(devicenameError))
                        {
                            return devicenameError;
                        }
                    }
                }
            }
            return null;
        }

        private static bool IsStringMissing(string value)
        {
            return string.IsNullOrEmpty(value) || (value.Trim() == string.Empty);
        }

        /// <summary>
        /// Runs the action at once with the owning parameter unless locked, in which case it waits
        /// for Unlock.
        /// </summary>
        public void HandleDependencyRequest(Action<IVPS7Parameter> dependencyAction)
        {
            if (_locked)
            {
                _dependencyQueue.Add(dependencyAction);
                return;
            }
            var owner = Owner as VPS7Parameter;
            dependencyAction.Invoke(owner);
        }

        /// <summary>
        /// Always queues, so the action runs only at the next Unlock; the store cases in
        /// SetDependencies use this to restore a captured state later.
        /// </summary>
        public void EnqueueDependencyRequest(Action<IVPS7Parameter> dependencyAction)
        {
            _dependencyQueue.Add(dependencyAction);
            return;
        }

        /// <summary>
        /// Pushes this value's effects into sibling parameters of the same group and runs on every
        /// ValueAsString write. Values without an owner or dependencies, values with
        /// SkipUpdateDependencies set and values of subparameters (whose owner sits in another
        /// parameter) do nothing.
        /// </summary>
        internal void SetDependencies()
        {
            if ((Owner == null) || (Dependencies == null) || SkipUpdateDependencies)
            {
                return;
            }
            foreach (var dependency in Dependencies)
            {
                VPS7Parameter depItem = null;
                VPS7Parameter owner;
                // A dependency with no trigger value and LangKey int.MinValue applies
                // unconditionally: this value, converted through the data type, drives one
                // property of the sibling with ParameterId.
                if (dependency.ParameterValue == null && dependency.LangKey == int.MinValue)
                {
                    owner = Owner as VPS7Parameter;
                    if (owner?.Owner is VPS7Parameter)
                    {
                        continue;
                    }
                    if (owner?.Owner is VPS7ParameterGroup)
                    {
                        depItem = ((VPS7ParameterGroup) owner.Owner)[dependency.ParameterId] as VPS7Parameter;
                    }
                    if (depItem == null)
                    {
                        continue;
                    }
                    switch (dependency.Property)
                    {
                        case "minValue":
                            depItem.Value.MinValue = DataType.RawToDouble(_valueAsString);
                            break;
                        case "maxValue":
                            depItem.Value.MaxValue = DataType.RawToDouble(_valueAsString);
                            break;
                        case "refValue":
                            depItem.Value.RefValueAsString = ValueAsString;
                            break;
                        // A value of 10 gives the sibling a maximum of 9.
                        case "maxValue-1":
                            depItem.Value.MaxValue = DataType.RawToDouble(_valueAsString) - 1;
                            break;
                        // The sibling's value is lowered first: with this value at 8 and the
                        // sibling at 10, the sibling becomes 8 and then gets maximum 8, rather
                        // than being reset to its default by the MaxValue setter.
                        case "maxValueWithIntervalCheck":
                            var maxValue = DataType.RawToDouble(_valueAsString);
                            if (depItem.Value.ValueAsInt > maxValue)
                            {
                                depItem.Value.ValueAsString = _valueAsString;
                            }
                            depItem.Value.MaxValue = maxValue;
                            break;
                        // A value of 25 gives the sibling a maximum of 12.
                        case "maxValueHalfOfThis":
                            depItem.Value.MaxValue = Math.Floor(DataType.RawToDouble(_valueAsString) / 2);
                            break;
                        case "isEditable":
                            depItem.Value.IsEditable = bool.Parse(_valueAsString);
                            break;
                        // Other property names copy a property of this object, named as "A" or
                        // "A.B", into the sibling's value; enum values are written as their
                        // integer.
                        default:
                            if (String.IsNullOrEmpty(dependency.SourceValuePropertyName))
                            {
                                break;
                            }
                            var sourcePropertyPath = dependency.SourceValuePropertyName.Split('.');
                            var sourcePropertyInfo = GetType().GetProperty(sourcePropertyPath.First());
                            object sourceParent = this;
                            if (sourcePropertyPath.Length > 1)
                            {
                                sourceParent = sourcePropertyInfo.GetValue(this);
                                sourcePropertyInfo = sourceParent.GetType().GetProperty(sourcePropertyPath[1]);
                            }
                            var sourceValue = sourcePropertyInfo.GetValue(sourceParent);
                            if (sourcePropertyInfo.PropertyType.IsEnum)
                            {
                                depItem.Value.ValueAsString = ((int) sourceValue).ToString();
                            }
                            else
                            {
                                depItem.Value.ValueAsString = sourceValue.ToString();
                            }
                            break;
                    }
                }
                else
                {
                    // Conditional dependencies apply only when their ValidValuesId equals the
                    // active set's id and either the chosen entry's language key matches or the
                    // trigger value equals the current value, ignoring case.
                    if (ActiveValidValues.Id != dependency.ValidValuesId)
                    {
                        continue;
                    }
                    if (ActiveValidValue.LangKey != dependency.LangKey &&
                        !(dependency.ParameterValue != null &&
                          String.Equals(ValueAsString, dependency.ParameterValue, StringComparison.CurrentCultureIgnoreCase)))
                    {
                        continue;
                    }
                    IVPS7ParameterMask parameterMask = null;
                    // Reset before each sub-dependency, so only a sub-dependency that names a
                    // mask goes to that mask; the others reach the parameter branch.
                    foreach (var subDependency in dependency.Dependencies)
                    {
                        parameterMask = null;
                        owner = Owner as VPS7Parameter;
                        if (owner?.Owner is VPS7Parameter)
                        {
                            continue;
                        }
                        if (owner?.Owner is VPS7ParameterGroup)
                        {
                            // A mask id other than -1 selects a mask of the group, which must
                            // exist; otherwise the sibling parameter is looked up by id.
                            if (subDependency.ParameterMaskId != -1)
                            {
                                parameterMask = ((VPS7ParameterGroup) owner.Owner).ParameterMasks.Cast<VPS7ParameterMask>()
                                    .First(mask => mask.Id == subDependency.ParameterMaskId);
                            }
                            else
                            {
                                depItem =
                                    ((VPS7ParameterGroup) owner.Owner)[subDependency.ParameterId] as VPS7Parameter;
                            }
                        }
                        if (parameterMask != null)
                        {
                            switch (subDependency.Property)
                            {
                                case "channelID":
                                    SetHwGateVisible(parameterMask, subDependency);
                                    break;
                                case "value":
                                    parameterMask.ValueAsString = subDependency.NewValue;
                                    break;
                            }
                            continue;
                        }
                        if (depItem == null)
                        {
                            continue;
                        }
                        // The sub-dependency is captured for the lambdas below, which may run only
                        // later at Unlock.
                        var subDep = subDependency;
                        switch (subDependency.Property)
                        {
                            // "value" writes only when the text differs ignoring case, whereas
                            // "valueForced" always writes, so the sibling's own dependencies run
                            // again even for an equal value.
                            case "value":
                                depItem.Value.HandleDependencyRequest(param =>
                                {
                                    if (!string.Equals(param.Value.ValueAsString, subDep.NewValue,
                                        StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        param.Value.ValueAsString = subDep.NewValue;
                                    }
                                });
                                break;
                            // Captures the sibling's present value now and queues restoring it at
                            // the sibling's next Unlock.
                            case "valueStore":
                                var parameterVal = depItem.ValueAsString;
                                depItem.Value.EnqueueDependencyRequest(param =>
                                {
                                    if (!String.Equals(param.Value.ValueAsString, parameterVal, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        param.Value.ValueAsString = parameterVal;
                                    }
                                });
                                break;
                            case "valueForced":
                                depItem.Value.HandleDependencyRequest(param =>
                                {
                                    param.Value.ValueAsString = subDep.NewValue;
                                });
                                break;
                            // Writes the new value only while the sibling's value is "0".
                            case "valueIfOtherZero":
                                depItem.Value.HandleDependencyRequest(param =>
                                {
                                    if (param.Value.ValueAsString.ToUpper() == "0")
                                    {
                                        param.Value.ValueAsString = subDep.NewValue;
                                    }
                                });
                                break;
                            // Switches the sibling to the choice set whose id is given in
                            // NewValue; an id not in its collection makes First throw.
                            case "validValues":
                                depItem.Value.HandleDependencyRequest(param =>
                                {
                                    var validValuesId = Int32.Parse(subDep.NewValue);
                                    var depValue = param.Value as VPS7ParameterValue;
                                    var validValues =
                                        depValue?.ValidValuesCollection.First(e => e.Id == validValuesId);
                                    if (validValues != null)
                                    {
                                        depValue.ActiveValidValues = validValues;
                                    }
                                });
                                break;
                            // Captures the sibling's active set id now and queues switching back
                            // to it at Unlock.
                            case "validValuesStore":
                                var activeValidValuesId = ((VPS7ParameterValue) depItem.Value).ActiveValidValues.Id;
                                depItem.Value.EnqueueDependencyRequest(param =>
                                {
                                    var depValue = param.Value as VPS7ParameterValue;
                                    var validValues =
                                        depValue?.ValidValuesCollection.First(e => e.Id == activeValidValuesId);
                                    if (validValues != null)
                                    {
                                        depValue.ActiveValidValues = validValues;
                                    }
                                });
                                break;
                            // NewValue is a zero-based index into the sibling's active set, so "2"
                            // picks the third entry.
                            case "activeValidValue":
                                depItem.Value.HandleDependencyRequest(param =>
                                {
                                    var depValue = param.Value as VPS7ParameterValue;
                                    var index = Int32.Parse(subDep.NewValue);
                                    depValue.ActiveValidValue =
                                        depValue.ActiveValidValues.Skip(index).First();
                                });
                                break;
                            case "maxValue":
                                depItem.Value.HandleDependencyRequest(param =>
                                {
                                    param.Value.MaxValue = Double.Parse(subDep.NewValue);
                                });
                                break;
                            case "minValue":
                                depItem.Value.HandleDependencyRequest(param =>
                                {
                                    param.Value.MinValue = Double.Parse(subDep.NewValue);
                                }
                                );
                                // These checks run right after the request, so a locked sibling is
                                // checked against its present minimum. Otherwise, with minimum 5,
                                // a value of 3 becomes "5" and a default of "2" becomes "5".
                                var defaultValueAsString = Convert.ToString(depItem.Value.MinValue, CultureInfo.InvariantCulture);
                                if (depItem.Value.ValueAsInt < depItem.Value.MinValue)
                                {
                                    depItem.Value.ValueAsString = defaultValueAsString;
                                }
                                if (Convert.ToInt32(depItem.Value.DefaultValueAsString) < depItem.Value.MinValue)
                                {
                                    depItem.Value.DefaultValueAsString = Convert.ToString(depItem.Value.MinValue,
                                        CultureInfo.InvariantCulture);
                                }
                                break;
                            // The sibling's value must be a VPS7ParameterValueWithConverter.
                            case "converterParameter":
                                depItem.Value.HandleDependencyRequest(param =>
                                {
                                    (param.Value as VPS7ParameterValueWithConverter).ConverterParameter = subDep.NewValue;
                                });
                                break;
                            case "isEditable":
                                depItem.Value.HandleDependencyRequest(param =>
                                {
                                    param.Value.IsEditable = Boolean.Parse(subDep.NewValue);
                                });
                                break;
                            // Captures the sibling's editable flag now and queues restoring it at
                            // Unlock.
                            case "isEditableStore":
                                var paramIsEditable = depItem.Value.IsEditable;
                                depItem.Value.EnqueueDependencyRequest(param =>
                                {
                                    param.Value.IsEditable = paramIsEditable;
                                });
                                break;
                            case "defaultValue":
                                depItem.Value.HandleDependencyRequest(param =>
                                    {
                                        param.Value.DefaultValueAsString = subDep.NewValue;
                                    });
                                break;
                            // Lock and unlock act at once rather than through the queue, so a lock
                            // from an earlier sub-dependency holds back later requests to the same
                            // sibling until an unlock.
                            case "lock":
                                depItem.Value.Lock();
                                break;
                            case "unlock":
                                depItem.Value.Unlock();
                                break;
                            // Changes the sibling's caption language key at once, without queuing.
                            case "captionID":
                                depItem.SetLanguageKey(System.Convert.ToInt32(subDep.NewValue));
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// While true, SetDependencies does nothing.
        /// </summary>
        public bool SkipUpdateDependencies { get; set; }

        /// <summary>
        /// Returns null when the container has no definition element; a converter attribute selects
        /// VPS7ParameterValueWithConverter with that converter name.
        /// </summary>
        public static VPS7ParameterValue CreateInstance(XContainer definition, IVPS7ParameterOwner owner)
        {
            var xdefinition = definition.XPathSelectElement(VPS7ParameterValueConsts.Definition);
            if (xdefinition == null)
            {
                return null;
            }
            if (ExistAttribute(xdefinition, VPS7ParameterValueConsts.Converter))
            {
                var converterName = xdefinition.Attribute(VPS7ParameterValueConsts.Converter)?.Value;
                return new VPS7ParameterValueWithConverter(definition, owner, converterName);
            }
            return new VPS7ParameterValue(definition, owner);
        }

        /// <summary>
        /// Writes a stored value through ValueAsString with the view notifications and the owner
        /// callback suppressed; dependencies still run.
        /// </summary>
        public void LoadValue(string actualValue)
        {
            _isLoading = true;
            ValueAsString = actualValue;
            _isLoading = false;
        }

        /// <summary>
        /// Rebuilds the choices from a definition in another language, keeping the current value
        /// chosen; when CreateValidValues builds nothing, the previous choices stay.
        /// </summary>
        public void ChangeGsdLanguage(IVPExternalParameterDefinition gsdParameter)
        {
            if (gsdParameter == null)
                return;

            GsdParameter = gsdParameter;
            CreateValidValues(ValueAsString);
            RaisePropertyChanged(nameof(ActiveValidValues));
            RaisePropertyChanged(nameof(ValidValues));
        }
    }
}
