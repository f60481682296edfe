/*
 * Wraps one entry of a variable table as a row item for an enumeration view, exposing its caption,
 * data type, startup, actual and online values and address data, and turning change events from
 * the source variable and from the owning view into PropertyChanged notifications. Values live in
 * the source variable, keyed by Index. Value uses the indexer with the true flag, and ActualValue
 * uses the plain indexer. Each creates a missing value through the value factory from a startup
 * value, with the owner's notifications switched off during the write. OnlineValue is a separate
 * copy built from ActualValue, recorded in ValueHistory and thrown away whenever the actual value
 * is set or recreated. The constructor wires the event handlers, and OnDispose sets _disposing
 * first so that later setters and handlers return early.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.Contracts.Variables;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.Extension.Environment;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Notification;
using Pelnolia.S7System.S7Datatype;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.S7Value;
using Pelnolia.S7System.S7Value.Factory;
using Pelnolia.S7System.S7Value.Interface;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.S7Variable
{
    /// <summary>
    /// The null checks compare Variable with default(TVariableSource). For a reference-type
    /// argument this is a plain null test.
    /// </summary>
    public sealed class VPS7VariableEnumerationItem<TVariableSource> : VPObject, IVPS7VariableEnumeratorItem, IVPS7OnlineItem where TVariableSource : IVPS7VariableEnumeratorSource
    {
        #region Fields

        /// <summary>
        /// The view extension that owns this item. The Owner setter subscribes to its
        /// VariableTableContextChanged event.
        /// </summary>
        private IVPS7VariableEnumeratorExtension _owner;

        private IVPS7VariableEnumeratorItem _parent;
        /// <summary>
        /// The source variable. The Variable setter subscribes to its VariableContentChanged event.
        /// </summary>
        private IVPS7VariableEnumeratorSource _variable;

        /// <summary>
        /// The key this item uses in the variable's value indexers and startup value dictionaries.
        /// The constructor sets it from the variable's BaseValueIndex.
        /// </summary>
        private int _index;
        private int[] _indexList;
        /// <summary>
        /// Rank or Dimension for array types to check how neasted arrays are
        /// </summary>
        private byte _rank;

        /// <summary>
        /// Zero means no hash has been drawn yet. HashCode fills it on first read.
        /// </summary>
        private int _hash;
        /// <summary>
        /// Only its change matters. Refresh flips it so that a PropertyChanged event is raised each
        /// time.
        /// </summary>
        private bool _isPerformRender;
        private bool _isOnline;
        /// <summary>
        /// The online copy cached by OnlineValue. This item disposes it whenever it is replaced or
        /// invalidated.
        /// </summary>
        private IVPS7VariableValue _onlineValue;
        private EVPItemStatus _status;
        /// <summary>
        /// Created once in the constructor. Its operand type and block number are overwritten from
        /// the owner's block on every AddressInfo read.
        /// </summary>
        private readonly VPS7AddressInfoOnline _addressInfo;
        /// <summary>
        /// Adding to this collection copies the newest entry's content into OnlineValue, see
        /// OnValueHistoryCollectionChanged.
        /// </summary>
        private VPOnlineValueCollection _valueHistory;
        /// <summary>
        /// Caption rewrites this cache on every read. AddressPath fills it only while it is null or
        /// whitespace.
        /// </summary>
        private string _addressPath;
        /// <summary>
        /// Set at the start of OnDispose. After that most setters and both event handlers return
        /// without acting.
        /// </summary>
        private bool _disposing;
        #endregion

        #region Properties


        #region Owner
        /// <summary>
        /// The setter moves the context-change handler from the old owner to the new one. The
        /// equality check stops the same handler from being attached twice to one owner.
        /// </summary>
        public IVPS7VariableEnumeratorExtension Owner
        {
            get => _owner;
            set
            {
                if (_disposing) return;
                if (Equals(_owner, value)) return;

                if (_owner != null)
                {
                    _owner.VariableTableContextChanged -= OnOwnerViewChanged;
                }
                _owner = value;
                if (_owner != null)
                {
                    _owner.VariableTableContextChanged += OnOwnerViewChanged;
                }
            }
        }

        /// <summary>
        /// Flag to send variable remove flag back to enumeration view
        /// </summary>
        public bool IsRemoveable => !Equals(Variable, default(TVariableSource)) && Variable.IsRemoveable;

        /// <summary>
        /// Flat for editable variable value cell
        /// </summary>
        public bool IsValueEditable => !Equals(Variable, default(TVariableSource)) && Variable.IsValueEditable;

        #endregion

        #region Caption
        /// <summary>
        /// Recomputed on every read, and the cache is overwritten. A later AddressPath or Name read
        /// then returns this newest caption.
        /// </summary>
        public string Caption
        {
            get
            {
                _addressPath = VPS7VariableEnumeratorExtension.GetCaption(this);
                return _addressPath;
            }
        }

        /// <summary>
        /// Returns the cached caption and computes it only when the cache is blank. A renamed
        /// variable shows up here only after Caption has been read again.
        /// </summary>
        public string AddressPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_addressPath))
                {
                    _addressPath = VPS7VariableEnumeratorExtension.GetCaption(this);
                }
                return _addressPath;
            }
        }

        public string Name
        {
            get => AddressPath;
        }
        #endregion

        #region Adresse

        /// <summary>
        /// Formats the prefix, the byte and the bit as whole numbers. For example, ByteAddress 12
        /// and BitAddress 3 give the prefix followed by "12.3". Each read goes through AddressInfo,
        /// so Owner and its Owner must be set.
        /// </summary>
        public string Address
        {
            get
            {
                VPS7AddressInfoOnline adr = AddressInfo;
                return $"{adr.PreFix}{adr.ByteAddress:d}.{adr.BitAddress:d}";
            }
        }
        #endregion

        #region StructureAddressInfo

        /// <summary>
        /// This is the source variable's own address info, which Variable must provide through
        /// IVPS7VariableProperties. It is not the online AddressInfo of this item.
        /// </summary>
        public IVPS7AddressInfo StructureAddressInfo
        {
            get => ((IVPS7VariableProperties)Variable).AddressInfo;
        }
        #endregion

        #region PredeccessorItem
        /// <summary>
        /// Object that refers the item over its owner (parent)
        /// </summary>
        public IVPS7VariableEnumeratorItem PredeccessorItem { get; private set; }
        /// <summary>
        /// Read-only alias of PredeccessorItem.
        /// </summary>
        public IVPS7VariableEnumeratorItem GetPredeccessorItem => PredeccessorItem;

        #endregion

        #region Parent

        /// <summary>
        /// Variable parent variable if item is variable declared in a structure or a parameter of a function
        /// </summary>
        public IVPS7VariableEnumeratorItem Parent
        {

            get => _parent;
            set
            {
                // The value is stored even while disposing, so OnDispose can clear it. Only the
                // notification is skipped.
                if (Equals(_parent, value)) return;
                _parent = value;
                if (!_disposing)
                    this.RaisePropertyChanged("Parent");
            }
        }
        #endregion

        #region Variable

        /// <summary>
        /// Referenced variable source item in the variable table
        /// </summary>
        public IVPS7VariableEnumeratorSource Variable
        {
            get => _variable;
            set
            {
                if (_disposing) return;
                // Like Owner, the setter moves the content-change handler to the new variable, and
                // the equality check keeps it from being attached twice.
                if (Equals(_variable, value)) return;

                if (_variable != null)
                {
                    _variable.VariableContentChanged -= OnVariableContentChanged;
                }
                _variable = value;

                if (_variable != null)
                {
                    _variable.VariableContentChanged += OnVariableContentChanged;
                }

                if (!_disposing)
                    this.RaisePropertyChanged("Variable");
            }
        }
        #endregion

        #region DataType
        /// <summary>
        /// Returns the variable data type 
        /// </summary>
        public VPS7DataType DataType => Variable?.Owner != null && !Equals(Variable, default(TVariableSource)) && Index >= 0
                                        ? Variable.DataType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE && Variable.DataType.OfType != null
                                              ? Variable.DataType.OfType as VPS7DataType
                                              : Variable.DataType as VPS7DataType
                                        : Variable?.Owner != null && !Equals(Variable, default(TVariableSource))
                                              ? Variable.DataType as VPS7DataType
                                              : null;
        /// <summary>
        /// For arrays the element type name is shown. Like the DataType property above, the
        /// array type name is used when OfType is not set.
        /// </summary>
        public string DataTypeName => !Equals(Variable, default(TVariableSource))
                                              ? Variable?.DataType == null
                                                    ? null
                                                    : Variable.DataType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE && Variable.DataType.OfType != null
                                                              ? Variable.DataType.OfType.ToString()
                                                              : Variable.DataType.ToString()
                                              : null;
        public string DataTypeExt => string.Empty;
        /// <summary>
        /// Without a variable this is an empty string. Writes are discarded.
        /// </summary>
        public string Comment
        {
            get
            {
                if (Equals(Variable, default(TVariableSource))) return string.Empty;

                return Variable.Comment;
            }
            set
            {
            }
        }

        /// <summary>
        /// Value status, used while exporting and importing
        /// </summary>
        public EVPItemStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                if (_disposing) return;
                // Because of the equality check, assigning REMOVED twice passes it on to the
                // source variable only once.
                if (Equals(_status, value)) return;
                _status = value;
                this.RaisePropertyChanged("Status");

                // if status was change to removed, make also sure that source variable is marked as removed
                if (_status == EVPItemStatus.REMOVED)
                {
                    Variable.Status = _status;
                }
            }
        }

        #endregion
        /// <summary>
        /// Value returns an S7 value with a data type from variable and the value from variable context
        /// </summary>
        public IVPS7VariableValue Value
        {
            // Returns the stored value at Index if there is one. Otherwise it creates one from the
            // startup value, writes it into the variable and reads it back. The getter returns
            // null when there is no variable or the variable has no owner.
            get
            {
                if (Variable?.Owner != null && !Equals(Variable, default(TVariableSource)))
                {
                    if (Variable[Index, true] != null)
                        return Variable[Index, true];

                    // Starts as true. If the try block fails before the owner's state is captured,
                    // the finally block writes true back to NotificationActive.
                    var notificationState = true;
                    try
                    {
                        if (DataType != null)
                        {
                            object startup = null;
                            // Looks up the startup value with flag false under Index. A missing
                            // key leaves startup null, and the factory then receives null.
                            if (Variable.StartupValues(false).ContainsKey(Index))
                            {
                                startup = Variable.StartupValues(false)[Index];
                            }
                            notificationState = Variable.Owner.NotificationActive;
                            // Notifications are switched off only for the indexer write below, and
                            // the finally block restores the saved state even if the factory
                            // throws.
                            Variable.Owner.NotificationActive = false;
                            Variable[Index, true] = VPS7VariableValueFactory.Instance.CreateS7Value(
                                Variable as VPS7VariableBase,
                                DataType.DataTypeSpecification.Type,
                                startup
                            );
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // The error is only logged. The getter then goes on to return whatever the
                        // indexer holds, which may be null.
                        VPLoggingFunctions.Error(this, $"Source:{GetType().Name}::ActualValue.Set  --> Error:{ex.Message}");
                    }
                    finally
                    {
                        Variable.Owner.NotificationActive = notificationState;
                    }

                    // Read back from the variable rather than from the factory result, so the
                    // value returned is the one the variable actually stored.
                    return Variable[Index, true];
                }
                return null;
            }
            set
            {
                if (_disposing) return;
                if (Equals(Variable, default(TVariableSource))) return;
                // Writes straight into the variable's flagged slot and raises only Value.
                // ValueAsString is raised through the variable's own Value change event.
                Variable[Index, true] = value;
                this.RaisePropertyChanged("Value");
            }
        }
        #region ValueAsString

        public string ValueAsString => Value != null ? Value.ValueAsDisplayFormat : string.Empty;

        #endregion

        #region ActualValue

        /// <summary>
        /// Works like Value but on the plain indexer with StartupValues(true). For example, with
        /// Index 2 and startup values {2: 5}, the first read creates a value from 5, stores it at
        /// Variable[2], drops the online copy and returns Variable[2]. Later reads return
        /// Variable[2] directly.
        /// </summary>
        public IVPS7VariableValue ActualValue
        {
            get
            {
                if (_disposing) return null;
                if (Variable?.Owner != null && !Equals(Variable, default(TVariableSource)))
                {
                    if (Variable[Index] != null)
                        return Variable[Index];

                    var notificationState = true;
                    try
                    {
                        if (DataType != null)
                        {
                            object startup = null;
                            if (Variable.StartupValues(true).ContainsKey(Index))
                            {
                                startup = Variable.StartupValues(true)[Index];
                            }
                            notificationState = Variable.Owner.NotificationActive;
                            Variable.Owner.NotificationActive = false;

                            Variable[Index] =
                                VPS7VariableValueFactory.Instance.CreateS7Value(Variable as VPS7VariableBase,
                                                                                      DataType.DataTypeSpecification.Type, startup);
                        }

                        // Runs whenever no actual value was stored, even if DataType is null. The
                        // next OnlineValue read then rebuilds the copy from the current actual
                        // value.
                        _onlineValue?.Dispose();
                        _onlineValue = null;
                        this.RaisePropertyChanged("OnlineValue");
                    }
                    catch (System.Exception ex)
                    {
                        VPLoggingFunctions.Error(this, $"Source:{GetType().Name}::ActualValue.Set  --> Error:{ex.Message}");
                    }
                    finally
                    {
                        Variable.Owner.NotificationActive = notificationState;
                    }

                    return Variable[Index];
                }
                return null;
            }
            set
            {
                if (_disposing) return;
                if (Equals(Variable, default(TVariableSource))) return;
                // The online copy is disposed before the write, so the next OnlineValue read
                // creates a fresh copy with the new value's type and content and adds it to the
                // history.
                _onlineValue?.Dispose();
                _onlineValue = null;

                Variable[Index] = value;
                this.RaisePropertyChanged("ActualValue");
                this.RaisePropertyChanged("OnlineValue");
            }
        }

        /// <summary>
        /// Reads OnlineValue, not ActualValue. The first read can therefore create the online copy
        /// and add a history entry.
        /// </summary>
        public string ActualValueAsString
        {
            get
            {
                return OnlineValue == null ? string.Empty : OnlineValue.ValueAsDisplayFormat;
            }
        }

        /// <summary>
        /// Uses the S7 format of the actual value, unlike ActualValueAsString, which uses the
        /// display format of the online copy.
        /// </summary>
        public string ActualParamValueAsString => ActualValue == null ? string.Empty : ActualValue.ValueAsS7Format;

        #endregion       

        #region Rank

        public byte Rank
        {
            get
            {
                return _rank;
            }
            set
            {
                // Equal values are ignored, so no PropertyChanged event is raised for them.
                if (Equals(_rank, value)) return;
                if (_disposing) return;
                _rank = value;
                this.RaisePropertyChanged("Rank");
            }
        }

        /// <summary>
        /// Selects which slot of the variable's value indexers and startup dictionaries this item
        /// reads and writes.
        /// </summary>
        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                if (Equals(_index, value))
                    return;
                if (_disposing)
                    return;
                _index = value;
                this.RaisePropertyChanged("Index");
            }
        }

        public int[] IndexArray
        {
            get
            {
                return _indexList;
            }
            // Unlike the other setters there is no equality check, so every assignment raises
            // IndexArray, even when the same array is assigned again.
            set
            {
                if (_disposing) return;
                _indexList = value;
                this.RaisePropertyChanged("IndexArray");
            }
        }
        /// <summary>
        /// Max history count  which was saved while online changes
        /// </summary>
        public int ChangedHistoryLimit => Owner?.ValueHistoryLimit ?? 50;

        /// <summary>
        /// Refresh interval taken from the owning view, or 250 when there is no owner.
        /// </summary>
        public uint Interval => Owner?.ValueRefreshInterval ?? 250;
        #endregion
        /// <summary>
        /// If flag is true the plotter will be visible in variable table controll view 
        /// </summary>
        public bool IsPlotter => Owner != null && Owner.ShowOnlineValuePlotter;
        /// <summary>
        /// Flag to refresh the value cell in the variable table
        /// </summary>
        public bool IsPerformRender
        {
            get => _isPerformRender;
            set
            {
                // The equality check is why Refresh toggles this flag instead of assigning true.
                if (Equals(_isPerformRender, value)) return;
                if (_disposing) return;
                _isPerformRender = value;
                this.RaisePropertyChanged("IsPerformRender");
            }
        }
        /// <summary>
        /// Flag that is used to indicate that the plc cycle should be stopped and restarted at a predefined interval 
        /// defined in the variable table view i.e ValueRefreshInterval.
        /// </summary>
        public bool IsIntervalUpdate => Owner != null && Owner.OnlineValueUpdatePerInterval;

        /// <summary>
        /// Flag to represent that the item has been changed and the source variable should be updated
        /// </summary>
        public bool IsDirty { get; set; }


        #region Availability
        /// <summary>
        /// The availability and OPC UA members below return fixed values and ignore writes.
        /// </summary>
        public bool AvailabilityVisu
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public EVPOpcUaOpcUaAvailability AvailabilityOpcUa
        {
            get
            {
                return EVPOpcUaOpcUaAvailability.None;
            }
            set
            {
            }
        }

        public string OpcUaNodeId
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        /// <summary>
        /// Always false. This item never reports an address error.
        /// </summary>
        public bool IsAddressError
        {
            get { return false; }
        }
        #endregion

        /// <summary>
        /// The name of the owner's ItemOwner when the owner implements IVPItem. Otherwise it is
        /// null.
        /// </summary>
        public string Source
        {
            get
            {
                return (Owner as IVPItem)?.ItemOwner.Name;
            }
        }

        public string OperandTypeAsString
        {
            get
            {
                return string.Empty;
            }
        }
        #endregion

        #region Constructor

        public VPS7VariableEnumerationItem(
            IVPS7VariableEnumeratorExtension owner,
            IVPS7VariableEnumeratorItem parent,
            TVariableSource variable,
            IVPS7VariableEnumeratorItem predeccessor)
        {
            // The suspension flag is set for the whole construction and is cleared in the finally
            // block even if a step throws.
            try
            {
                IsObjectChangeNotificationSuspended = true;
                // Owner is still unassigned at this point, so ChangedHistoryLimit falls back to 50
                // for the limit passed to the collection.
                ValueHistory = new VPOnlineValueCollection(ChangedHistoryLimit);
                ValueHistory.CollectionChanged += OnValueHistoryCollectionChanged;

                Owner = owner;
                Parent = parent;
                Variable = variable;
                PredeccessorItem = predeccessor;
                // Read from the argument itself, so variable must not be null here.
                Index = variable.BaseValueIndex;
                // The address info starts from the variable's address offset, or from 0 when there
                // is no variable.
                _addressInfo = new VPS7AddressInfoOnline(new VPS7AddressInfoBase(Variable?.AddressOffset() ?? 0));
            }
            finally
            {
                IsObjectChangeNotificationSuspended = false;
            }

        }
        #endregion

        #region OnDispose
        /// <summary>
        /// _disposing is set before anything else. Because the Owner and Variable setters return
        /// early once it is set, the handlers are detached here directly instead of through those
        /// setters.
        /// </summary>
        protected override void OnDispose()
        {
            try
            {
                IsObjectChangeNotificationSuspended = true;
                _disposing = true;
                if (ValueHistory != null)
                {
                    ValueHistory.CollectionChanged -= OnValueHistoryCollectionChanged;
                }
                if (Variable != null)
                {
                    _variable.VariableContentChanged -= OnVariableContentChanged;
                }
                if (_owner != null)
                {
                    _owner.VariableTableContextChanged -= OnOwnerViewChanged;
                }
                _onlineValue?.Dispose();
                _onlineValue = null;
                Owner = null;
                Parent = null;
                Variable = null;
                PredeccessorItem = null;
            }
            catch (System.Exception ex)
            {
                // Errors are reported to the debug provider, and base.OnDispose runs in every
                // case.
                VPDebugProvider.Fail(ex.Message);
            }
            finally
            {
                base.OnDispose();
            }
        }
        #endregion

        #region EventHandling
        /// <summary>
        /// Only Add is handled. When OnlineValue itself adds the first entry, _onlineValue is
        /// already assigned, so reading OnlineValue here returns that copy and does not add a
        /// second entry.
        /// </summary>
        private void OnValueHistoryCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e == null) return;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        // If there is element in the value history and the onlinevalue is already created then update is value property with the last value
                        if (e.NewItems != null && e.NewItems.Count > 0)
                        {
                            // Only the last of several new items is used, so the online copy ends
                            // up with the newest content.
                            var onlineValue = e.NewItems[e.NewItems.Count - 1] as VPOnlineValue;
                            if (onlineValue != null && OnlineValue != null)
                                OnlineValue.Value = onlineValue.Content;
                        }
                        break;
                    }
            }
        }

        #region OnOwnerViewChanged
        /// <summary>
        /// Turns view-level setting changes into PropertyChanged events for the matching item
        /// properties. Other contexts are ignored.
        /// </summary>
        private void OnOwnerViewChanged(EVPVariableChangeContext context)
        {
            if (_disposing) return;
            switch (context)
            {
                case EVPVariableChangeContext.Plotter:
                    this.RaisePropertyChanged("IsPlotter");
                    break;
                case EVPVariableChangeContext.Interval:
                    this.RaisePropertyChanged("Interval");
                    break;
                case EVPVariableChangeContext.GoOnline:
                case EVPVariableChangeContext.GoOffline:
                    // Only the notification is raised. _isOnline is changed solely through the
                    // IsOnline setter.
                    this.RaisePropertyChanged("IsOnline");
                    break;
            }
        }
        #endregion

        #region OnVariableContentChanged
        private void OnVariableContentChanged(VPVariableChangedArguments e)
        {
            if (_disposing) return;

            // Nothing is raised while the owner's notifications are switched off, which includes
            // the writes made while the value getters create missing values.
            if (Owner?.Owner == null || Owner.Owner.NotificationActive == false)
                return;

            // Send the item removeable signal all the time when variable changed
            this.RaisePropertyChanged("IsRemoveable");

            // Events from this item's own variable are handled. Events from other sources pass
            // only with the Unknown context, which has no case below, so they raise just
            // IsRemoveable above.
            if (e.Source != null &&
                (e.Source.Equals(Variable) ||
                e.ChangedContext == EVPVariableChangeContext.Unknown))
            {
                switch (e.ChangedContext)
                {
                    case EVPVariableChangeContext.Name:
                        this.RaisePropertyChanged("Caption");
                        break;
                    case EVPVariableChangeContext.DataType:
                    case EVPVariableChangeContext.DataTypeTag:
                        this.RaisePropertyChanged("DataTypeName");
                        break;
                    // Changes to structure and size raise no property changes on this item.
                    case EVPVariableChangeContext.VarType:
                    case EVPVariableChangeContext.Sequence:
                    case EVPVariableChangeContext.TotalSizeInByte:
                    case EVPVariableChangeContext.InstanceNumber:
                    case EVPVariableChangeContext.SubDataType:
                    case EVPVariableChangeContext.Capacity:
                    case EVPVariableChangeContext.LBound:
                    case EVPVariableChangeContext.UBound:
                        break;
                    case EVPVariableChangeContext.Comment:
                        this.RaisePropertyChanged("Comment");
                        break;
                    case EVPVariableChangeContext.Address:
                        this.RaisePropertyChanged("Address");
                        break;
                    #region online
                    // Only the flagged value and its display string are raised. The online
                    // properties follow the ActualValue context instead.
                    case EVPVariableChangeContext.Value:
                        this.RaisePropertyChanged("Value");
                        this.RaisePropertyChanged("ValueAsString");
                        break;
                    case EVPVariableChangeContext.ActualValue:
                        this.RaisePropertyChanged("ActualValue");
                        this.RaisePropertyChanged("ActualValueAsString");
                        this.RaisePropertyChanged("ActualParamValueAsString");
                        this.RaisePropertyChanged("OnlineValue");
                        break;
                    case EVPVariableChangeContext.GoOnline:
                    case EVPVariableChangeContext.GoOffline:
                        this.RaisePropertyChanged("IsOnline");
                        break;
                        #endregion
                }
            }
        }
        #endregion

        #region IDataErrorInfo
        /// <summary>
        /// IDataErrorInfo members: no item-level or column-level error is ever reported.
        /// </summary>
        public string Error { get { return string.Empty; } }
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        public string this[string columnName] => string.Empty;
        #endregion
        #endregion

        #region IVPS7OnlineItem

        #region OnlineValue

        /// <summary>
        /// Builds a separate copy of the actual value with the same substituted type and content.
        /// The cache is kept while the actual value's substituted type matches. When the types
        /// differ, the copy is disposed and rebuilt. Each new copy is added to ValueHistory. The
        /// getter returns null when there is no actual value.
        /// </summary>
        public IVPS7VariableValue OnlineValue
        {
            get
            {
                var actualValue = ActualValue;
                if (actualValue == null) return null;
                if (_onlineValue != null && _onlineValue.S7DataTypeSubstituation != actualValue.S7DataTypeSubstituation)
                {
                    _onlineValue.Dispose();
                    _onlineValue = null;
                }

                if (_onlineValue == null)
                {
                    _onlineValue = VPS7VariableValueFactory.Instance.CreateS7Value(Variable as VPS7VariableBase, actualValue.S7DataTypeSubstituation, actualValue.Value, null, true);
                    // The flag is set on the new copy before it is wrapped and added to the
                    // history.
                    _onlineValue.SuspendChangedNotification = true;
                    ValueHistory.Add(new VPOnlineValue(_onlineValue));
                    if (!_disposing)
                        this.RaisePropertyChanged("ActualValueAsString");
                }
                return _onlineValue;
            }
        }

        /// <summary>
        /// The value written to the PLC is the flagged Value, not the actual value.
        /// </summary>
        public IVPS7VariableValue WriteValue { get { return Value; } }

        public VPOnlineValueCollection ValueHistory
        {
            get
            {
                return _valueHistory;
            }
            // Assigned only by the constructor, before _disposing can be set.
            private set
            {

                if (_disposing) return;
                _valueHistory = value;
                this.RaisePropertyChanged("ValueHistory");
            }
        }

        #endregion

        #region AddressInfo

        /// <summary>
        /// Requires Owner and Owner.Owner. On each read the block type (cast to the operand type)
        /// and the block number are copied in. When no block is found, the previous values stay.
        /// </summary>
        public VPS7AddressInfoOnline AddressInfo
        {
            get
            {
                var block = Owner.Owner.GetBlock();
                if (block != null)
                {
                    _addressInfo.OperandType = (EVPS7VariableOperandType)block.Header.BlockType;
                    _addressInfo.OperantAddress = block.Header.BlockNumber;
                }
                return _addressInfo;
            }
        }

        #endregion

        public EVPS7VariableOperandType OperandType
        {
            get { return AddressInfo.OperandType; }
        }

        /// <summary>
        /// A random hash drawn once per instance and kept after that. If the drawn hash happens to
        /// be zero, the next read draws again.
        /// </summary>
        public int HashCode
        {
            get { return _hash == 0 ? _hash = Guid.NewGuid().GetHashCode() : _hash; }
        }

        /// <summary>
        /// A get-only auto-property that is never assigned in this class, so it stays false.
        /// </summary>
        public bool IsWriting { get; }

        public bool IsReadingForced
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public byte OnlineErrorCode { get; set; }
        #region Refresh OnlineValues

        /// <summary>
        /// Does nothing while offline. It raises every value property and then flips
        /// IsPerformRender, so the render flag changes, and is raised, on every call.
        /// </summary>
        public void Refresh()
        {
            if (_disposing) return;
            if (IsOnline == false) return;
            this.RaisePropertyChanged("ActualValue");
            this.RaisePropertyChanged("ValueAsString");
            this.RaisePropertyChanged("Value");
            this.RaisePropertyChanged("ActualValueAsString");
            this.RaisePropertyChanged("ActualParamValueAsString");
            this.RaisePropertyChanged("OnlineValue");
            IsPerformRender = !IsPerformRender;
        }
        #endregion
        #region IsOnline
        public bool IsOnline
        {
            get { return _isOnline; }
            // No equality check, so every assignment raises IsOnline.
            set
            {
                if (_disposing) return;
                _isOnline = value;
                this.RaisePropertyChanged("IsOnline");
            }
        }
        #endregion
        #endregion

        #region IAddressOwner b
        /// <summary>
        /// The explicit interface members below forward to this item's public members or to
        /// Variable. Their setters discard the value.
        /// </summary>
        IVPS7DataType IVPAddressOwner.DataType => DataType;
        /// <summary>
        /// Offset value for unspecified variables this offset is used to access the parameter values of a function or function block
        /// </summary>
        public double AddressOffset
        {
            // Reads and writes the offset on AddressInfo, so they also refresh its block data and
            // need the owner chain.
            get { return AddressInfo.Offset; }
            set
            {
                AddressInfo.Offset = value;
            }
        }

        public object TagVariant { get; set; }

        /// <summary>
        /// Returns the owner's own owner, the same object whose NotificationActive and GetBlock
        /// this class uses.
        /// </summary>
        IVPS7VariableOwner IVPAddressOwner.Owner => Owner?.Owner;




        string IVPS7VariableProperties.GroupName
        {
            get
            {
                // Unlike most members here, Variable is used without a null check.
                return Variable.GroupName;
            }
            set
            {
                // Nothing to set here
            }
        }
        IVPS7AddressInfo IVPS7VariableProperties.AddressInfo
        {
            get
            {
                return AddressInfo;
            }
        }

        Guid IVPVariable.Id
        {
            get { return Variable?.Id ?? Guid.Empty; }
        }

        bool IVPS7VariableProperties.IsRemoveable
        {
            get
            {
                return IsRemoveable;
            }
            set
            {
                // Nothing to set here
            }
        }

        string IVPVariable.DataTypeTag
        {
            get
            {
                return Variable?.DataTypeTag;
            }
            set
            {
                // Nothing to set here
            }
        }

        string IVPVariable.Address
        {
            get
            {
                return Address;
            }
            set
            {
                // Nothing to set here
            }
        }

        string IVPVariable.Name
        {
            get
            {
                return Name;
            }
            set
            {
                // Nothing to set here
            }
        }

        string IVPVariable.PreviousName
        {
            get
            {
                return Variable?.PreviousName;
            }
            set
            {
                // Nothing to set here
            }
        }

        string IVPS7VariableProperties.PreviousAddress
        {
            get
            {
                return Variable?.PreviousAddress;
            }
            set
            {
                // Nothing to set here
            }
        }

        int IVPS7VariableProperties.Sequence
        {
            get
            {
                // Returns -1 when there is no variable.
                return Variable?.Sequence ?? -1;
            }
            set
            {
                // Nothing to set here
            }
        }

        double IVPVariable.TotalSizeInByte
        {
            get
            {
                // Returns 0 when there is no variable or the variable does not implement
                // IVPVariable.
                return (Variable as IVPVariable)?.TotalSizeInByte ?? 0;
            }
        }

        /// <summary>
        /// Returns false when there is no variable.
        /// </summary>
        public bool IsEmptyVariable { get { return Variable?.IsEmptyVariable ?? false; } }
        /// <summary>
        /// Stored only on this item and not passed on to Variable.
        /// </summary>
        string IVPVariable.SourceContext { get; set; }

        EVPS7VariableValueDisplayFormat IVPS7OnlineItem.DisplayFormat
        {
            // The display format comes from the source variable, so Variable must be set.
            get { return Variable.DisplayFormat; }
        }
        #endregion
    }
}
