/*
 * Models a symbolic S7 variable that can be tied to a scope block and linked to a hardware
 * variable. The scope is held both as a resolved element and as an id plus a name. Setting the
 * element fills in the id and name, and setting the id looks the element up among the project's
 * blocks. Linking a hardware variable subscribes change observers on both sides and makes the
 * variable non-removable. Setters raise dynamic change events on the owner. The scope, link and
 * target-table ids round-trip through XML attributes, and address validation rewrites block
 * addresses into a fixed form.
 */
using Pelnolia.VPSystem.VPManagement;
using System;
using System.Linq;
using Pelnolia.S7System.Contracts.Variables;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.Extension.Element;
using Pelnolia.S7System.Extension.Compiler;
using Pelnolia.S7System.Implementation;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Notification;
using Pelnolia.S7System.Properties;
using Pelnolia.S7System.S7Block;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPFunctions.Xml;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPElements;
using System.Xml.Linq;

namespace Pelnolia.S7System.S7Variable
{
    /// <summary> defines the symbol variable </summary>
    public class VPS7SymbolVariable : VPS7ProjectVariableBase, IVPS7SymbolVariable
    {
        /// <summary>
        /// Block element currently chosen as scope; null means global scope, in which case ScopeId
        /// is Guid.Empty.
        /// </summary>
        private VPElement _scopeReference;
        private Guid _scopeId;
        private IVPS7ProjectVariable _hwVariableReference;
        /// <summary>
        /// Handle returned when this variable's observer subscribes to the hardware variable,
        /// disposed when the link is replaced or cleared.
        /// </summary>
        private IDisposable _hwVariableSubscription;
        private Guid _targetTable;

        /// <summary> Gets or sets the reference to the output element</summary>
        /// <value>The reference</value>
        public VPElement ScopeReference
        {
            get { return _scopeReference; }
            set
            {
                // The field is assigned before ScopeId is set, so when ScopeId resolves the same
                // block and assigns it back here, the Equals check returns early instead of
                // looping.
                if(Equals(_scopeReference, value)) return;
                _scopeReference = value;
                if(_scopeReference != null)
                {
                    ScopeName = _scopeReference.ItemUI.UiCaption;
                    ScopeId = _scopeReference.ItemData.DataGuid;
                }
                else
                {
                    // Clearing the scope falls back to the localized global label and an empty id,
                    // which the ScopeId setter treats as "no reference".
                    ScopeName = LangLoader.GetText(20001014, "@Global");
                    ScopeId = Guid.Empty;
                }
                // Revalidated on every scope change, because ValidateAddress rewrites the address
                // and sets address errors for the current scope.
                ValidateAddress();
            }
        }

        /// <summary> Gets or sets the output element data guid </summary>
        /// <value>The reference id</value>
        public Guid ScopeId
        {
            get { return _scopeId; }
            set
            {
                if(Equals(_scopeId, value)) return;
                _scopeId = value;
                // An empty id clears only the element field directly, leaving ScopeName as it was;
                // a non-empty id resolves the element through SubstituateScope, which may
                // overwrite ScopeName with the found block's caption.
                if(_scopeId == Guid.Empty) _scopeReference = null;
                else SubstituateScope();
                this.RaisePropertyChanged("ScopeId");
                // Same handler key and call shape as the GroupName and Address setters,
                // distinguished by the Scope change context.
                VPDynamicEventManager.Instance.InvokeHandler(Owner,
                    "{02948E1A-ED10-4446-9556-3E45540CA667}", this, EVPVariableChangeContext.Scope);
            }
        }

        /// <summary>Gets or sets the output name</summary>
        /// <value>The output name</value>
        public string ScopeName { get; set; }

        /// <summary>
        /// Text for display: the localized global label when no scope element is held, otherwise
        /// the block caption and its tree caption joined by " - ".
        /// </summary>
        public string ScopeText
        {
            get
            {
                if(ScopeReference == null) return LangLoader.GetText(20001014, "@Global");
                return ScopeReference.ItemUI.UiCaption + " - " + ScopeReference.ItemUI.ItemTree.TreeCaption;
            }
        }

        /// <summary> Defines the name of the group</summary>
        public override string GroupName
        {
            get { return base.GroupName; }
            set
            {
                if(Equals(base.GroupName, value)) return;
                base.GroupName = value;
                // The base value is stored even when the owner is missing or its notifications are
                // off; only the change notification, the group move and the event are skipped.
                if(Owner == null || !Owner.NotificationActive) return;
                this.RaisePropertyChanged("GroupName");
                // Initialize sets SuspendGroupMove while loading, so groups read from XML do not
                // trigger MoveToVariableGroup.
                if(!SuspendGroupMove)
                    Owner.MoveToVariableGroup(this);
                VPDynamicEventManager.Instance.InvokeHandler(Owner,
                    "{02948E1A-ED10-4446-9556-3E45540CA667}", this, EVPVariableChangeContext.VarType);
            }
        }



        /// <summary>
        ///     Gets or sets the name of the variable element.
        /// </summary>
        /// <value>The name of the variable element.</value>
        public override string Name
        {
            get { return base.Name; }
            set
            {
                if (Equals(base.Name, value)) return;
                base.Name = value;
                // ExecuteObservers runs only on a real change; an equal value returns above
                // without notifying.
                ExecuteObservers();
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [availability visu].
        /// </summary>
        /// <value><c>true</c> if [availability visu]; otherwise, <c>false</c>.</value>
        public override bool AvailabilityVisu
        {
            get { return base.AvailabilityVisu; }
            set
            {
                if (Equals(base.AvailabilityVisu, value)) return;
                base.AvailabilityVisu = value;
                ExecuteObservers();
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [availability OPC]. 
        /// </summary>
        /// <value><c>true</c> if [availability VO c]; otherwise, <c>false</c>.</value>
        public override EVPOpcUaOpcUaAvailability AvailabilityOpcUa
        {
            get { return base.AvailabilityOpcUa; }
            set
            {
                if (Equals(base.AvailabilityOpcUa, value)) return;
                base.AvailabilityOpcUa = value;
                ExecuteObservers();
            }
        }

        /// <summary> Defines the original variable name </summary>
        public override string OrignalName
        {
            get { return base.OrignalName; }
            set
            {
                if(Equals(base.OrignalName, value)) return;
                base.OrignalName = value;
                ExecuteObservers();
            }
        }

        /// <summary>
        /// Exposes the base group name read-only; the setter discards any value, so assigning
        /// through this property leaves GroupName unchanged.
        /// </summary>
        public string GroupNameStream
        {
            get { return base.GroupName; }
            set { }
        }
        /// <summary> Defines the reference to the hardware variable </summary>
        public IVPS7ProjectVariable HwVariableReference
        {
            get { return _hwVariableReference; }
            set
            {
                if(Equals(_hwVariableReference, value)) return;
                // When the link is cleared, the no-argument UnsubscribeObservers runs here and
                // again inside UnsubscribeObservers(old) below, and the stored id is reset to
                // empty.
                if(value == null)
                {
                    UnsubscribeObservers();
                    HwVariableReferenceId = Guid.Empty;
                }
                // The previous reference is captured before assignment so its subscription handle
                // can be disposed after the field points at the new variable.
                var oldHwVariableReference = _hwVariableReference;
                _hwVariableReference = value;
                UnsubscribeObservers(oldHwVariableReference);
                if(_hwVariableReference != null)
                {
                    // Subscriptions are made only after the field holds the new reference, because
                    // SubscribeObservers reads _hwVariableReference.
                    SubscribeObservers();
                    HwVariableReferenceId = _hwVariableReference.Id;
                }
                // A symbol variable linked to hardware cannot be removed; it becomes removable
                // again once the link is cleared.
                IsRemoveable = _hwVariableReference == null;
            }
        }

        /// <summary> Gets or sets the target table to synchronize to </summary>
        public Guid TargetTableId
        {
            get { return _targetTable; }
            set
            {
                if(_targetTable.Equals(value)) return;
                _targetTable = value;
                // The local property notification is raised on every change; the dynamic event
                // below needs an owner with active notifications.
                OnPropertyChanged("TargetTableId");
                if(Owner == null || !Owner.NotificationActive) return;
                // Unlike the other setters, this event uses a different handler key and passes a
                // VPVariableChangedArguments object carrying the TargetTableId context.
                VPDynamicEventManager.Instance.InvokeHandler(Owner, "{04CE85AC-FE63-48E2-8FE1-54EDE6A08FDF}",  new VPVariableChangedArguments(Owner, this, EVPVariableChangeContext.TargetTableId));
            }
        }

        public string Source { get; set; }

        /// <summary> Gets or sets the id of the addressed variable </summary>
        public Guid HwVariableReferenceId { get; set; }

        /// <summary> Gets the addressed hardware variable </summary>
        public override IVPS7VariableOwner Owner
        {
            get { return base.Owner; }
            set
            {
                if(Equals(base.Owner, value)) return;
                base.Owner = value;
                if(Owner == null) return;
                // Owners of the all-variables interface type are accepted as they are.
                if(Owner.InterfaceType == EVDViewModelInterfaceType.AllVariablesSymbolicInterface) return;
                if(Owner.InterfaceType == EVDViewModelInterfaceType.HardwareSymbolicInterface || Owner.InterfaceType == EVDViewModelInterfaceType.ProjectSymbolicInterface)
                {
                    // Assigning Owner re-enters this setter; a table of the all-variables type
                    // returns at the check above. If the helper finds none, the ?? keeps the same
                    // owner and the Equals check ends the recursion.
                    Owner = VPSymbolicSynchronisationHelper.GetVariableTable(Owner, EVDViewModelInterfaceType.AllVariablesSymbolicInterface) ?? Owner;
                    // The message is formatted after the reassignment, so "Actual" reports the
                    // interface type of the owner now held.
                    VPLoggingFunctions.Error(this, string.Format("ATTENTION! The owner instance releation is invalid! Actual: {0} Expected: {1}", Owner.InterfaceType, EVDViewModelInterfaceType.AllVariablesSymbolicInterface));
                }
            }
        }

        /// <summary> Initializes a new instance of the <see cref="VPS7SymbolVariable" /> class. </summary>
        public VPS7SymbolVariable()
        {
            // A new variable has no hardware link yet, matching the rule that only unlinked
            // variables are removable.
            IsRemoveable = true;
        }

        /// <summary> Concrete specialization</summary>
        /// <value>The address .</value>
        public override string Address
        {
            get { return base.Address; }
            set
            {
                try
                {
                    if (Equals(base.Address, value)) return;
                    // With no owner and an empty value, nothing is stored; only the address error
                    // properties are re-raised so bound views refresh.
                    if (Owner == null && string.IsNullOrEmpty(value))
                    {
                        this.RaisePropertyChanged("IsAddressError");
                        this.RaisePropertyChanged("InValidAddressError");
                        return;
                    }
                    // Null is stored as an empty string and other values are trimmed, so " M0.0 "
                    // becomes "M0.0".
                    SetBaseAddress(value == null ? string.Empty : value.Trim());
                    ExecuteObservers();
                    VPProjectVariableHelper.SubstituateAddress(this);
                    // Operand-type notifications are suppressed while the instance is initializing
                    // from XML.
                    if (!IsInitializing)
                    {
                        this.RaisePropertyChanged("OperandType");
                        this.RaisePropertyChanged("OperandTypeAsString");
                    }
                    VPDynamicEventManager.Instance.InvokeHandler(Owner, "{02948E1A-ED10-4446-9556-3E45540CA667}", this, EVPVariableChangeContext.Address);
                }
                catch (System.Exception ex) { new VPSystemException(this, "::Address", ex).Flush(); }
            }
        }


        /// <summary>
        /// Creates the XML frame
        /// </summary>
        /// <returns>An XML instance with all required data for declaration</returns>
        public override XElement CreateXmlStream()
        {
            var xml = base.CreateXmlStream();
            if(xml != null)
            {
                // These four attribute names are the ones Initialize reads back, so renaming one
                // here requires the same change there.
                xml.SetAttributeValue("scope_id", ScopeId);
                xml.SetAttributeValue("scope", ScopeName);
                xml.SetAttributeValue("hardwareVariableRefId", HwVariableReferenceId);
                xml.SetAttributeValue("targetTableRefId", TargetTableId);
            }
            return xml;
        }

        /// <summary> Validates the properties of the current instance. </summary>
        /// <param name="columnName">The column name.</param>
        /// <returns>Defines the error message</returns>
        public override string this[string columnName]
        {
            get
            {
                string retVal = null;
                try
                {
                    // The ScopeId column never reports a message itself; it triggers
                    // ValidateAddress, which records errors through SetError.
                    if(columnName == "ScopeId")
                    {
                        ValidateAddress();
                        return null;
                    }
                    return base[columnName];
                }
                catch (System.Exception ex)
                {
                    VPDebugProvider.Fail(ex.Message, null);
                }
                finally
                {
                    // HasError and Error are re-raised on every lookup, including the early
                    // returns and the exception path, which yields null.
                    this.RaisePropertyChanged("HasError");
                    this.RaisePropertyChanged("Error");
                }
                return retVal;
            }
        }

        /// <summary> Substituates the ouput reference object from IDs</summary>
        private void SubstituateScope()
        {
            if(ScopeId == Guid.Empty) return;
            // Resolution needs the owner to be a VPElement to reach a project; otherwise the
            // element stays unresolved while the id is kept.
            var parentElement = Owner as VPElement;
            if(parentElement == null) return;
            var project = parentElement.GetS7Project() ?? parentElement.OwnerProject.GetS7ProjectInstance<IVPS7Project>(); ;
            // Matches a block by data guid first, then by caption equal to ScopeName. The result
            // goes through the ScopeReference setter, which copies the found block's caption and
            // id back. When nothing matches and no element was held, the null assignment returns
            // early.
            if(project != null) ScopeReference = project.Blocks.FirstOrDefault(s7Block => s7Block.ItemData.DataGuid.Equals(ScopeId)) ?? project.Blocks.FirstOrDefault(s7Block => Equals(s7Block.ItemUI.UiCaption, ScopeName));
        }

        /// <summary> Initializes the specified XML stream. </summary>
        /// <param name="data">The XML stream.</param>
        protected override void Initialize(XElement data)
        {
            try
            {
                if(data == null) return;
                SuspendGroupMove = true;
                base.Initialize(data);
                // ScopeName is read before ScopeId because setting ScopeId triggers
                // SubstituateScope, whose fallback match uses the name.
                ScopeName = data.Attribute("scope").GetString();
                ScopeId = data.Attribute("scope_id").GetGuid();
                // Only the id of the hardware link is restored; HwVariableReference itself is not
                // resolved here, so no observers are subscribed during load.
                HwVariableReferenceId = data.Attribute("hardwareVariableRefId").GetGuid();
                TargetTableId = data.Attribute("targetTableRefId").GetGuid();
                var id = Guid.Empty;
                // Removable exactly when no hardware variable id was stored.
                IsRemoveable = id.Equals(HwVariableReferenceId);
            }
            catch (System.Exception ex)
            {
                VPLoggingFunctions.Error(this, ex);
            }
            finally
            {
                // Reset in finally so a failed load does not leave group moves suspended.
                SuspendGroupMove = false;
            }
        }

        /// <summary> Subscribes the observers. </summary>
        private void SubscribeObservers()
        {
            // The observer on the hardware variable is attached only when it derives from
            // VPS7ProjectVariableBase, the same condition UnsubscribeObservers checks before
            // disposing the handle.
            var projectVariable = _hwVariableReference as VPS7ProjectVariableBase;
            if(projectVariable != null)
                _hwVariableSubscription = projectVariable.Subscribe(new VPVariableChangedObserver(this, _hwVariableReference));
            // A second observer goes on this instance's own notifications, carrying the hardware
            // reference; its returned handle is not stored.
            Subscribe(new VPVariableChangedObserver(this, _hwVariableReference));
        }

        /// <summary>
        /// Unsubscribes the observers.
        /// </summary>
        /// <param name="oldHwVariableReference"></param>
        private void UnsubscribeObservers(IVPS7ProjectVariable oldHwVariableReference)
        {
            UnsubscribeObservers();
            // Only the observer added for this variable leaves the old hardware variable; other
            // symbol variables linked to it keep theirs.
            if(oldHwVariableReference is VPS7ProjectVariableBase)
                _hwVariableSubscription?.Dispose();
        }

        /// <summary>
        /// Validates the address
        /// </summary>
        private void ValidateAddress()
        {
            try
            {
                // All rewriting and error setting happens only when the helper accepts the
                // address; otherwise only the notifications in finally are raised.
                if (VPProjectVariableHelper.ValidateAddress(this))
                {
                    bool error = false;
                    var varAddress = AddressInfo as VPVariableAddressInfo;
                    var addressType = EVPS7VariableOperandType.UnKnown;
                    if (varAddress != null)
                    {
                        addressType = varAddress.OperandType;
                        switch (addressType)
                        {
                            case EVPS7VariableOperandType.OrganisationBlock:
                                // Assigning through the Address setter reruns its trimming,
                                // observers and change event. For example, "OB1" becomes "OB1?",
                                // and the data type is set to the matching block type.
                                Address = Address + "?";
                                varAddress.DataTypeBase = S7DataTypeBaseDefinition.DT_S7_BLOCK_OB;
                                break;
                            case EVPS7VariableOperandType.FunctionBlock:
                                Address = Address + "?";
                                varAddress.DataTypeBase = S7DataTypeBaseDefinition.DT_S7_BLOCK_FB;
                                break;
                            case EVPS7VariableOperandType.FunctionCall:
                                Address = Address + "?";
                                varAddress.DataTypeBase = S7DataTypeBaseDefinition.DT_S7_BLOCK_FC;
                                break;
                            case EVPS7VariableOperandType.SystemFunctionCall:
                                Address = Address + "?";
                                varAddress.DataTypeBase = S7DataTypeBaseDefinition.DT_S7_BLOCK_SFC;
                                break;
                            case EVPS7VariableOperandType.SystemFunctionBlock:
                                Address = Address + "?";
                                varAddress.DataTypeBase = S7DataTypeBaseDefinition.DT_S7_BLOCK_SFB;
                                break;
                            case EVPS7VariableOperandType.ParameterBlock:
                                Address = Address + "?";
                                varAddress.DataTypeBase = S7DataTypeBaseDefinition.DT_S7_BLOCK_UDT;
                                break;
                            case EVPS7VariableOperandType.DataBlock:
                                string[] addressPartsDb = { "DBB", "DBW", "DBD", "DBX" };
                                // Without any of the four tokens, spaces are stripped and a byte
                                // offset is appended, so "DB 10" becomes "DB10.DBB0".
                                if (!VPCompilerStringExtension.ExistsToken(Address, addressPartsDb))
                                    Address = Address.Replace(" ", "") + ".DBB0";
                                else
                                {
                                    foreach (var addressParts in addressPartsDb)
                                    {
                                        // A token ExistsToken finds without a leading dot gets
                                        // one. For instance, with "DB10DBW4", Replace gives
                                        // "DB10.DBW4". Replace changes every occurrence of that
                                        // token in the string.
                                        if (VPCompilerStringExtension.ExistsToken(Address, addressParts) && !VPCompilerStringExtension.ExistsToken(Address, "." + addressParts))
                                            Address = Address.Replace(addressParts, "." + addressParts);
                                    }
                                }
                                // Data-block addresses keep error set to true, so the clearing
                                // SetError call below is skipped for them.
                                error = true;
                                break;
                            case EVPS7VariableOperandType.DataInstanceBlock:
                                string[] addressPartsIdb = { "DIB", "DIW", "DID", "DIX" };
                                // Same rewriting as for data blocks but with instance-block
                                // tokens, so "DI 5" becomes "DI5.DIB0".
                                if (!VPCompilerStringExtension.ExistsToken(Address, addressPartsIdb))
                                    Address = Address.Replace(" ", "") + ".DIB0";
                                else
                                {
                                    foreach (var addressParts in addressPartsIdb)
                                    {
                                        if (VPCompilerStringExtension.ExistsToken(Address, addressParts) && !VPCompilerStringExtension.ExistsToken(Address, "." + addressParts))
                                            Address = Address.Replace(addressParts, "." + addressParts);
                                    }
                                }
                                error = true;
                                break;
                            case EVPS7VariableOperandType.S7TimeCounter:
                            case EVPS7VariableOperandType.TimeCounter:
                            // Timers, counters and any other operand type, including UnKnown, also
                            // skip the SetError call for message 20010047.
                            default:
                                error = true;
                                break;
                        }
                    }
                    // Only the block operand types above leave error false and reach this call.
                    if (!error)
                        SetError(EVPVariableErrorType.AddressError, false, 20010047);
                    // Reached when AddressInfo is not a VPVariableAddressInfo, leaving the type
                    // UnKnown, or when the parsed type is UnKnown.
                    if (addressType == EVPS7VariableOperandType.UnKnown)
                        SetError(EVPVariableErrorType.AddressError, false, 20010049);/*Operand unknown*/
                }
            }
            catch (System.Exception ex)
            { new VPSystemException(this, "::Address", ex).Flush(); }
            finally
            {
                // The address error properties are raised even when validation throws, so views
                // always re-read the current error state.
                this.RaisePropertyChanged("IsAddressError");
                this.RaisePropertyChanged("InValidAddressError");
            }
        }
    }
}
