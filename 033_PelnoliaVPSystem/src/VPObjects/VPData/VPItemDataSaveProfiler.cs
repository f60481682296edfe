using System;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Logging;
using static Pelnolia.VPSystem.VPManagement.VPDataConvertFunction;

namespace Pelnolia.VPSystem.VPObjects.VPData
{
    /// <summary>
    /// The VPItemDataSaveProfiler.
    /// </summary>
    public class VPItemDataSaveProfiler
    {
        /// <summary>
        /// The instance.
        /// </summary>
        public static VPItemDataSaveProfiler Instance = new VPItemDataSaveProfiler();

        /// <summary>
        /// Initializes a new instance of the <see cref="VPItemDataSaveProfiler"/> class.
        /// </summary>
        VPItemDataSaveProfiler()
        {
            // IsOptimizingEnable is read by VPItemDataConfiguration.SetValue: while it is true,
            // values equal to the stored ones are not written, so unchanged content keeps its
            // status.
            IsOptimizingEnable = true;
            IsDebugMessagesEnable = false;
        }

        /// <summary>
        /// Error Profiler development only.
        /// </summary>
        /// <value>
        /// Error Profiler development only.
        /// </value>
        public bool IsOptimizingEnable { get; set; }

        /// <summary>
        /// Error debug only.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is debug messages enable; otherwise, <c>false</c>.
        /// </value>
        public bool IsDebugMessagesEnable { get; set; }

        /// <summary>
        /// Gets or sets the set status counter.
        /// </summary>
        /// <value>
        /// The set status counter.
        /// </value>
        public uint SetStatusCounter { get; set; }

        /// <summary>
        /// Gets or sets the start time model.
        /// </summary>
        /// <value>
        /// The start time.
        /// </value>
        public DateTime StartTimeModel { get; set; }

        /// <summary>
        /// Gets or sets the end time model.
        /// </summary>
        /// <value>
        /// The end time.
        /// </value>
        public DateTime EndTimeModel { get; set; }

        /// <summary>
        /// Gets or sets the start time SQL.
        /// </summary>
        /// <value>
        /// The start time SQL.
        /// </value>
        public DateTime StartTimeSql { get; set; }

        /// <summary>
        /// Gets or sets the end time SQL.
        /// </summary>
        /// <value>
        /// The end time SQL.
        /// </value>
        public DateTime EndTimeSql { get; set; }

        /// <summary>
        /// Die Beginnzeit wird festgehalten.
        /// </summary>
        public void SaveModelStart()
        {
            SetStatusCounter = 0;
            StartTimeModel = DateTime.Now;
        }

        /// <summary>
        /// Die Endzeit wird festgehalten.
        /// </summary>
        public void SaveModelEnd()
        {
            EndTimeModel = DateTime.Now;
        }

        /// <summary>
        /// Die Beginnzeit Sql wird festgehalten.
        /// </summary>
        public void SaveSqlStart()
        {
            // Resets the same counter as SaveModelStart.
            SetStatusCounter = 0;
            StartTimeSql = DateTime.Now;
        }

        /// <summary>
        /// Die Endzeit Sql wird festgehalten.
        /// </summary>
        public void SaveSqlEnd()
        {
            EndTimeSql = DateTime.Now;
        }

        /// <summary>
        /// Checks the save data if value has changed.
        /// </summary>
        /// <param name="data">data property.</param>
        /// <param name="attributeName">The attribute name.</param>
        /// <param name="value">The value.</param>
        /// <param name="attributeIdentifier">The attribute identifier.</param>
        /// <param name="valueType">The actual value type.</param>
        /// <returns>True - Value match.</returns>
        internal bool CheckSaveData(VPItemDataConfiguration data, string attributeName, object value, string attributeIdentifier = "value", EVPValueType valueType = EVPValueType.UNKNOWN)
        {
            // Any exception while comparing is swallowed and reported as "not identical", so the
            // caller writes the value anyway.
            var identical = false;
            try
            {
                // Binary values are compared byte by byte instead of as strings.
                if (valueType == EVPValueType.BINARY && data.Data.ContainsKey(attributeName))
                {
                    VPItemDataContent content = data.Data[ attributeName];
                    if (content.Data.ContainsKey(attributeIdentifier))
                    {
                        var valueA = (byte[])content.GetValueInstance(attributeIdentifier).Value;
                        var valueB = (value as byte[]);
                        byte[] orgData = valueA;
                        // A result of -1 from CompareByteArrays counts as different; every other
                        // result counts as equal.
                        if (Pelnolia.VPSystem.VPFunctions.GeneralFunctions.CompareByteArrays(valueB, orgData) == -1)
                        {
                            return false;
                        }
                        return true;
                    }
                }

                // The stored side is always the string form. For example, an int 5 and a stored
                // "5" are unequal as objects and are then matched by parsing.
                string currentValue = data.GetValue(attributeName, attributeIdentifier);
                identical = CompareValue(attributeName, value, currentValue, valueType);
            }
            catch (Exception)
            {

            }
            return identical;
        }

        /// <summary>
        /// The generic equals method with try typecast.
        /// </summary>
        /// <param name="property">property for identify.</param>
        /// <param name="valueA">old.</param>
        /// <param name="valueB">new.</param>
        /// <param name="valueType">The actual value type.</param>
        /// <returns><c>false</c> if value has changed;<c>true</c> if value identical.</returns>
        internal bool CompareValue(string property, object valueA, object valueB, EVPValueType valueType)
        {
            // valueA is the new value and valueB the stored one; as the catch in CheckSaveData
            // shows, a parse failure below reaches the caller as an exception.
            if (Object.Equals(valueA, valueB) == false)
            {
                if (valueA != null && valueB != null)
                {
                    // Only bool, byte, ushort, int and uint are parsed from the stored string.
                    // Other value types, such as Guid or double, count as changed unless valueType
                    // is BYTE.
                    if (valueA.GetType().IsValueType)
                    {
                        if (valueA is bool && valueB is string)
                        {
                            if (Object.Equals(valueA, bool.Parse((string)valueB)))
                                return true;
                        }
                        else if (valueA is byte && valueB is string)
                        {
                            if (Object.Equals(valueA, byte.Parse((string)valueB)))
                                return true;
                        }
                        else if (valueA is ushort && valueB is string)
                        {
                            if (Object.Equals(valueA, ushort.Parse((string)valueB)))
                                return true;
                        }
                        else if (valueA is int && valueB is string)
                        {
                            if (Object.Equals(valueA, int.Parse((string)valueB)))
                                return true;
                        }
                        else if (valueA is uint && valueB is string)
                        {
                            if (Object.Equals(valueA, uint.Parse((string)valueB)))
                                return true;
                        }
                        else
                        {
                            // With valueType BYTE, an unboxing cast is used; it throws when valueA
                            // is not really a byte.
                            if (valueType == EVPValueType.BYTE)
                            {
                                byte valueA1 = (byte)valueA;
                                byte valueB1 = byte.Parse((string)valueB);
                                if (Object.Equals(valueA1, valueB1))
                                    return true;
                            }
                        }
                    }
                    else if (valueA is XElement && valueB is string)
                    {
                        XElement valueAXElement = valueA as XElement;
                        XElement valueBXElement = XElement.Parse((string)valueB);
                        // First try a structural comparison of the element with the parsed stored
                        // XML.
                        if (XElement.DeepEquals(valueAXElement, valueBXElement))
                            return true;
                        else
                        {
                            try
                            {
                                // Second try: both sides are serialized with SaveOptions.None and
                                // parsed again, so formatting differences from the first parse can
                                // still end up equal.
                                valueB = valueBXElement.ToString(SaveOptions.None);
                                valueAXElement = XElement.Parse(((XElement)valueA).ToString(SaveOptions.None));
                                valueBXElement = XElement.Parse(valueB as string);
                                if (XElement.DeepEquals(valueAXElement, valueBXElement))
                                    return true;
                            }
                            catch (Exception ex1)
                            {
                                VPLoggingFunctions.Error(this, ex1);
                            }
                        }
                    }
                }
                // A null on only one side, or any type pair not handled above, counts as changed.
                return false;
            }
            return true;
        }
    }
}
