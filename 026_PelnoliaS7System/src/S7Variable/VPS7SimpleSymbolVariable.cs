/*
 * Defines a symbol variable that keeps its own name, address, comment and technical name in fields
 * instead of using the base class logic. It reaches its project and consistency context through
 * callbacks passed to the constructor. Its setters raise only local property notifications and do
 * not trigger the base global events or observer calls. Initialize and CreateXmlStream extend the
 * base XML handling with the operand type and the technical name.
 */
using System;
using System.Xml.Linq;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Extension.Element;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype;
using Pelnolia.VPSystem.VPFunctions.Xml;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.S7System.S7Variable
{
    [Serializable]
    public sealed class VPS7SimpleSymbolVariable : VPS7ProjectVariableBase, IVPItemUIOwnerChildren
    {
        #region fields
        private string _simplename;
        private string _techName;
        private readonly Func<IVPS7Project> _projectContextCallback;
        private string _address;
        private readonly Func<IVPItemUIOwner> _getConsistencyCallback;
        private readonly Func<IVPConsistencyMemberBlock> _getConsistencyMemberCallback;
        #endregion

        /// <summary>
        /// The callback is invoked on every read, with none of the base class caching.
        /// </summary>
        public override IVPS7Project S7ProjectInstance => _projectContextCallback.Invoke();

        #region properties
        public string TechName
        {
            get { return _techName; }
            set
            {
                if (string.IsNullOrEmpty(value)) value = string.Empty;

                if (Equals(_techName, value))
                    return;

                // Null becomes empty, and values longer than eight characters are cut; e.g.
                // "ABCDEFGHIJ" becomes "ABCDEFGH".
                _techName = value.Length > 8 ? value.Substring(0, 8) : value;
            }
        }

        IVPItemUIOwner IVPItemUIOwnerChildren.ItemUIOwnerContext => _getConsistencyCallback?.Invoke();
        /// <summary>
        /// Derived from whatever project the callback returns at the time of the read.
        /// </summary>
        public IVPCpuDevice ContextCpuDevice => ((VPElement)S7ProjectInstance)?.GetCpuDeviceOwner();
        
        IVPConsistencyMember IVPItemUIOwnerChildren.ConsistencyMemberContext => _getConsistencyMemberCallback?.Invoke();
        #endregion

        public VPS7SimpleSymbolVariable(Func<IVPS7Project> getProjectContextCallback, Func<IVPItemUIOwner> getConsistencyOwnerCallback, Func<IVPConsistencyMemberBlock> getConsistencyMemberCallback)
        {
            _projectContextCallback = getProjectContextCallback;
            _getConsistencyCallback = getConsistencyOwnerCallback;
            _getConsistencyMemberCallback = getConsistencyMemberCallback;

            IecNameRestriction = EVPRestrictLevel.Smart;
            _techName = string.Empty;

            // If a data type already exists at construction, its notifications are suspended.
            if (DataType != null) DataType.SuspendNotification = true;
        }

        #region overrides
        public override string DataTypeTag
        {
            get { return DataType.TagName; }
            set
            {
                // The tag is stored on DataType itself; null is ignored, and a change raises both
                // the DataTypeTag and DataType notifications.
                if (DataType.TagName.Equals(value) || value == null) return;

                DataType.TagName = value;

                this.RaisePropertyChanged(p => p.DataTypeTag, false);
                this.RaisePropertyChanged(p => p.DataType, false);
            }
        }
        
        public override string Address
        {
            get { return _address; }
            set
            {
                // There is no equality check or trimming, and the base address parsing and events
                // are bypassed; a consistency check is queued only if a provider already exists.
                _address = value;
                ConsistencyProviderInternal?.QueueConsistencyCheck();
            }
        }

        public override string Name
        {
            get { return _simplename; }
            set
            {
                if (Equals(value, _simplename))
                    return;

                // Stored as given, without trimming and without updating PreviousName.
                _simplename = value;

                this.RaisePropertyChanged(p => p.Name, false);
            }
        }

        public override string OwnerName
        {
            get
            {
                // Falls back to the address when no technical name is set, so diagnostics can
                // still identify the symbol.
                return !string.IsNullOrWhiteSpace(TechName) ? TechName : Address;
            }
        }
        
        /// <summary>
        /// Plain storage: comment changes neither notify observers nor raise events.
        /// </summary>
        public override string Comment { get; set; }

        /// <summary>
        /// No per-column validation message is ever reported.
        /// </summary>
        public override string this[string columnName] => null;

        public override bool HasError => base.HasError || IsNameError || IsAddressError;
        #endregion

        #region method overrides
        protected override void Initialize(XElement data)
        {
            base.Initialize(data);

            if (data != null)
            {
                // The operand type is read as a number and narrowed through ushort before the enum
                // cast.
                OperandType = (EVPS7VariableOperandType)(ushort)data.Attribute(XName.Get("operandtype")).GetNumeric();
                // Assigned through the TechName setter, so the stored value is truncated to eight
                // characters.
                TechName = data.Attribute(XName.Get("technicalName")).GetString();
            }
        }

        public override XElement CreateXmlStream()
        {
            var element = base.CreateXmlStream();

            // Written as its integer value, which Initialize reads back as a number.
            element.SetAttributeValue(XName.Get("operandtype"), (int)OperandType);
            element.SetAttributeValue(XName.Get("technicalName"), TechName);

            return element;
        }

        public void SetIecRestrictionExplicite(EVPRestrictLevel level)
        {
            IecNameRestriction = level;
        }
        #endregion
    }
}
