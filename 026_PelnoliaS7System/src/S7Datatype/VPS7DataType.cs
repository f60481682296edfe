/*
 * Describes the S7 data type of one variable, or of an array's element type, and keeps it
 * consistent while the user edits it. It holds a parsed type definition, a capacity, up to six
 * array ranks with lower and upper bounds, an instance block number for reference types and an
 * optional nested element type. Initialize reads all of this from an XML element, and
 * CreateXmlStream writes it back in the same attribute layout with the element type nested as a
 * child element. Edits to the tag, bounds, rank count or element type recompute Capacity and raise
 * DataTypeChanged with a change context, which is muted while SuspendNotification is set. Errors
 * flow through IDataErrorInfo: instance numbers are checked against the project's code units,
 * bounds are checked rank by rank, and an element type's error takes precedence in Error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Xml.Linq;
using Pelnolia.S7System.AddressManagement.Calculator;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.Extension.Element;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Languages;
using Pelnolia.S7System.Notification;
using Pelnolia.S7System.Properties;
using Pelnolia.S7System.S7Block;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.S7Datatype.Command;
using Pelnolia.S7System.S7Value.Interface;
using Pelnolia.S7System.S7Variable;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPFunctions.Xml;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.S7Datatype
{
    /// <summary>
    /// Notifications run on two channels: the DataTypeChanged/DataTypeTagChanged events for owning
    /// variables, and RaisePropertyChanged for bindings. Validation results land in Error and
    /// ErrorNumber.
    /// </summary>
    public class VPS7DataType : VPObject, IDataErrorInfo, IVPS7DataType, IVPObject, IVPGlobalEventCacheOwner
    {
        #region forward field

        #region [m] [DoItNow] private string _tag = string.Empty

        /// <summary>
        /// Upper-cased tag of the current type. TagName compares incoming text against it so that a
        /// change of case alone does nothing, and the DataTypeSpecification setter keeps it in step
        /// with the definition.
        /// </summary>
        private string _tag = string.Empty;

        #endregion

        #region [m] [DoItNow] private S7DataTypeBaseDefinition _thisType

        /// <summary>
        /// Backing field for DataTypeSpecification. Initialize sets it to BOOL directly, so both
        /// constructor paths start with a definition.
        /// </summary>
        private S7DataTypeBaseDefinition _thisType;

        #endregion

        #region [m] [DoItNow] private uint _capacity

        /// <summary>
        /// Element count for arrays, which is the product of the rank extents, or character length
        /// for STRING. Initialize reads it from the count attribute, but for arrays the bound
        /// writes that follow recompute it.
        /// </summary>
        private uint _capacity;

        #endregion

        #region [m] [DoItNow] private ushort _countofranks = 1

        /// <summary>
        /// Array rank count, kept within 1..6 by the RankCount accessors and by Execute.
        /// </summary>
        private ushort _countofranks = 1;

        #endregion

        #region [m] [DoItNow] private VPS7DataType _type

        /// <summary>
        /// Element type of an ARRAY_OF_TYPE, or the type shown after a VIEW's referenced variable.
        /// This object owns it and disposes it in OnDispose.
        /// </summary>
        private VPS7DataType _type;

        #endregion

        #region [m] private IVPCodeUnits _codeUnits

        /// <summary>
        /// First code-unit folder of the owning project. TestInstanceNumber looks it up lazily and
        /// keeps it once found.
        /// </summary>
        private IVPCodeUnits _codeUnits;

        #endregion

        #region [m] private IVPCodeUnit _codeUnit

        /// <summary>
        /// Block that InstanceNumber resolved to. Change it only through the CodeUnit setter, so
        /// that the symbol-table subscription follows it.
        /// </summary>
        private IVPCodeUnit _codeUnit;

        #endregion

        #region [m] private IVPS7VariableValue _default

        private IVPS7VariableValue _default;

        #endregion

        #region [m] protected bool IsSubType

        /// <summary>
        /// True for element types created by Initialize or SetOfTypeInstance. It makes
        /// ExchangeTypeDefinition report a SubDataType change.
        /// </summary>
        protected bool IsSubType;

        #endregion

        #region [m] private ushort _instanceNumber

        private ushort _instanceNumber;

        #endregion

        #region [m] private EVPBlockTypes _blocktype

        /// <summary>
        /// Block type parsed from the short tag during the last TestInstanceNumber run. It is used
        /// both for the lookup and in that method's error message.
        /// </summary>
        private EVPBlockTypes _blocktype;

        #endregion

        #region [m] private VPDataTypeCommand _addRankCommand

        private VPDataTypeCommand _addRankCommand;

        #endregion

        #region [m] private VPDataTypeCommand _removeRankCommand

        private VPDataTypeCommand _removeRankCommand;

        #endregion

        #region [m] private string _error

        /// <summary>
        /// This object's own error text. The Error getter returns the element type's error instead
        /// while that element type has one.
        /// </summary>
        private string _error;

        #endregion

        #region [m] [DoItNow] private bool _handleAsPointer

        private bool _handleAsPointer;

        #endregion

        #region [m] [DoItNow] private string _referencedVariable

        /// <summary>
        /// Name of the variable a VIEW type points at. It is read from and written to the
        /// referencedVariable attribute only for VIEW.
        /// </summary>
        private string _referencedVariable;

        #endregion

        #endregion

        #region [m] public event DVPDataTypeChangeDelegate DataTypeChanged

        /// <summary>
        /// Raised by OnChangedNotification with the kind of change. Owning variables learn of
        /// edits, errors and SyncAlarm requests through it.
        /// </summary>
        public event DVPDataTypeChangeDelegate DataTypeChanged;

        #endregion

        #region [m] public event DVPDataTypeTagChangeDelegate DataTypeTagChanged

        /// <summary>
        /// Parameterless event raised by OnDataTypeChanged, that is, whenever DataTypeSpecification
        /// is replaced by a different instance.
        /// </summary>
        public event DVPDataTypeTagChangeDelegate DataTypeTagChanged;

        #endregion

        #region [m] public void OnDataTypeChanged()

        /// <summary>
        /// Raises DataTypeTagChanged; DataTypeChanged is raised by OnChangedNotification instead.
        /// Both are muted while SuspendNotification is true.
        /// </summary>
        public void OnDataTypeChanged()
        {
            if (SuspendNotification)
            {
                return;
            }
            DataTypeTagChanged?.Invoke();
        }

        #endregion

        #region [m] public void OnChangedNotification(EVPVariableChangeContext context)

        /// <summary>
        /// Property setters send their change context through here. While SuspendNotification is
        /// set, for example during Initialize, the event is simply dropped and nothing is replayed
        /// later.
        /// </summary>
        public void OnChangedNotification(EVPVariableChangeContext context)
        {
            if (SuspendNotification)
            {
                return;
            }
            DataTypeChanged?.Invoke(context);
        }

        #endregion

        #region [m] private void OnStructureChanged(VPVariableChangedArguments arg)

        /// <summary>
        /// Handler attached to the symbol table of the block found by TestInstanceNumber. A rename,
        /// a type change, or a bound or capacity change inside that block each sets its own
        /// localized error on this type and raises SyncAlarm so owners can react. Other contexts
        /// and a null argument are ignored.
        /// </summary>
        private void OnStructureChanged(VPVariableChangedArguments arg)
        {
            if (arg != null)
            {
                switch (arg.ChangedContext)
                {
                    case EVPVariableChangeContext.Name:
                        Error = LanguageLoader.GetText(20010022);
                        OnChangedNotification(EVPVariableChangeContext.SyncAlarm);
                        break;
                    case EVPVariableChangeContext.DataType:
                    case EVPVariableChangeContext.DataTypeTag:
                    case EVPVariableChangeContext.SubDataType:
                        Error = LanguageLoader.GetText(20010023);
                        OnChangedNotification(EVPVariableChangeContext.SyncAlarm);
                        break;
                    case EVPVariableChangeContext.LBound:
                    case EVPVariableChangeContext.UBound:
                    case EVPVariableChangeContext.Capacity:
                        Error = LanguageLoader.GetText(20010024);
                        OnChangedNotification(EVPVariableChangeContext.SyncAlarm);
                        break;
                }
            }
        }

        #endregion

        #region [P] IVPObject Members

        #region [P] [DoItNow] bool IsObjectChangeNotificationSuspended

        /// <summary>
        /// A child of the project tree also counts as suspended while the binding manager has
        /// project-tree notifications suspended, so bulk tree updates silence this object as well.
        /// </summary>
        bool IVPObject.IsObjectChangeNotificationSuspended
        {
            get
            {
                return base.IsObjectChangeNotificationSuspended ||
                       (IsProjectChildren && VPBindingManager.Instance.IsNotifyProjectTreeSuspended);
            }
        }

        #endregion

        #endregion

        #region [P] [DoItNow] public IVPS7Variable Owner

        /// <summary>
        /// Variable this type belongs to. TestInstanceNumber goes through its Owner to reach the
        /// project, and TotalSizeInByte asks it for structure sizes.
        /// </summary>
        public IVPS7Variable Owner { get; private set; }

        #endregion

        #region [ p ] [DoItNow] public bool SuspendNotification

        /// <summary>
        /// Muting flag for both events. Initialize sets it for its whole run and clears it in
        /// finally, so it is false afterwards even if it was true before.
        /// </summary>
        public bool SuspendNotification { get; set; }

        #endregion

        #region [ p ] [DoItNow] public IVPLanguageManager LanguageLoader

        public IVPLanguageManager LanguageLoader => VPS7SystemLanguageManager.Instance;

        #endregion

        #region [P] [DoItNow] public VPS7DataType Parent

        /// <summary>
        /// Array or VIEW type that holds this one as OfType. Error notifications are forwarded to
        /// it.
        /// </summary>
        public VPS7DataType Parent { get; protected set; }

        #endregion

        #region [P] [DoItNow] public IVPCodeUnit CodeUnit

        /// <summary>
        /// Setting this moves the VariableTableContextChanged subscription from the old block's
        /// symbol table to the new one. Assigning null, as TestInstanceNumber and OnDispose do,
        /// only detaches it.
        /// </summary>
        public IVPCodeUnit CodeUnit
        {
            get => _codeUnit;
            internal set
            {
                if (_codeUnit?.SymbolTable != null)
                {
                    _codeUnit.SymbolTable.VariableTableContextChanged -= OnStructureChanged;
                }
                _codeUnit = value;
                if (_codeUnit?.SymbolTable != null)
                {
                    _codeUnit.SymbolTable.VariableTableContextChanged += OnStructureChanged;
                }
            }
        }

        #endregion

        #region [ p ] [DoItNow] public S7DataTypeBaseDefinition DataTypeSpecification

        /// <summary>
        /// Assigning the same instance returns early. A different instance clears both error
        /// fields, syncs _tag and notifies. An equal but distinct instance still counts as a
        /// change, which is why ExchangeTypeDefinition compares by type first.
        /// </summary>
        public S7DataTypeBaseDefinition DataTypeSpecification
        {
            get => _thisType;
            internal set
            {
                if (ReferenceEquals(_thisType, value))
                {
                    return;
                }

                ErrorNumber = EVPDatatypeError.None;
                Error = String.Empty;

                _thisType = value;
                if (_thisType != null)
                {
                    _tag = _thisType.Tag.ToUpper();
                }

                OnDataTypeChanged();
                this.RaisePropertyChanged(nameof(DataTypeSpecification));
            }
        }

        #endregion

        #region [ p ] [DoItNow] public S7DataTypeBaseDefinition ExchangeTypeDefinition

        /// <summary>
        /// Public entry for switching the type. Null is ignored, and so is a definition of the same
        /// type. Otherwise a fresh definition is parsed from the value's tag rather than storing
        /// the passed object.
        /// </summary>
        public S7DataTypeBaseDefinition ExchangeTypeDefinition
        {
            get => DataTypeSpecification;
            set
            {
                if (Equals(value, null))
                {
                    return;
                }
                if (!DataTypeSpecification.EqualsType(value))
                {
                    DataTypeSpecification = S7DataTypeBaseDefinition.ParseS7VariableDataType(value.Tag);
                    if (IsSubType)
                    {
                        OnChangedNotification(EVPVariableChangeContext.SubDataType);
                    }
                    this.RaisePropertyChanged(nameof(TagName));
                    this.RaisePropertyChanged(nameof(ExchangeTypeDefinition));
                }
            }
        }

        #endregion

        #region [ p ] [DoItNow] public string TagName

        /// <summary>
        /// Reads back the definition's UI caption, which can differ from the tag that was written.
        /// </summary>
        public string TagName
        {
            get => DataTypeSpecification == null ? String.Empty : DataTypeSpecification.UICaption;
            set
            {
                try
                {
                    // An empty tag falls back to ANY. The DataTypeSpecification setter then
                    // overwrites _tag again from the parsed definition.
                    if (String.IsNullOrEmpty(value))
                    {
                        _tag = "ANY";
                        ExchangeTypeDefinition = S7DataTypeBaseDefinition.ParseS7VariableDataType(_tag);
                    }
                    else if (!value.ToUpper().Equals(_tag))
                    {
                        // _tag is updated even when the tag is unknown. The previous definition
                        // then stays in place, and repeating the same unknown entry is treated as
                        // unchanged.
                        _tag = value.ToUpper();
                        if (S7DataTypeBaseDefinition.Exists(_tag))
                        {
                            ExchangeTypeDefinition = S7DataTypeBaseDefinition.ParseS7VariableDataType(_tag);
                            // A STRING chosen here gets a default length of 254. For example,
                            // entering "string" leads ToString to give STRING[254].
                            if (DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.STRING)
                            {
                                Capacity = 254;
                            }
                        }
                    }
                    this.RaisePropertyChanged(nameof(TagName));
                }
                catch (System.Exception e)
                {
                    // Errors while switching types are reported and swallowed, so the setter does
                    // not throw back into the binding.
                    new VPSystemException(this, "::TagName", e).Flush();
                }
            }
        }

        #endregion

        #region [ p ] [DoItNow] public ushort InstanceNumber

        public ushort InstanceNumber
        {
            get => _instanceNumber;
            set
            {
                if (Equals(value, _instanceNumber))
                {
                    return;
                }

                _instanceNumber = value;
                // Setting the number revalidates at once through the IDataErrorInfo indexer. That
                // indexer runs TestInstanceNumber and leaves its message in Error.
                Error = this[nameof(InstanceNumber)];
                OnChangedNotification(EVPVariableChangeContext.InstanceNumber);
            }
        }

        #endregion

        #region [P] [DoItNow] public double TotalSizeInByte

        /// <summary>
        /// Size of one value of this type in bytes, or 0 without a definition. For BOOL arrays the
        /// result is encoded as whole bytes plus leftover bits divided by 10. The other paths
        /// return byte counts, rounded or aligned as described below.
        /// </summary>
        public double TotalSizeInByte
        {
            get
            {
                double value = 0;

                if (DataTypeSpecification == null)
                {
                    return value;
                }
                switch (DataTypeSpecification.Type)
                {
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE:
                        {
                            #region [... Array of Types ...]

                            // An array without an element type has size 0.
                            if (OfType == null)
                            {
                                break;
                            }
                            if (OfType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.BOOL)
                            {
                                // Bit count is CountValues times Capacity. Worked example: with
                                // CountValues 1 and Capacity 10 there are 10 bits, so quotient 1
                                // and remainder 2 give 1.2, meaning one byte and two bits.
                                value = DataTypeSpecification.CountValues * Capacity;
                                #region [...Numerical convert...]
                                int remainder, quotient;
            
                                    quotient = (int)(value / 8d);
                                    remainder = (int)(value % 8d);
                                    value = quotient + ((remainder / 10.0));

                                #endregion
                                break;
                            }
                            if (OfType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.STRING)
                            {
                                //-----------------------------------------------------------------
                                // Stringlänge ggf. an die folgenden Datentypen anpassen
                                var alignedSize = 0d;
                                // Each string element is padded to an even byte count before
                                // multiplying. For example, an element size of 9 becomes 10, so
                                // Capacity 3 gives 30.
                                var stringBlockSize = OfType.TotalSizeInByte;
                                while ((stringBlockSize % 2d) > 0)
                                {
                                    stringBlockSize = (int)stringBlockSize + 1;
                                };
                                alignedSize = stringBlockSize;
                                value = alignedSize * Capacity;
                                break;
                            }
                            // Structure and UDT elements are word-aligned first. Any fraction left
                            // is then rounded up to a whole byte before multiplying by Capacity,
                            // so 5.3 becomes 6.
                            if (OfType.DataTypeSpecification.IsStructure)
                            {
                                if ((OfType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.STRUCTURE)
                                    || OfType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.UDT)
                                {
                                    value = VPS7VariableAddressCalculator.SetWordAlignment(OfType.TotalSizeInByte);
                                }
                                else
                                {
                                    value = OfType.TotalSizeInByte;
                                }
                                int quotient = (int)value;
                                if (value - quotient > 0)
                                {
                                    value = quotient + 1;
                                }
                                value = value * Capacity;
                                break;
                            }
                            // Any other element type: element size times element count, so ten
                            // 4-byte elements give 40.
                            value = OfType.TotalSizeInByte * Capacity;

                            #endregion

                            break;
                        }
                    //---------------------------------------------
                    // Length calculation Structure Type
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.STRUCTURE:
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.UDT:
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.DB:
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.VARIANT:
                        {
                            // Only an owner whose runtime type is exactly S7Variable is asked to
                            // total its member sizes; for any other owner the aligned value of 0
                            // is used. Owner is dereferenced here without a null check, so it must
                            // be set.
                            value = VPS7VariableAddressCalculator.SetWordAlignment(
                                Owner.GetType() == typeof(S7Variable.S7Variable)
                                    ? Owner.RecalcTotalSizeOfStructureVariable()
                                    : value);
                            break;
                        }
                    default:
                        // Scalar and all remaining types take their size from the address
                        // calculator.
                        value = VPS7VariableAddressCalculator.Instance.GetSize(this);
                        break;
                }
                return value;
            }
        }

        #endregion

        #region [ p ] [DoItNow] public ushort RankCount

        /// <summary>
        /// The getter repairs a stored 0 to 1. The setter caps values above 6 at 6.
        /// </summary>
        public ushort RankCount
        {
            get => _countofranks <= 0 ? _countofranks = 1 : _countofranks;
            set
            {
                if (value.Equals(_countofranks))
                {
                    return;
                }

                _countofranks = value;
                if (_countofranks > 6)
                {
                    _countofranks = 6;
                }
                // Only arrays recompute capacity, so other types such as STRING keep their length.
                if (DataTypeSpecification?.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE)
                {
                    RecalcCapacity();
                }
                // Every rank row's visibility is refreshed, because a single change can cross
                // several thresholds at once.
                this.RaisePropertyChanged(nameof(Rank2Visibility));
                this.RaisePropertyChanged(nameof(Rank3Visibility));
                this.RaisePropertyChanged(nameof(Rank4Visibility));
                this.RaisePropertyChanged(nameof(Rank5Visibility));
                this.RaisePropertyChanged(nameof(Rank6Visibility));
                OnChangedNotification(EVPVariableChangeContext.Rank);
            }
        }

        #endregion

        #region [P] [DoItNow] public Visibility Rank2Visibility

        /// <summary>
        /// Rank row N is visible when RankCount is at least N. Rank 1 has no such property.
        /// </summary>
        public System.Windows.Visibility Rank2Visibility
        {
            get => RankCount > 1 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        #endregion

        #region [P] [DoItNow] public Visibility Rank3Visibility

        public System.Windows.Visibility Rank3Visibility
        {
            get => RankCount > 2 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        #endregion

        #region [P] [DoItNow] public Visibility Rank4Visibility

        public System.Windows.Visibility Rank4Visibility
        {
            get => RankCount > 3 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        #endregion

        #region [P] [DoItNow] public Visibility Rank5Visibility

        public System.Windows.Visibility Rank5Visibility
        {
            get => RankCount > 4 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        #endregion

        #region [P] [DoItNow] public Visibility Rank6Visibility

        public System.Windows.Visibility Rank6Visibility
        {
            get => RankCount > 5 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        #endregion

        #region [P] [DoItNow] public uint Capacity

        /// <summary>
        /// Nothing is raised when the value is unchanged. RecalcCapacity still sends its own
        /// Capacity notification regardless.
        /// </summary>
        public uint Capacity
        {
            get => _capacity;
            set
            {
                if (value.Equals(_capacity))
                {
                    return;
                }

                _capacity = value;
                OnChangedNotification(EVPVariableChangeContext.Capacity);
                this.RaisePropertyChanged(nameof(Capacity));
            }
        }

        #endregion

        #region [P] [DoItNow] public S7ArrayBounds LBounds

        /// <summary>
        /// Per-rank lower bounds, created once in Initialize. Writes through their indexer
        /// recompute this object's capacity.
        /// </summary>
        public S7ArrayBounds LBounds { get; private set; }

        #endregion

        #region [P] [DoItNow] public S7ArrayBounds UBounds

        public S7ArrayBounds UBounds { get; private set; }

        #endregion

        #region [P] [DoItNow] public VPS7DataType OfType

        /// <summary>
        /// Replacing the element type recomputes Capacity from the bounds whatever this type is,
        /// then reports SubDataType. The old element type is not disposed here; SetOfTypeInstance
        /// does that before clearing it.
        /// </summary>
        public VPS7DataType OfType
        {
            get => _type;
            set
            {
                if (Equals(value, _type))
                {
                    return;
                }

                _type = value;
                RecalcCapacity();
                OnChangedNotification(EVPVariableChangeContext.SubDataType);
            }
        }

        #endregion

        #region [P] [DoItNow] public string ReferencedVariable

        /// <summary>
        /// Changed only via SetReferencedVariable. Equal text is ignored without notification.
        /// </summary>
        public string ReferencedVariable
        {
            get => _referencedVariable;
            private set
            {
                if (value == _referencedVariable)
                {
                    return;
                }

                _referencedVariable = value;
                OnChangedNotification(EVPVariableChangeContext.ReferencedVariable);
            }
        }

        #endregion

        #region [P] public IVPS7VariableValue DefaultValue

        /// <summary>
        /// There is no equality check, so every assignment raises PropertyChanged.
        /// </summary>
        public IVPS7VariableValue DefaultValue
        {
            get => _default;
            set
            {
                _default = value;
                this.RaisePropertyChanged(nameof(DefaultValue));
            }
        }

        #endregion

        #region [ p ] [DoItNow] public string ExtendedPart

        /// <summary>
        /// Text shown after the type name in the UI. Examples: " [254]" for a STRING, or "[
        /// 0..9,1..3 ] OF INT" for a two-rank INT array. Elementary types give an empty string.
        /// Like ToString, it needs a non-null DataTypeSpecification.
        /// </summary>
        public string ExtendedPart
        {
            get
            {
                switch (DataTypeSpecification.Type)
                {
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.ANY:
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.BOOL:
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.BYTE:
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.WORD:
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.DWORD:
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.CHAR:
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.INT:
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.DINT:
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.REAL:
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.TIME_OF_DAY:
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.DATE:
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.TIME:
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.S5TIME:
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.DATE_AND_TIME:
                        return String.Empty;

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.STRING:
                        return String.Format(" [{0}]", Capacity);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE:
                        // Ranks are joined with a bare comma here, whereas ToString uses ", ".
                        string bounds = String.Format("{0}..{1}", LBounds[1], UBounds[1]);
                        for (byte i = 2; i <= RankCount; i++)
                        {
                            bounds += String.Format(",{0}..{1}", LBounds[i], UBounds[i]);
                        }
                        // Without an element type the text ends in "OF " with nothing after it.
                        return (OfType == null) ?
                            "[ " + bounds + " ] OF " :
                            String.Format("[ {0} ] OF {1}", bounds, OfType);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.FB:
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.SFB:
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.UDT:
                        // Reference types show only the instance number in brackets, for example
                        // "[12]".
                        return String.Format("[{0}]", InstanceNumber);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.VIEW:
                        // VIEW shows the referenced variable followed by its element type, for
                        // example "varName : INT", or nothing after the colon when there is no
                        // element type.
                        return this.ReferencedVariable + " : " + (OfType?.ToString() ?? string.Empty);
                }
                return String.Empty;
            }
        }

        #endregion

        #region [ p ] [DoItNow] public bool HandleAsPointer

        /// <summary>
        /// Plain stored flag exposed through IVPS7DataType. Changing it raises no event, and this
        /// object neither reads it from XML nor writes it there.
        /// </summary>
        public bool HandleAsPointer
        {
            get => _handleAsPointer;
            set
            {
                if (Equals(_handleAsPointer, value))
                {
                    return;
                }

                _handleAsPointer = value;
            }
        }

        #endregion

        #region [x] [ p ] internal EVPDatatypeError ErrorNumber

        /// <summary>
        /// Code counterpart of Error. It is cleared whenever Error is set to empty or the
        /// definition is replaced.
        /// </summary>
        internal EVPDatatypeError ErrorNumber { get; set; }

        #endregion

        #region [ p ] [DoItNow] public string Error

        public string Error
        {
            // The element type's error wins over this object's own text, so an array shows the
            // problem of its element type first.
            get => OfType?.HasError ?? false ? OfType.Error : _error;
            set
            {
                _error = value;
                // Only an empty message resets ErrorNumber. A non-empty one keeps whatever code
                // the caller set just before.
                if (string.IsNullOrEmpty(_error))
                {
                    ErrorNumber = EVPDatatypeError.None;
                }
                this.RaisePropertyChanged(nameof(HasError));
                this.RaisePropertyChanged(nameof(Error));
            }
        }

        #endregion

        #region IDataErrorInfo Members

        #region [P] [DoItNow] public string this[string columnName]

        /// <summary>
        /// Clears the error and revalidates only InstanceNumber; any other column name just leaves
        /// the error cleared. It then notifies this object and its Parent of the error. Because the
        /// getter has these side effects, every validation pass of a binding re-runs the block
        /// lookup.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                Error = null;

                if (columnName == nameof(InstanceNumber))
                    TestInstanceNumber();
                else
                    Error = null;
                OnChangedNotification(EVPVariableChangeContext.Error);
                this.RaisePropertyChanged(nameof(Error));
                Parent?.OnChangedNotification(EVPVariableChangeContext.Error);
                return Error;
            }
        }

        #endregion

        #endregion

        #region [P] [DoItNow] public bool HasError

        /// <summary>
        /// Whitespace-only messages count as no error. The element type's error is included through
        /// Error.
        /// </summary>
        public bool HasError
        {
            get => !string.IsNullOrWhiteSpace(Error);
        }

        #endregion

        /// <summary>
        /// Starts as a BOOL with all bounds at 0.
        /// </summary>
        public VPS7DataType(IVPS7Variable itemOwner)
        {
            Owner = itemOwner;
            Initialize();
        }

        /// <summary>
        /// Loads from a data type element. Nested element types are built recursively with the same
        /// owner.
        /// </summary>
        public VPS7DataType(IVPS7Variable itemOwner, XElement data)
        {
            Owner = itemOwner;
            Initialize(data);
        }

        #region [M] protected override void OnDispose()

        /// <summary>
        /// Unregisters dynamic handlers for this object, its parent and its element type, disposes
        /// the element type, and drops all references. base.OnDispose runs in any case.
        /// </summary>
        protected override void OnDispose()
        {
            try
            {
                // Remove all cached dynamic event handlers 
                VPDynamicEventManager.Instance.UnregisterAll(this);
                if (Parent != null)
                {
                    // The parent's dynamic handlers are unregistered as well before the link is
                    // dropped.
                    VPDynamicEventManager.Instance.UnregisterAll(Parent);
                    Parent = null;
                }
                if (_type != null)
                {
                    VPDynamicEventManager.Instance.UnregisterAll(_type);
                    // The owned element type is disposed here, which recurses into its own element
                    // type.
                    _type.Dispose();
                    _type = null;
                }
                Owner = null;
                // Goes through the setter so the symbol-table handler is detached.
                CodeUnit = null;
                _codeUnits = null;
                _thisType = null;

                LBounds =
                UBounds = null;
            }
            catch (System.Exception e)
            {
                // Failures are reported to the debug provider instead of being thrown.
                VPDebugProvider.Fail(e.Message);
            }
            finally
            {
                base.OnDispose();
            }
        }

        #endregion

        #region [M] public void Initialize(XElement rawData = null)

        /// <summary>
        /// Resets to a BOOL default and then, if XML is given, restores type, instance number,
        /// referenced variable, count, rank bounds and the nested element type. All of this happens
        /// with notifications muted.
        /// </summary>
        public void Initialize(XElement rawData = null)
        {
            try
            {
                // Both flags are raised so the setters used below fire no events. The finally
                // block clears them, including on the early return when there is no XML.
                IsObjectChangeNotificationSuspended = true;
                SuspendNotification = true;
                // Sets the default instance
                _thisType = S7DataTypeBaseDefinition.ParseS7VariableDataType("BOOL");
                LBounds = new S7ArrayBounds(this, S7ArrayBounds.EVPBoundType.LBound);
                UBounds = new S7ArrayBounds(this, S7ArrayBounds.EVPBoundType.UBound);

                if (rawData == null)
                {
                    return;
                }

                var dataTypeSpecification = rawData.Attribute("dataType").GetString("BOOL");
                const string postFix = "<n>";
                // A "<n>" placeholder in the stored tag is removed before parsing.
                if (dataTypeSpecification.Contains(postFix))
                {
                    dataTypeSpecification = dataTypeSpecification.Replace(postFix, string.Empty);
                }

                // The enum name ARRAY_OF_TYPE is replaced by ARRAY before parsing.
                if ("ARRAY_OF_TYPE".Equals(dataTypeSpecification))
                {
                    dataTypeSpecification = "ARRAY";
                }

                // An unknown tag falls back to BOOL.
                DataTypeSpecification = S7DataTypeBaseDefinition.ParseS7VariableDataType(dataTypeSpecification) ?? S7DataTypeBaseDefinition.ParseS7VariableDataType("BOOL");

                if (DataTypeSpecification.IsReferenceType)
                {
                    // Fields are written directly here and below, so no setter validation or
                    // notification runs while loading.
                    _instanceNumber = rawData.Attribute("instance").GetNumeric<ushort>();
                }
                if (DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.VIEW)
                {
                    _referencedVariable = rawData.Attribute("referencedVariable").GetString();
                }
                // count is read for every type. For arrays, the bound writes below recompute
                // Capacity from the bounds and replace this value.
                _capacity = rawData.Attribute("count").GetNumeric<ushort>();

                //-------------------------------------------------
                // Read Datatype if array of type

                if (DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE)
                {
                    // At least one rank is read. Attribute keys follow the rank count, so
                    // rankcount 2 reads lbound1, ubound1, lbound2 and ubound2.
                    _countofranks = Math.Max(rawData.Attribute("rankcount").GetNumeric<byte>(), (byte)1);
                    for (byte i = 1; i <= _countofranks; i++)
                    {
                        string keyLBound = "lbound" + i;
                        string keyUBound = "ubound" + i;

                        // Each write goes through S7ArrayBounds, which clamps to the Int16 range
                        // and recomputes Capacity and the bound errors as loading proceeds.
                        LBounds[i] = rawData.Attribute(keyLBound).GetNumeric<short>();
                        UBounds[i] = rawData.Attribute(keyUBound).GetNumeric<short>();
                    }
                }
                var rawDataType = rawData.Element("datatype");
                if (rawDataType != null)
                {
                    // The object initializer runs after the child's own Initialize, so IsSubType
                    // and Parent are set once the child is fully loaded.
                    _type = new VPS7DataType(Owner, rawDataType)
                    {
                        IsSubType = true,
                        Parent = this
                    };
                }
            }
            finally
            {
                IsObjectChangeNotificationSuspended = false;
                SuspendNotification = false;
            }
        }

        #endregion

        #region [P] [DoItNow] public uint Capacity

        uint IVPS7DataType.Capacity => Capacity;

        #endregion

        #region [P] [DoItNow] bool HandleAsPointer

        bool IVPS7DataType.HandleAsPointer => HandleAsPointer;

        #endregion

        #region [P] [DoItNow] int Size

        /// <summary>
        /// With no definition, Size is 0, Count is 1 and Type is None.
        /// </summary>
        int IVPS7DataType.Size => DataTypeSpecification?.SizeInByte ?? 0;

        #endregion

        #region [P] [DoItNow] int Count

        int IVPS7DataType.Count => DataTypeSpecification?.CountValues ?? 1;

        #endregion

        #region [P] [DoItNow] bool IsStructure

        bool IVPS7DataType.IsStructure => DataTypeSpecification?.IsStructure ?? false;

        #endregion

        #region [P] [DoItNow] EVPS7DataTypes Type

        S7DataTypeBaseDefinition.EVPS7DataTypes IVPS7DataType.Type
            => DataTypeSpecification?.Type ?? S7DataTypeBaseDefinition.EVPS7DataTypes.None;

        #endregion

        #region [P] [DoItNow] IVPS7DataType OfType

        IVPS7DataType IVPS7DataType.OfType => OfType;

        #endregion

        #region [M] public bool TestInstanceNumber()

        /// <summary>
        /// Returns true for non-reference types without touching anything. Reference types must
        /// name an existing block of the matching type in the project's first code-unit folder; on
        /// failure ErrorNumber and Error are set.
        /// </summary>
        public bool TestInstanceNumber()
        {
            if (!DataTypeSpecification.IsReferenceType)
            {
                return true;
            }

            // Clearing CodeUnit first detaches the old symbol-table handler, so a failed lookup
            // leaves no old subscription behind.
            CodeUnit = null;
            Error = string.Empty;

            _blocktype = S7BlockTypes.Parse(DataTypeSpecification.ShortTag);

            // The folder is searched only while it has not been found. The project comes from the
            // owner's element, or from its owner project when that yields none. If no project is
            // found, the next call tries again.
            if (_codeUnits == null && Owner.Owner is VPElement current)
            {
                IVPS7Project project = current.GetS7Project() ??
                                       current.OwnerProject.GetS7ProjectInstance<IVPS7Project>();
                _codeUnits = project?.CodeUnitFolders.FirstOrDefault();
            }

            // Matches on both block number and block type, so instance 12 only finds block 12 of
            // the parsed block type, not a different block type numbered 12.
            CodeUnit = _codeUnits?.CodeUnits.FirstOrDefault
            (
                block => block.Header.BlockNumber == InstanceNumber &&
                         block.Header.BlockType == _blocktype
            );

            if (CodeUnit == null)
            {
                ErrorNumber = EVPDatatypeError.InvalidInstanceNumber;
                // The message names the block by its short type name followed by the number.
                Error = string.Format(
                    LanguageLoader.GetText(20010018, "@Die angegebene Bausteinnummer {0} existiert nicht im Projekt!")
                    , S7BlockTypes.Parse(_blocktype) + InstanceNumber.ToString());
            }

            return CodeUnit != null;
        }

        #endregion

        #region [M] public void SetOfTypeInstance(string tag)

        /// <summary>
        /// Replaces, retags or removes the element type by tag text. An empty tag removes it; any
        /// other tag creates it if needed and sets its tag.
        /// </summary>
        public void SetOfTypeInstance(string tag)
        {
            try
            {
                // An empty tag removes the element type: it is detached and disposed, then cleared
                // through the setter, which recalculates capacity and reports SubDataType.
                if (string.IsNullOrWhiteSpace(tag))
                {
                    if (OfType != null)
                    {
                        OfType.Parent = null;
                        OfType.Dispose();
                        OfType = null;
                    }
                }
                else
                {
                    if (OfType == null)
                    {
                        // A new element type starts as BOOL until its tag is set below.
                        OfType = new VPS7DataType(Owner);
                    }
                    if (!Equals(OfType.TagName, tag))
                    {
                        // IsSubType is set before TagName so that the child reports its own
                        // SubDataType change.
                        OfType.IsSubType = true;
                        OfType.TagName = tag;
                        OfType.Parent = this;
                        // This object reports SubDataType only when the tag text differed.
                        OnChangedNotification(EVPVariableChangeContext.SubDataType);
                    }
                }
            }
            catch (System.Exception)
            {
                // On failure an element type still exists whenever a tag was given, so later code
                // finds OfType set.
                if (!string.IsNullOrWhiteSpace(tag) && OfType == null)
                {
                    OfType = new VPS7DataType(Owner);
                }
            }
        }

        #endregion

        #region [M] public void SetReferencedVariable(string referencedVariable)

        public void SetReferencedVariable(string referencedVariable)
        {
            ReferencedVariable = referencedVariable;
        }

        #endregion

        #region [M] public override string ToString()

        /// <summary>
        /// Full type text, for example "INT", "STRING[254]", "ARRAY[0..9, 1..3] OF INT" or "FB12".
        /// It needs a non-null DataTypeSpecification.
        /// </summary>
        public override string ToString()
        {
            switch (DataTypeSpecification.Type)
            {
                case S7DataTypeBaseDefinition.EVPS7DataTypes.ANY:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.BOOL:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.BYTE:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.WORD:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.DWORD:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.CHAR:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.INT:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.DINT:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.REAL:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.TIME_OF_DAY:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.DATE:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.TIME:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.S5TIME:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.DATE_AND_TIME:
                    return DataTypeSpecification.ToString();

                case S7DataTypeBaseDefinition.EVPS7DataTypes.STRING:
                    // Capacity 254 gives STRING[254].
                    return string.Format("STRING[{0}]", Capacity);

                case S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE:
                    string bounds = string.Format("{0}..{1}", LBounds[1], UBounds[1]);
                    for (byte i = 2; i <= RankCount; i++)
                    {
                        bounds += string.Format(", {0}..{1}", LBounds[i], UBounds[i]);
                    }
                    return OfType == null ?
                        "ARRAY[" + bounds + "] OF " :
                        string.Format("ARRAY[{0}] OF {1}", bounds, OfType);

                case S7DataTypeBaseDefinition.EVPS7DataTypes.FB:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.SFB:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.UDT:
                    // Uses the definition's short tag, so an FB with instance 12 gives FB12.
                    return string.Format("{0}{1}", DataTypeSpecification.ShortTag, InstanceNumber);
                default:
                    return DataTypeSpecification.ToString();
            }
        }

        #endregion

        #region [M] public uint CalculateArraySize()

        /// <summary>
        /// Product of the extents of all ranks up to RankCount. Each extent is taken between the
        /// smaller and the larger bound, so reversed bounds still count. For example, ranks 0..9
        /// and 1..3 give 10 * 3 = 30, and bounds 5..2 give 4.
        /// </summary>
        public uint CalculateArraySize()
        {
            int min = Math.Min(LBounds[1], UBounds[1]);
            int max = Math.Max(LBounds[1], UBounds[1]);

            uint size = (uint)(max - min + 1);

            for (byte i = 2; i <= RankCount; i++)
            {
                min = Math.Min(LBounds[i], UBounds[i]);
                max = Math.Max(LBounds[i], UBounds[i]);

                size *= (uint)(max - min + 1);
            }
            return size;
        }

        #endregion

        #region [M] internal void RecalcCapacity()

        /// <summary>
        /// Sets Capacity from the bounds and sends a Capacity notification even if the value was
        /// unchanged. It then re-validates the bounds, which rewrites Error.
        /// </summary>
        internal void RecalcCapacity()
        {
            Capacity = CalculateArraySize();
            OnChangedNotification(EVPVariableChangeContext.Capacity);
            CheckArrayBounds();
        }

        #endregion

        #region [M] public XElement CreateXmlStream()

        /// <summary>
        /// Writes the attributes Initialize reads: dataType, instance for reference types,
        /// referencedVariable for VIEW, and rankcount plus lboundN/uboundN for arrays. count is
        /// written only for STRING, since array capacity is derived from the bounds. The element
        /// type is nested recursively.
        /// </summary>
        public XElement CreateXmlStream()
        {
            // Each call starts from a fresh parse of the resource template.
            XElement datatype = XElement.Parse(Resource.S7VariableDatatypeDefinitionTemplate);

            datatype.SetAttributeValue("dataType", DataTypeSpecification.Tag);
            if (DataTypeSpecification.IsReferenceType)
            {
                datatype.SetAttributeValue("instance", InstanceNumber);
            }

            if (DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.VIEW)
            {
                datatype.SetAttributeValue("referencedVariable", ReferencedVariable);
            }

            if (DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE)
            {
                datatype.SetAttributeValue("rankcount", RankCount);

                for (byte i = 1; i <= RankCount; i++)
                {
                    datatype.SetAttributeValue("lbound" + i, LBounds[i]);
                    datatype.SetAttributeValue("ubound" + i, UBounds[i]);
                }
            }

            if (DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.STRING)
            {
                datatype.SetAttributeValue("count", Capacity);
            }

            if (OfType != null)
            {
                datatype.Add(OfType.CreateXmlStream());
            }

            return datatype;
        }

        #endregion

        #region [M] public ICommand AddRank

        public ICommand AddRank
        {
            get
            {
                // Created on first access and then reused. The Parameter string selects the action
                // in the shared CanExecute/Execute pair.
                return _addRankCommand ?? (_addRankCommand = new VPDataTypeCommand(CanExecute, Execute)
                {
                    Parameter = "addRank",
                });
            }
        }

        #endregion

        #region [M] public ICommand RemoveRank

        public ICommand RemoveRank
        {
            get
            {
                // Same lazy pattern as AddRank, with the removeRank parameter.
                return _removeRankCommand ?? (_removeRankCommand = new VPDataTypeCommand(CanExecute, Execute)
                {
                    Parameter = "removeRank",
                });
            }
        }

        #endregion

        #region [M] private bool CanExecute(object parameter)

        /// <summary>
        /// Enables both known actions unconditionally; the rank limits are enforced in Execute. The
        /// commands therefore stay enabled at 1 or 6 ranks, and unknown or null parameters are
        /// disabled.
        /// </summary>
        private bool CanExecute(object parameter)
        {
            if (parameter == null)
            {
                return false;
            }
            switch (parameter.ToString())
            {
                case "addRank":
                    return true;

                case "removeRank":
                    return true;
            }
            return false;
        }

        #endregion

        #region [M] private void Execute(object parameter)

        /// <summary>
        /// Keeps RankCount within 1..6: adding at 6 or removing at 1 does nothing.
        /// </summary>
        private void Execute(object parameter)
        {
            if (parameter == null)
            {
                return;
            }
            switch (parameter.ToString())
            {
                case "addRank":
                    if (RankCount < 6)
                    {
                        RankCount += 1;
                    }
                    break;

                case "removeRank":
                    if (RankCount > 1)
                    {
                        RankCount -= 1;
                    }
                    break;
            }
        }

        #endregion

        #region [P] public override string DiagnosticObjectName

        /// <summary>
        /// Diagnostics name this object by its UI caption, which is empty without a definition.
        /// </summary>
        public override string DiagnosticObjectName => TagName;

        #endregion

        #region [x] public override string DiagnosticObjectOwnerName

        public override string DiagnosticObjectOwnerName
        {
            // When the owner is a VPObject, joins the owner's owner name and the owner's name with
            // a dot, for example "Block.Var". Otherwise the result is empty.
            get => this.Owner is VPObject owner
                ? owner.DiagnosticObjectOwnerName + @"." + owner.DiagnosticObjectName
                : string.Empty;
        }

        #endregion

        #region [CL] S7ArrayBounds

        /// <summary>
        /// One set of bounds, lower or upper, for ranks 1 to 6, attached to its VPS7DataType.
        /// Writes recompute the owner's capacity and raise the matching LBound or UBound change.
        /// </summary>
        public class S7ArrayBounds : IDataErrorInfo
        {
            #region forward field

            #region [m] [DoItNow] private VPS7DataType _owner

            private VPS7DataType _owner;

            #endregion

            #region [m] [DoItNow] private EVPBoundType _type

            private EVPBoundType _type;

            #endregion

            #endregion

            #region [E] EVPBoundType

            public enum EVPBoundType
            {
                LBound,
                UBound,
            }

            #endregion

            #region [x] [ p ] [DoItNow] private Dictionary<byte, int> _bounds

            /// <summary>
            /// Keys 1 to 6 are created in the constructor and no others are added, so writes to any
            /// other key are ignored.
            /// </summary>
            private Dictionary<byte, int> _bounds = new Dictionary<byte, int>();

            #endregion

            #region [X] public int this[byte key]

            public int this[byte key]
            {
                // Unknown keys read as 0.
                get => _bounds.ContainsKey(key) ? _bounds[key] : 0;
                set
                {
                    // Only a real change recalculates and notifies. For example, raising rank 1's
                    // upper bound from 0 to 9 gives capacity 10 and a UBound notification.
                    if (SetBound(key, value))
                    {
                        _owner.RecalcCapacity();
                        switch (_type)
                        {
                            case EVPBoundType.LBound:
                                _owner.OnChangedNotification(EVPVariableChangeContext.LBound);
                                _owner.RaisePropertyChanged(nameof(LBounds));
                                break;
                            case EVPBoundType.UBound:
                                _owner.OnChangedNotification(EVPVariableChangeContext.UBound);
                                _owner.RaisePropertyChanged(nameof(UBounds));
                                break;
                        }
                    }
                    else
                    {
                        // A write that changes nothing still repairs a zero capacity, so a fresh
                        // array whose bounds are all 0..0 gets capacity 1.
                        if (_owner.Capacity <= 0)
                        {
                            _owner.RecalcCapacity();
                        }
                    }
                }
            }

            #endregion

            #region [M] public S7ArrayBounds(VPS7DataType owner, EVPBoundType type)

            public S7ArrayBounds(VPS7DataType owner, EVPBoundType type)
            {
                _owner = owner;
                _type = type;

                // All six ranks start at 0, so each unused rank spans 0..0.
                for (byte i = 1; i <= 6; ++i)
                {
                    _bounds.Add(i, 0);
                }
            }

            #endregion

            #region [M] public bool SetBound(byte key, int newBound)

            /// <summary>
            /// Returns true only when the key exists and the value differs. The value is then
            /// clamped to -32768..32767, so 40000 is stored as 32767. The comparison with the
            /// stored value uses the unclamped input.
            /// </summary>
            public bool SetBound(byte key, int newBound)
            {
                if (_bounds.ContainsKey(key) && !Equals(newBound, _bounds[key]))
                {
                    if (newBound < -32768)
                    {
                        newBound = -32768;
                    }
                    if (newBound > 32767)
                    {
                        newBound = 32767;
                    }
                    _bounds[key] = newBound;
                    return true;
                }
                return false;
            }

            #endregion

            #region IDataErrorInfo Members

            #region [P] [DoItNow] string Error

            /// <summary>
            /// Last message returned by the column indexer.
            /// </summary>
            public string Error { get; private set; }

            #endregion

            #region [P] string this[string columnName]

            /// <summary>
            /// Column names "[1]" to "[6]" select a rank; any other name maps to rank 0, which
            /// reads 0..0 and passes. Validation goes through the owner, so reading this also
            /// rewrites the owner's Error.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    byte key = 0;

                    switch (columnName)
                    {
                        case "[1]":
                            key = 1;
                            break;
                        case "[2]":
                            key = 2;
                            break;
                        case "[3]":
                            key = 3;
                            break;
                        case "[4]":
                            key = 4;
                            break;
                        case "[5]":
                            key = 5;
                            break;
                        case "[6]":
                            key = 6;
                            break;
                    }

                    _owner.BoundsValid(key, out var result);
                    return Error = result;
                }
            }

            #endregion

            #endregion
        }

        #endregion

        #region Array bounds validation

        /// <summary>
        /// Fails when the upper bound is below the lower one, for example 5..2. The result always
        /// replaces the owner's Error, so a passing rank clears an earlier message. Both this
        /// object and its Parent are told the error changed. Because the return value reads Error
        /// back, an error on the element type also makes it false.
        /// </summary>
        public bool BoundsValid(byte rank, out string error)
        {
            error = null;

            if (UBounds[rank] < LBounds[rank])
            {
                ErrorNumber = EVPDatatypeError.InvalidArrayBounds;
                error = LanguageLoader.GetText(20010020,
                    "@Arrayobergrenze ist kleiner als die Arrayuntergrenze. Bitte korrigieren Sie die Einstellung!");
            }

            Error = error;

            OnChangedNotification(EVPVariableChangeContext.Error);
            Parent?.OnChangedNotification(EVPVariableChangeContext.Error);

            return string.IsNullOrEmpty(Error);
        }

        /// <summary>
        /// Stops at the first failing rank so its message stays in Error. Without the break, a
        /// later valid rank would clear that message.
        /// </summary>
        public void CheckArrayBounds()
        {
            for (byte i = 1; i <= RankCount; i++)
            {
                if (BoundsValid(i, out var test) == false)
                    break;
            }
        }

        #endregion
    }
}
