/*
 * Keeps a status variable's two values, the value to write and the value read back from the
 * controller, in two dictionaries keyed by -1. The getters build a default value through the value
 * factory when the slot is empty, and InitValue rebuilds both values after loading. Change
 * notifications from either value object set the last write or last read timestamps.
 * CreateXmlStream and Initialize persist the values, flags, timestamps and reference ids under
 * matching attribute names.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Implementation;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Notification;
using Pelnolia.S7System.S7Value;
using Pelnolia.S7System.S7Value.Base;
using Pelnolia.S7System.S7Value.Factory;
using Pelnolia.S7System.S7Value.Interface;
using Pelnolia.VPSystem.VPFunctions.Xml;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.S7Variable
{
    /// <summary>
    /// S7 status variable class
    /// </summary>
    public class VPS7StatusVariable : VPS7ProjectVariableBase, IVPS7StatusVariable
    {
        #region "Fields"
        /// <summary>
        /// value collection save attribute
        /// </summary>
        protected readonly Dictionary<int, IVPS7VariableValue> ValueCollection = new Dictionary<int, IVPS7VariableValue>();
        ///<summary>
        /// Datum Zeituhr letztem Lesen 
        ///</summary>
        private DateTime _lastReadTime;
        /// <summary>
        /// Datum Zeituhr des letzten Schreibens
        /// </summary>
        private DateTime _lastWriteTime;
        /// <summary>
        /// Lazily filled by HashCode; zero means no code has been drawn yet.
        /// </summary>
        private int _hash;
        #endregion

        #region "Events"
        /// <summary>
        /// Occurs when the variable content within a variabletable changed.
        /// </summary>
        public event DVPVariableTableContextChangeDelegate VariableContentChanged;
        #endregion
        #region "Overwritings"
        /// <summary>
        /// actual value
        /// </summary>
        /// <returns></returns>
        public override IVPS7VariableValue ActualValue
        {
            get
            {
                // Key -1 holds the single actual value; a missing key and a stored null are
                // handled the same way.
                var actualValue = ActualValueCollection.ContainsKey(-1) ? ActualValueCollection[-1] : null;

                if (actualValue == null && DataType != null)
                {
                    var dataType = DataType.DataTypeSpecification.Type;
                    // A TIMER variable gets an S5TIME value object, so its read value is handled
                    // as an S5TIME value.
                    if (dataType == S7DataTypeBaseDefinition.EVPS7DataTypes.TIMER)
                        dataType = S7DataTypeBaseDefinition.EVPS7DataTypes.S5TIME;

                    // The created default is stored before it is returned, so later reads return
                    // the same instance until the collection is cleared.
                    ActualValueCollection[-1] = VPS7VariableValueFactory.Instance.CreateS7Value(this, dataType);
                    actualValue = ActualValueCollection[-1];
                }
                return actualValue;
            }
            set
            {
                // Compares against the base value, not against the lazily created value from this
                // getter.
                if (Equals(base.ActualValue, value))
                {
                    return;
                }
                base.ActualValue = value;
            }
        }
        /// <summary>
        /// IVPS7Variable address
        /// </summary>
        public override string Address
        {
            get
            {
                return base.Address;
            }

            set
            {
                // Surrounding whitespace is removed and null becomes an empty string, so a null
                // address is never passed on to SetBaseAddress.
                SetBaseAddress(value?.Trim() ?? String.Empty);
            }
        }
        /// <summary>
        /// IVPS7Variable name
        /// </summary>
        public override string Name
        {
            get
            {
                return base.Name;
            }

            set
            {
                NameInternal = value;
            }
        }

        /// <summary>
        /// displayformat
        /// </summary>
        /// <returns></returns>
        public override EVPS7VariableValueDisplayFormat DisplayFormat
        {
            get
            {
                return base.DisplayFormat;
            }
            set
            {
                if (Equals(base.DisplayFormat, value))
                {
                    return;
                }
                base.DisplayFormat = value;
            }
        }
        /// <summary>
        /// group name
        /// </summary>
        /// <returns>group name</returns>
        public override string GroupName
        {
            get
            {
                return base.GroupName;
            }

            set
            {
                if (Equals(base.GroupName, value))
                {
                    return;
                }
                base.GroupName = value;
            }
        }
        /// <summary>
        /// variable value
        /// </summary>
        public IVPS7VariableValue Value
        {
            get
            {
                // Key -1 holds the single value to be written; it mirrors the layout of
                // ActualValueCollection.
                var value = ValueCollection.ContainsKey(-1) ? ValueCollection[-1] : null;
                // Without a DataType no default can be built and the getter returns null.
                if (value == null && DataType != null)
                {
                    ValueCollection[-1] = VPS7VariableValueFactory.Instance.CreateS7Value(this, DataType.DataTypeSpecification.Type);
                    value = ValueCollection[-1];
                }

                return value;
            }

            set
            {
                // Reading Value here may first create the default value, so the comparison runs
                // against a real instance.
                var currentValue = Value;
                // When no value exists and none can be built because DataType is null, the
                // assignment is dropped.
                if (currentValue == null) { return; }
                if (Equals(currentValue, value)) { return; }
                ValueCollection[-1] = value;
            }
        }
        #endregion
        #region "properties"
        /// <summary>
        ///  Status Variable wird gelesen
        /// </summary>
        public bool IsReading { get; set; }

        /// <summary>
        /// Status Variable wird geschrieben
        /// </summary> 
        public bool IsWriting { get; set; }
        /// <summary>
        /// Zeitpunkt letztem Lesen
        /// </summary>
        public DateTime LastReadTime
        {
            get
            {
                return _lastReadTime;
            }
            private set
            {
                if (Equals(_lastReadTime, value))
                {
                    return;
                }

                _lastReadTime = value;
            }
        }

        /// <summary>
        /// Zeitpunkt letztem Schreibzugriff
        /// </summary>
        public DateTime LastWriteTime
        {
            get
            {
                return _lastWriteTime;
            }

            private set
            {
                if (Equals(_lastWriteTime, value))
                {
                    return;
                }

                _lastWriteTime = value;
            }
        }


        /// <summary>
        /// the variable's data type
        /// </summary>        
        public S7DataTypeBaseDefinition AddressDataTypeSpec
        {
            get
            {
                // Falls back to the declared data type when AddressInfo is not a
                // VPVariableAddressInfo or carries no base data type.
                return (AddressInfo as VPVariableAddressInfo)?.DataTypeBase ?? DataType.DataTypeSpecification;
            }
        }



        /// <summary>
        /// set the IEC restriction for the variables name
        /// </summary>
        /// <param name="restriction"></param>
        public void SetIecNameRestriction(EVPRestrictLevel restriction)
        {
            IecNameRestriction = restriction;
        }

        /// <summary>
        /// Is the variable dirty?
        /// </summary>
        public bool IsDirty { get; set; }


        /// <summary>
        /// HashCode
        /// </summary>
        /// <returns></returns>
        public int HashCode
        {
            get
            {
                // A value drawn only once per instance, from a new Guid, rather than computed from
                // the variable's content.
                if (_hash == 0)
                {
                    _hash = Guid.NewGuid().GetHashCode();
                }

                return _hash;
            }
        }


        /// <summary>
        /// the variable's id in variable table of the plc
        /// </summary>
        public Guid VariableReferenceId { get; set; }


        /// <summary>
        /// the variables id in symbol table of the db
        /// </summary>
        public Guid DatablockSymbolReferenceId { get; set; }


        /// <summary>
        /// indicator that this variable moved to dirty buffer that doesnt reflect correct values anymore
        /// </summary>
        public bool IsDirtyAccess { get; set; }
        #endregion
        #region "Methods"


        /// <summary>
        /// createXmlStream
        /// </summary>
        /// <param name="createNewGuid"></param>
        /// <returns></returns>
        public override XElement CreateXmlStream(bool createNewGuid)
        {
            XElement theNode = base.CreateXmlStream(createNewGuid);


            // The write value and the read value are stored as strings and parsed back through
            // InitValue when loading.
            theNode?.SetAttributeValue("initValue", Value.ValueAsString);
            theNode?.SetAttributeValue("actualValue", ActualValue.ValueAsString);
            theNode?.SetAttributeValue("exposition", (int)DisplayFormat);
            theNode?.SetAttributeValue("reading", IsReading);
            theNode?.SetAttributeValue("writing", IsWriting);
            // The attributes "isReading" and "isWriting" hold the timestamps as UTC values, while
            // "reading" and "writing" hold the flags; Initialize reads them under the same names.
            theNode?.SetAttributeValue("isReading", VPDataConvertFunction.GetUtcTimeStamp(LastReadTime));
            theNode?.SetAttributeValue("isWriting", VPDataConvertFunction.GetUtcTimeStamp(LastWriteTime));
            theNode?.SetAttributeValue("variableRefId", VariableReferenceId);
            theNode?.SetAttributeValue("datablockSymbolRefId", DatablockSymbolReferenceId);
            theNode?.SetAttributeValue("dirtyAccess", IsDirtyAccess);
            return theNode;
        }

        /// <summary>
        /// objectchanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="message"></param>
        protected override void OnObjectChangedEventHandler(object sender, EVPStatusChangeType message)
        {
            base.OnObjectChangedEventHandler(sender, message);

            // Only property changes move the timestamps; other change types pass through to the
            // base handling alone.
            if (message == EVPStatusChangeType.RaisePropertyChanged)
            {
                // The write value is checked first and returns, so a sender matching it never
                // updates the read time.
                if (Equals(sender, Value))
                {
                    LastWriteTime = DateTime.Now;
                    return;
                }
                // Accessing ActualValue here may create the default read value if none exists yet.
                if (Equals(sender, ActualValue))
                {
                    LastReadTime = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Rebuilds both values from their stored strings; empty strings leave the new defaults in
        /// place.
        /// </summary>
        private void InitValue(string writeValue, string actualvalue)
        {
            if (DataType.DataTypeSpecification == null) { return; }

            // Assigning null stores null in the slot, so the later assignment starts from an empty
            // value rather than the old one.
            Value = null;
            ActualValueCollection.Clear();

            var dataType = DataType.DataTypeSpecification.Type;
            // When OfType is set, its data type decides the value object type instead of the
            // variable's own type.
            if (DataType.OfType != null)
            {
                dataType = DataType.OfType.DataTypeSpecification.Type;
            }
            if (dataType == S7DataTypeBaseDefinition.EVPS7DataTypes.TIMER)
            {
                dataType = S7DataTypeBaseDefinition.EVPS7DataTypes.S5TIME;
            }

            // The created value is stored through the setter; the getter rebuilds a default first
            // because the slot is null.
            Value = VPS7VariableValueFactory.Instance.CreateS7Value(this, dataType);

            if (!String.IsNullOrEmpty(writeValue))
            {
                Value.Value = writeValue;
            }
            // ActualValue is rebuilt through its getter after the clear above, using the
            // variable's own data type rather than the OfType type.
            if (ActualValue != null && !String.IsNullOrEmpty(actualvalue))
            {
                ActualValue.Value = actualvalue;
            }
        }


        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="data"></param>
        protected override void Initialize(XElement data)
        {
            try
            {
                // Reset before the null check, so even a call without data leaves the name
                // restriction at None.
                IecNameRestriction = EVPRestrictLevel.None;
                if (data == null) { return; }

                base.Initialize(data);
                // Runs after the base load so the address read from the data is available for
                // substitution.
                VPProjectVariableHelper.SubstituateAddress(this);
                IsReading = data.Attribute("reading").GetBool(false);
                IsWriting = data.Attribute("writing").GetBool(false);
                // Assigned to the fields directly so loading does not pass through the private
                // setters.
                _lastReadTime = (VPDataConvertFunction.GetLocalTime(data.Attribute("isReading").GetNumeric<Int64>()));
                _lastWriteTime = (VPDataConvertFunction.GetLocalTime(data.Attribute("isWriting").GetNumeric<Int64>()));
                VariableReferenceId = data.Attribute("variableRefId").GetGuid();
                DatablockSymbolReferenceId = data.Attribute("datablockSymbolRefId").GetGuid();
                IsDirtyAccess = data.Attribute("dirtyAccess").GetBool();

                // Values
                if (data.Attribute("exposition") == null) { DisplayFormat = EVPS7VariableValueDisplayFormat.DisplayBaseFormat; }
                else
                {
                    // The stored integer is cast without a range check, so any number in the file
                    // becomes the display format.
                    DisplayFormat = (EVPS7VariableValueDisplayFormat)data.Attribute("exposition").GetNumeric<int>();
                }
                // Setvalue

                InitValue(data.Attribute("initValue").GetString(), data.Attribute("actualValue").GetString());
            }
            catch (System.Exception excep)
            {
                // A failure is only logged; properties set before the exception keep their loaded
                // values.
                VPLoggingFunctions.Error(this, excep.Message);
            }
        }
        #endregion

        /// <summary>
        /// clear values
        /// </summary>
        /// <param name="actualValues"></param>
        public void ClearValues(bool actualValues)
        {
            // True clears the read value, false the write value; in both cases the matching getter
            // builds a fresh default on the next read.
            if (actualValues) { ActualValueCollection?.Clear(); }
            else
            {
                ValueCollection?.Clear();
            }
        }
    }
}
