/*
 * Provides the shared behaviour of project variables: the name, address, comment and data type tag
 * setters trim and store values, then announce changes through property notifications, observers
 * and the dynamic event manager. Initialize reads a variable from XML while IsInitializing and
 * IsObjectChangeNotificationSuspended are set. CreateXmlStream writes the variable back with its
 * original name and sequence. The owning S7 project and the consistency provider are resolved
 * lazily and cached in fields. Observers registered through Subscribe are notified of comment
 * changes through ExecuteObservers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.Consistency;
using Pelnolia.S7System.Contracts.Enumeration;
using Pelnolia.S7System.Contracts.Variables;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.Extension.Compiler;
using Pelnolia.S7System.Extension.Environment;
using Pelnolia.S7System.Implementation;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Notification;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPFunctions.Xml;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.S7Variable
{
    [Serializable]
    public abstract class VPS7ProjectVariableBase : VPS7VariableBase, IVPS7ProjectVariable, IVPProjectVariableAddressOrNameOwner
    {
        #region abstracts
        /// <summary>
        /// The project is cached after the first successful lookup; while Owner is null or yields
        /// no project, the field stays null and the lookup is retried on the next read.
        /// </summary>
        public virtual IVPS7Project S7ProjectInstance => _s7Proj ?? (_s7Proj = Owner?.GetS7Project());
        /// <summary>
        /// Only tree items have a caption; any other owner, or no owner, gives an empty string,
        /// which DiagnosticObjectOwnerName passes on.
        /// </summary>
        public virtual string OwnerName => !(Owner is IVPTreeItemExtension) ? string.Empty : ((IVPTreeItemExtension)Owner).TreeCaption;
        #endregion

        #region fields
        /// <summary>
        /// Backing store for Name, used instead of the base value; any set that passes the setter's
        /// checks stores a trimmed, non-null string.
        /// </summary>
        protected string NameInternal;
        private IVPS7Project _s7Proj;
        protected IVPConsistencyProvider ConsistencyProviderInternal;
        /// <summary>
        /// Registered observers, kept without duplicates; ExecuteObservers iterates over a copy of
        /// this list.
        /// </summary>
        private readonly List<IObserver<IVPS7ProjectVariable>> _observers;
        /// <summary>
        /// Holds only the unsubscriber from the latest Subscribe call, and that is the one
        /// UnsubscribeObservers disposes.
        /// </summary>
        private VPVariableChangedUnsubscriber<IVPS7ProjectVariable> _variableChangedUnsubscriber;
        #endregion

        #region properties
        public string OperandTypeAsString => OperandType.OperandTypeAsString();
        #endregion  

        #region public properties
        public bool IsExpanded { get; set; }
        public bool SuspendGroupMove { get; set; }

        #region overrides
        public override string DataTypeTag
        {
            get { return base.DataTypeTag; }
            set
            {
                // Null or empty tags are ignored, so a tag cannot be cleared through this setter.
                if (string.IsNullOrEmpty(value)) return;

                if (Equals(base.DataTypeTag, value)) return;

                base.DataTypeTag = value;

                // During Initialize the tag is still stored, but the global change event is
                // withheld.
                if (IsInitializing == false)
                {
                    VPDynamicEventManager.Instance.InvokeHandler((IVPGlobalEventCacheOwner)Owner,
                        "{02948E1A-ED10-4446-9556-3E45540CA667}",
                        this, EVPVariableChangeContext.DataTypeTag);
                }
            }
        }
        #endregion
        #endregion

        public void SetAddressDirectly(string address)
        {
            // Unlike the Address setter, this skips the equality check, trimming and the global
            // Address and Error events; only the substitution and the operand notifications run.
            base.Address = address;

            this.SubstituateAddress();
           
            // The operand-type notifications are raised only after substitution, once the new
            // address is in place.
            this.RaisePropertyChanged(nameof(OperandType));
            this.RaisePropertyChanged(nameof(OperandTypeAsString));
        }

        #region public overrides

        public override string Address
        {
            get
            {
                // When the address cannot be parsed, the raw text is returned, so an invalid entry
                // stays visible instead of the stored base value.
                if(AddressInfo.IsValid == false) 
                    return AddressInfo.RawAddress;

                return base.Address;
            }
            set
            {
                try
                {
                    if (Equals(base.Address, value)) return;

                    // A variable without an owner that receives an empty address only refreshes
                    // its error bindings and keeps its old address.
                    if (Owner == null && string.IsNullOrEmpty(value))
                    {
                        this.RaisePropertyChanged(nameof(IsAddressError));
                        this.RaisePropertyChanged(nameof(InValidAddressError));
                        return; // no error notification in memory variables
                    }

                    // Surrounding blanks are dropped and null becomes empty; e.g. " M0.0 " is
                    // stored as "M0.0".
                    SetBaseAddress(value?.Trim() ?? string.Empty);

                    this.SubstituateAddress();

                    // Operand notifications are withheld during Initialize, but the two global
                    // events below still fire then.
                    if (IsInitializing == false)
                    {
                        this.RaisePropertyChanged(nameof(OperandType));
                        this.RaisePropertyChanged(nameof(OperandTypeAsString));
                    }

                    // Every accepted change announces both the Address and Error contexts, so
                    // listeners refresh the error state together with the address.
                    VPDynamicEventManager.Instance.InvokeHandler((IVPGlobalEventCacheOwner)Owner, 
                        "{02948E1A-ED10-4446-9556-3E45540CA667}",
                        this, EVPVariableChangeContext.Address);

                    VPDynamicEventManager.Instance.InvokeHandler((IVPGlobalEventCacheOwner)Owner,
                        "{02948E1A-ED10-4446-9556-3E45540CA667}",
                        this, EVPVariableChangeContext.Error);
                }
                catch (System.Exception ex)
                {
                    // Any exception is wrapped and flushed instead of thrown, so a failing set
                    // keeps whatever was assigned before the failure.
                    new VPSystemException(this, "::Address", ex).Flush();
                }
            }
        }

        public override string Name
        {
            get { return NameInternal; }
            set
            {
                try
                {
                    if(System.Object.Equals(NameInternal, value)) 
                        return;

                    if (Owner == null && string.IsNullOrEmpty(value))
                    {
                        this.RaisePropertyChanged(nameof(IsNameError));
                        this.RaisePropertyChanged(nameof(InValidNameError));
                        return; // no error notification in memory variables
                    }

                    // PreviousName receives the name being replaced before the new one is stored.
                    PreviousName = NameInternal;
                    NameInternal = value?.Trim() ?? string.Empty;

                    // Only a property-changed notification follows; unlike Address and Comment, a
                    // rename triggers no global event and no observer call.
                    OnPropertyChanged(nameof(Name));
                }
                catch (System.Exception ex)
                {
                    new VPSystemException(this, "::Name", ex).Flush();
                }
            }
        }

        public override string Comment
        {
            get { return base.Comment; }
            set
            {
                if (Equals(base.Comment, value)) return;

                base.Comment = value;

                // Observers hear of the change before the global event, and both run even during
                // Initialize, because no IsInitializing check guards them.
                ExecuteObservers();

                VPDynamicEventManager.Instance.InvokeHandler((IVPGlobalEventCacheOwner)Owner,
                    "{02948E1A-ED10-4446-9556-3E45540CA667}",
                    this, EVPVariableChangeContext.Comment);
            }
        }

        public override string this[string columnName]
        {
            get
            {
                try
                {
                    switch (columnName)
                    {
                        // Name validation is left to the base indexer, and this path returns at
                        // once without raising HasError or Error.
                        case "Name":
                            return base[columnName];
                        case "Address":
                            // The address column reports InValidAddressError only while
                            // IsAddressError holds, and null otherwise.
                            Error = !IsAddressError ? null : InValidAddressError;
                            break;
                        default:
                            Error = null;
                            break;
                    }

                    // Each indexer read raises HasError and Error, so bindings that query per
                    // column also refresh the overall error state.
                    this.RaisePropertyChanged(nameof(HasError));
                    this.RaisePropertyChanged(nameof(Error));
                }
                catch (System.Exception ex)
                {
                    new VPSystemException(this, "::Column", ex).Flush();
                }

                // After an exception, Error keeps its previous value and is still returned.
                return Error;
            }
        }

        public override bool HasError => base.HasError || IsNameError || IsAddressError;

        public override XElement CreateXmlStream(bool createNewGuid)
        {
            // Terminators are trimmed through the property setters before serializing, so these
            // lines can raise those setters' notifications and events, and the written values are
            // the trimmed ones.
            Name = Name?.Trim(VPCompilerStringExtension.Terminator);
            GroupName = GroupName?.Trim(VPCompilerStringExtension.Terminator);
            Address = Address?.Trim(VPCompilerStringExtension.Terminator);

            var element = base.CreateXmlStream(createNewGuid);

            // A blank original name is replaced by the already trimmed Name before it is written
            // as orgname.
            if (string.IsNullOrWhiteSpace(OrignalName))
                OrignalName = Name;

            OrignalName = OrignalName?.Trim(VPCompilerStringExtension.Terminator);

            // orgname and sequence are added after the base element is built; if the base returns
            // null, nothing is written and null is returned.
            element?.SetAttributeValue(XName.Get("orgname"), OrignalName);
            element?.SetAttributeValue(XName.Get("sequence"), Sequence);

            return element;
        }

        public override IVPS7Variable CastTo(IVPS7VariableOwner target)
        {
            // If the base cast yields another type, the as-cast gives null and null is returned;
            // otherwise the original name is carried across to the copy.
            var variableTarget = base.CastTo(target) as VPS7ProjectVariableBase;
            if (variableTarget != null)
                variableTarget.OrignalName = OrignalName;

            return variableTarget;
        }
        #endregion

        protected VPS7ProjectVariableBase()
        {
            // Every project variable starts with its own address info and the Smart IEC name
            // restriction, which derived constructors may change.
            AddressInfo = new VPVariableAddressInfo();
            IecNameRestriction = EVPRestrictLevel.Smart;
            _observers = new List<IObserver<IVPS7ProjectVariable>>();
        }

        protected override void OnDispose()
        {
            // IsDiposing is set first, and base.OnDispose runs in the finally block even if
            // clearing the state fails.
            IsDiposing = true;

            try
            {
                Error = string.Empty;
                _s7Proj  = null;
            }
            catch (InvalidCastException icE)
            {
                // Only an InvalidCastException is logged here; any other exception propagates
                // after base.OnDispose has run.
                VPLoggingFunctions.Error(this, "Error: Source " + Name + " Message: " + icE.Message);
            }
            finally
            {
                base.OnDispose();
            }
        }

        #region method overrides
        /// <summary>
        /// Lets derived types write the base address without running this class's Address setter
        /// logic.
        /// </summary>
        protected void SetBaseAddress(string address)
        {
            base.Address = address;
        }

        #region init method
        protected override void Initialize(XElement data)
        {
            try
            {
                // Both flags make setters skip their notifications while values load; the finally
                // block resets them even if loading fails.
                IsObjectChangeNotificationSuspended = true;
                IsInitializing = true;

                XElement argument = null;

                if (data != null)
                {
                    // The base reads its attributes first; the values assigned here then override
                    // or complete them.
                    base.Initialize(data);
                    Id = data.Attribute(XName.Get("guid")).GetGuid();
                    Name = data.Attribute(XName.Get("name")).GetString();
                    OrignalName = data.Attribute(XName.Get("orgname")).GetString();
                    // Without an orgname attribute, the loaded name also serves as the original
                    // name.
                    if (string.IsNullOrWhiteSpace(OrignalName))
                        OrignalName = Name;
                    IsRemoveable = data.Attribute(XName.Get("isRemoveable")).GetBool();
                    Comment = data.Attribute(XName.Get("comment")).GetString();
                    GroupName = data.Attribute(XName.Get("varType")).GetString();
                    Sequence = data.Attribute(XName.Get("sequence")).GetNumeric<int>();
                    argument = data.Element(XName.Get("datatype"));

                    var prefixId = data.Attribute("operandPrefixId").GetEnum<EVPS7Token>();
                    var adressOffset = data.Attribute("adressOffset").GetString();
                    var operandPrefix = data.Attribute("operandPrefix").GetString();

                    // A known prefix token together with a non-empty offset takes precedence over
                    // the stored address text; a known prefix with an empty offset falls back to
                    // the adress attribute, read through the Address setter.
                    if (prefixId != EVPS7Token.Unknown && string.IsNullOrEmpty(adressOffset) == false)
                    {
                        AddressInfo.SetAddressInfoExplicite(prefixId, operandPrefix, adressOffset);
                        this.SubstituateAddress();
                    }
                    else
                        Address = data.Attribute(XName.Get("adress")).GetString();

                    // PDO info is created only when pdoIndex is present; pdoSubIndex is read
                    // without its own presence check.
                    if (data.Attribute("pdoIndex") != null)
                        PdoInfo = new VPS7VariablePdoInfo()
                        {
                            PdoIndex = data.Attribute("pdoIndex").GetNumeric<int>(),
                            PdoSubIndex = data.Attribute("pdoSubIndex").GetNumeric<int>()
                        };
                }

                // This also runs when no data is given, passing a null element, so the data type
                // is initialized in both cases.
                DataType?.Initialize(argument);
            }
            catch (System.Exception ex)
            {
                new VPSystemException(this, "::Init", ex).Flush();
            }
            finally
            {
                IsObjectChangeNotificationSuspended = false;
                IsInitializing = false;
            }
        }
        #endregion

        public void SetNewId(Guid id)
        {
            Id = id;
        }

        /// <summary>
        /// Subscribes an observer to changes of this variable.
        /// </summary>
        /// <param name="observer">The observer.</param>
        /// <returns></returns>
        public IDisposable Subscribe(IObserver<IVPS7ProjectVariable> observer)
        {
            // A repeated observer is not added twice, but it still gets a new unsubscriber.
            if (!_observers.Contains(observer))
                _observers.Add(observer);

            // The new unsubscriber replaces the stored one, so UnsubscribeObservers reaches only
            // the latest.
            _variableChangedUnsubscriber = new VPVariableChangedUnsubscriber<IVPS7ProjectVariable>(_observers, observer);

            return _variableChangedUnsubscriber;
        }

        public virtual void UnsubscribeObservers()
        {
            _variableChangedUnsubscriber?.Dispose();
        }

        protected void ExecuteObservers()
        {
            // A snapshot is iterated, so an observer can unsubscribe inside OnNext without
            // changing the list during enumeration.
            _observers.ToList().ForEach(x => x.OnNext(this));
        }
        #endregion

        #region IConsistencyMember implementations
        string IVPConsistencyMember.MemberName => Name;
        public IVPConsistencyProvider ConsistencyProvider
        {
            get
            {
                // Created lazily with the first global symbol table folder that is a consistency
                // engine context, or with no context if the project or its folders are missing.
                var provider = ConsistencyProviderInternal ?? (ConsistencyProviderInternal = new VPS7SymbolConsistencyProvider(this, S7ProjectInstance?.GlobalSymbolTableFolders?.OfType<IVPConsistencyEngineContext>().FirstOrDefault()));
                var pvmp = provider as IVPS7SymbolConsistencyProvider;
                // The cached provider is rebuilt only when the variable has an owner, the provider
                // is a symbol provider and its context is still null; this way a provider created
                // before the project was reachable gets a context later.
                if (Owner == null || pvmp == null || pvmp.Context != null)
                    return provider;

                return ConsistencyProviderInternal = new VPS7SymbolConsistencyProvider(this, S7ProjectInstance?.GlobalSymbolTableFolders?.OfType<IVPConsistencyEngineContext>().FirstOrDefault());
            }
        }
        /// <summary>
        /// Setting HasError through the consistency interface is ignored; the value always comes
        /// from HasError.
        /// </summary>
        bool IVPConsistencyMember.HasError { get { return HasError; } set { } }
        /// <summary>
        /// Warnings are never reported through this interface.
        /// </summary>
        bool IVPConsistencyMember.HasWarning { get { return false; } set { } }
        bool IVPConsistencyMember.IsFriendlyCall { get; set; }
        Guid IVPConsistencyMemberSymbol.SymbolId => Id;
        #endregion

        #region IDiagnostic methods
        public override string DiagnosticObjectOwnerName => OwnerName;
        #endregion

        #region IProjecVariable implementations
        VPVariableAddressInfo IVPProjectVariableAddressOrNameOwner.AddressInfo => AddressInfo as VPVariableAddressInfo;
        IVPS7DataType IVPProjectVariableAddressOrNameOwner.DataType => DataType;
        #endregion

        #region IComparable implementations
        public int CompareTo(object obj)
        {
            // Compares the other variable's name with this one ordinally; e.g. this "B" and other
            // "A" give a negative result. Objects that are not variables compare as 0.
            return (obj is IVPS7ProjectVariable v) ? string.Compare(((IVPVariable)v).Name, Name, StringComparison.Ordinal) : 0;
        }
        #endregion
    }
}
