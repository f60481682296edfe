/*
 * Contract for a parameter's value: current and default value as raw, converted and UI strings
 * plus object, int and bool views, and the data type. It also carries bit and byte placement,
 * numeric limits, allowed values and dependencies on other parameters. Validation errors go
 * through IDataErrorInfo, which lets data-bound UIs request an error string for each property
 * name.
 */
using System;
using System.Collections.Generic;
using Pelnolia.S7System.S7Configuration.ExternalDefinitions;
using Pelnolia.S7System.S7Configuration.Implementations;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.S7Configuration
{
    public interface IVPS7ParameterValue : System.ComponentModel.IDataErrorInfo
    {
        bool IsDefault { get; }
        bool IsEditable { get; set; }
        IVPS7ParameterOwner Owner { get; }
        /// <summary>
        /// Datentypdefinition
        /// </summary>
        S7DataTypeBaseDefinition DataType { get; set; }

        string DefaultValueAsString { get; set; }
        string DefaultValueAsConvertedString { get; set; }
        string ValueAsString { get; set; }
        string ValueAsConvertedString { get; set; }
        /// <summary>
        /// das darzustellende Objekt
        /// </summary>
        object ValueAsObject { get; set; }
        int ValueAsInt { get; }
        bool ValueAsBool { get; }
        /// <summary>
        /// Abhängigkeiten
        /// </summary>
        List<int> DependencyIds { get; }
        /// <summary>
        /// Anzahl der zu belegenden Bytes
        /// </summary>
        int ByteLenght { get; set; }
        /// <summary>
        /// Startposition in Bits
        /// </summary>
        byte BitPosition { get; set; }
        byte EndBit { get; set; }
        /// <summary>
        /// Startposition in Byte
        /// </summary>
        int BytePosition { get; set; }
        /// <summary>
        /// The limits are held as doubles; their string and converted-string views are read-only.
        /// </summary>
        double MaxValue { get; set; }
        double MinValue { get; set; }
        string MaxValueAsString { get; }
        string MaxValueAsConvertedString { get; }
        string MinValueAsString { get; }
        string MinValueAsConvertedString { get; }
        IVPExternalParameterDefinition GsdParameter { get; }
        string RefValueAsString { get; set; }

        IEnumerable<VPS7ParameterValidValue> ValidValues { get; }

        string ValueAsUiString { get; }

        /// <summary>
        /// The active valid-values set and its selected entry are settable, unlike the ValidValues
        /// enumeration.
        /// </summary>
        VPS7ParameterValidValues ActiveValidValues { get; set; }

        VPS7ParameterValidValue ActiveValidValue { get; set; }

        IVPS7ParameterValueDependencies Dependencies { get; }

        string EnumValueAsString { get; }
        VPS7ParameterValidValuesCollection ValidValuesCollection { get; set; }
        string DefaultValueAsUiString { get; set; }
        bool SkipUpdateDependencies { get; set; }
        bool IsIntervallDefined { get; }

        /// <summary>
        /// Lock and Unlock are declared as a pair, neither taking arguments.
        /// </summary>
        void Lock();
        void Unlock();
        /// <summary>
        /// HandleDependencyRequest and EnqueueDependencyRequest accept the same
        /// Action&lt;IVPS7Parameter&gt; signature.
        /// </summary>
        void HandleDependencyRequest(Action<IVPS7Parameter> dependencyAction);
        void EnqueueDependencyRequest(Action<IVPS7Parameter> dependencyAction);

        /// <summary>
        /// Takes the stored value as a string.
        /// </summary>
        void LoadValue(string actualValue);

        /// <summary>
        /// Takes a replacement external definition, as IVPS7Parameter.ChangeGsdLanguage does.
        /// </summary>
        void ChangeGsdLanguage(IVPExternalParameterDefinition gsdParameter);
    }
}
