/*
 * Abstract base for a table of S7 variables kept in named groups. Initialize loads the table from
 * the XML held in the item configuration under "variables"/"x_value": ExtractVariableGroups builds
 * the groups, each "variable" element becomes a TVariable passed through AppendVariable, and
 * EvaluateSequences renumbers everything. Exchange writes the table back to that same value. The
 * flags IsInitializing, NotificationActive and IsAddressRecalcActive are shared state: while
 * loading they silence CollectionChanged, variable change handling and name checks. A save handler
 * registered on the owner project in Initialize is removed again in OnDispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using Pelnolia.S7System.Contracts.Variables;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.EventArguments;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.Extension.Environment;
using Pelnolia.S7System.Extension.VariableTable;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Languages;
using Pelnolia.S7System.Notification;
using Pelnolia.S7System.S7Variable;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.Logging;
using static Pelnolia.VPSystem.VPManagement.VPDataConvertFunction;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFolders;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.S7VariableTable
{
    /// <summary>
    /// TVariable needs a parameterless constructor because ExtractVariables creates one instance
    /// per "variable" XML element and fills it afterwards.
    /// </summary>
    public abstract class S7SymbolTable<TVariable> : VPElement, IVPS7VariableOwner, IVPFolderOwner, IVPExchangeable, IVPObject, IVPGlobalEventCacheOwner, IVPTreeItemRename, IVPVariableContainer, IVPS7ProjectOwner where TVariable : VPS7VariableBase, new()
    {
        #region Fields

        /// <summary>
        /// Backing value of InterfaceLength in bytes. VariableStructureToString shows its
        /// fractional part as a single digit after the dot.
        /// </summary>
        private double _interfaceLength;

        private int _interfaceVariableCount;

        /// <summary>
        /// Gates OnCollectionChanged and OnVariableChanged. ExtractVariables clears it while
        /// loading and its finally block sets it again.
        /// </summary>
        private bool _notificationActive;

        /// <summary>
        /// Cache for ProjectOwner. It is filled on first access and cleared by ResetS7Project, so
        /// the next read resolves the project again.
        /// </summary>
        private IVPS7Project _s7Projekt;

        /// <summary>
        /// Set at the start of OnDispose so that IVPObject.IsObjectChangeNotificationSuspended
        /// reports true during teardown, including while UICaption and Comment are reset.
        /// </summary>
        private bool _isDiposing;

        #endregion

        #region Events

        #region CollectionChanged

        /// <summary>
        /// Raised through OnCollectionChanged after variables or groups are appended or removed,
        /// but not while the table is initializing or notifications are off.
        /// </summary>
        public event EventHandler<VPCollectionStatusChangedEventArgs> CollectionChanged;

        #endregion

        #endregion

        #region Properties

        public abstract EVDViewModelInterfaceType InterfaceType { get; }

        public abstract VPS7VariableCollection<TVariable> Variables { get; }

        public abstract bool IsChanged { get; set; }

        /// <summary>
        /// The IsInitializing check keeps the many appends made during Initialize from raising one
        /// event each.
        /// </summary>
        protected virtual void OnCollectionChanged(EVPItemStatus newItemStatus)
        {
            if (IsInitializing || !NotificationActive)
            {
                return;
            }
            CollectionChanged?.Invoke(this, new VPCollectionStatusChangedEventArgs(newItemStatus));
        }

        public virtual void OnVariableChanged(IVPS7Variable variable, EVPVariableChangeContext context)
        {
            // By operator precedence this returns when notifications are off, or when the variable
            // is null and the context is not Plotter, Interval, ActualValue, GoOnline or
            // GoOffline. A null variable can therefore pass only with those five contexts, and
            // each of them returns at the switch below.
            if (!NotificationActive || variable == null
                && context != EVPVariableChangeContext.Plotter
                && context != EVPVariableChangeContext.Interval
                && context != EVPVariableChangeContext.ActualValue
                && context != EVPVariableChangeContext.GoOnline
                && context != EVPVariableChangeContext.GoOffline)
            {
                return;
            }
            if (NotificationActive)
            {
                // Publishes the change to handlers registered under this fixed key before the
                // context-specific handling runs.
                VPDynamicEventManager.Instance.InvokeHandler(this, "{04CE85AC-FE63-48E2-8FE1-54EDE6A08FDF}", new object[] { new VPVariableChangedArguments(this, variable, context) });
            }
            // UITitle is raised for every change that passes the gate, because it shows the
            // variable count and interface length.
            this.RaisePropertyChanged("UITitle");
            // Error and the runtime-only contexts end here without marking the table changed. For
            // example, an ActualValue update never sets IsChanged, while Error only re-signals the
            // variable with NewAddress.
            switch (context)
            {
                case EVPVariableChangeContext.Error:
                    if (NotificationActive && variable != null)
                    {
                        variable.OnObjectChanged(EVPStatusChangeType.NewAddress);
                    }
                    return;
                case EVPVariableChangeContext.ActualValue:
                case EVPVariableChangeContext.TotalSizeInByte:
                case EVPVariableChangeContext.GoOnline:
                case EVPVariableChangeContext.GoOffline:
                case EVPVariableChangeContext.Plotter:
                case EVPVariableChangeContext.Interval:
                case EVPVariableChangeContext.SyncAlarm:
                    return;
            }
            // Any remaining context counts as an edit: the variable is flagged Valued, and the
            // table and its block are marked changed.
            if (NotificationActive && variable != null)
            {
                variable.OnObjectChanged(EVPStatusChangeType.Valued);
            }
            IsChanged = true;
            this.SetBlockChanged();
        }

        /// <summary>
        /// While false, address recalculation is off. ExtractVariables clears it during loading,
        /// and the explicit IVPS7VariableOwner member exposes it.
        /// </summary>
        protected bool IsAddressRecalcActive { get; set; }

        /// <summary>
        /// While true, OnCollectionChanged is silent, ExistsVariableByName and ExistVariable return
        /// false, and RemoveVariable skips the symbolic cache and the status update.
        /// </summary>
        protected bool IsInitializing { get; set; }

        protected double InterfaceLength
        {
            get => _interfaceLength;
            set
            {
                _interfaceLength = value;
                this.RaisePropertyChanged("InterfaceLength");
            }
        }

        public IVPS7Project ProjectOwner => _s7Projekt ?? (_s7Projekt = this.GetS7Project());

        bool IVPS7VariableOwner.IsAddressRecalcActive
        {
            get => IsAddressRecalcActive;
            set => IsAddressRecalcActive = value;
        }

        /// <summary>
        /// Flattens the groups in collection order, so variables appear group by group.
        /// </summary>
        public IEnumerable<IVPVariable> AllVariables => VariableGroups.SelectMany(variableGroup => variableGroup.Variables);

        public virtual string UICaption
        {
            get => _uiCaption;
            set
            {
                _uiCaption = value;
                this.RaisePropertyChanged("UICaption");
            }
        }

        /// <summary>
        /// Never returns null: it uses the count and length text, falls back to the caption if that
        /// text is empty, and returns "" as the last resort.
        /// </summary>
        public virtual string UITitle
        {
            get
            {
                string statement = VariableStructureToString();
                if (string.IsNullOrEmpty(statement))
                {
                    statement = _uiCaption;
                }
                return statement ?? "";
            }
        }

        public bool NotificationActive
        {
            get => _notificationActive;
            set
            {
                // Assigning the current value does nothing. The setter raises no property change
                // either way.
                if (Equals(_notificationActive, value))
                    return;
                _notificationActive = value;
            }
        }

        /// <summary>
        /// Read from the "subCategory" attribute's "value" in the item data. Nothing in this class
        /// sets it.
        /// </summary>
        public string Category => base.ItemData.Data.Attributs.GetValue("subCategory", "value");

        public string Comment
        {
            get => base.ItemData.Data.Attributs.GetValue("comment", "value");
            set
            {
                // An unchanged value returns early, so IsChanged is not set again. Tooltip is
                // raised as well because it embeds the comment.
                if (Equals(Comment, value))
                {
                    return;
                }
                base.ItemData.Data.Attributs.SetValue("comment", "value", value);
                IsChanged = true;
                this.RaisePropertyChanged("Comment");
                this.RaisePropertyChanged("Tooltip");
            }
        }

        public IVPLanguageManager LanguageManager => VPS7SystemLanguageManager.Instance;

        /// <summary>
        /// A deferred query, so it is evaluated again on each enumeration. It yields only variables
        /// whose delete mark is set.
        /// </summary>
        public IEnumerable<TVariable> DeletionList => from variableGroup in VariableGroups
                                                      from variable in variableGroup.Variables
                                                      where variable.IsDeleteMarkSet()
                                                      select variable;

        public bool IsVariablesExtracted { get; set; }

        public bool ShowValue { get; set; }

        public bool ShowOnlineValue { get; set; }

        /// <summary>
        /// The setter pushes the flag to every existing group. Groups created later take it in
        /// AppendVariableGroup. AllowRemove and AllowEdit below work the same way.
        /// </summary>
        public bool AllowNew
        {
            get => _allowNew;
            set
            {
                _allowNew = value;
                foreach (S7VariableGroup<TVariable> variableGroup in VariableGroups)
                {
                    variableGroup.AllowVariableAdd = _allowNew;
                }
                this.RaisePropertyChanged("AllowNew");
            }
        }

        public bool AllowRemove
        {
            get => _allowRemove;
            set
            {
                _allowRemove = value;
                foreach (S7VariableGroup<TVariable> variableGroup in VariableGroups)
                {
                    variableGroup.AllowVariableDelete = _allowRemove;
                }
                this.RaisePropertyChanged("AllowRemove");
            }
        }

        public bool AllowEdit
        {
            get => _allowEdit;
            set
            {
                _allowEdit = value;
                foreach (S7VariableGroup<TVariable> variableGroup in VariableGroups)
                {
                    variableGroup.AllowVariableEdit = _allowEdit;
                }
                this.RaisePropertyChanged("AllowEdit");
            }
        }

        public int InterfaceVariableCount
        {
            get => _interfaceVariableCount;
            set
            {
                _interfaceVariableCount = value;
                this.RaisePropertyChanged("InterfaceVariableCount");
            }
        }

        /// <summary>
        /// Angle brackets are removed from the item name before it goes into the HTML markup. The
        /// comment is inserted unchanged, followed by a line break.
        /// </summary>
        public object Tooltip
        {
            get
            {
                string comment2 = (string.IsNullOrEmpty(base.ItemData.Configurations.Name) ? string.Empty : base.ItemData.Configurations.Name);
                comment2 = comment2.Replace("<", "");
                comment2 = comment2.Replace(">", "");
                return new HtmlContentProvider("<span style=\"color: blue;\"><b>" + comment2 + "</b></span>" + "<br/>" + "<span style=\"color: green;\">" + Comment + "<br/>" + "</span>").GetContent();
            }
        }

        /// <summary>
        /// Reports suspended when the base says so or the table is disposing. Otherwise a table
        /// inside the project tree follows the binding manager's project-tree flag, and any other
        /// table returns false.
        /// </summary>
        bool IVPObject.IsObjectChangeNotificationSuspended
        {
            get            {
                if (!base.IsObjectChangeNotificationSuspended && !_isDiposing)
                {
                    if (IsProjectChildren)
                        return VPBindingManager.Instance.IsNotifyProjectTreeSuspended;
                    return false;
                }
                return true;
            }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Copied into HasAddress of each group created by AppendVariableGroup. A group named
        /// "TEMP" gets an address even when this is false.
        /// </summary>
        protected bool IsAddressFieldVisible = true;

        private string _uiCaption = string.Empty;

        private bool _allowNew = true;

        private bool _allowRemove = true;

        private bool _allowEdit = true;

        #endregion

        #region Properties
        /// <summary>
        /// Created inline and never replaced, so Initialize and OnDispose only clear it.
        /// </summary>
        public virtual VPS7VariableGroupCollection<S7VariableGroup<TVariable>> VariableGroups { get; } = new VPS7VariableGroupCollection<S7VariableGroup<TVariable>>();


        #endregion

        #region Constructors

        protected S7SymbolTable(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Entry point after construction. The finally block restores IsInitializing and change
        /// notification even if extraction throws.
        /// </summary>
        public virtual void Initialize()
        {
            try
            {
                IsObjectChangeNotificationSuspended = true;
                IsInitializing = true;

                base.ItemUI.ItemTree.IsVisible = true;
                // A default icon is set only when the item has no image source yet.
                if (base.ItemUI.ImageSource.IsNullOrWhitespace())
                {
                    base.ItemUI.ImageSource = "/Pelnolia.Icons;component/S7Code/SymbolTable_16.png";
                }

                _uiCaption = LanguageManager.GetText(20000100, "@Schnittstelle");

                // Clearing first means a repeated call rebuilds the groups from the stored XML
                // instead of adding to them.
                VariableGroups.Clear();
                ExtractVariables();

                this.RaisePropertyChanged("UICaption");
                this.RaisePropertyChanged("UITitle");

                // SavePerformed runs when the owner project raises this keyed event. OnDispose
                // unregisters it with the same project and key.
                VPDynamicEventManager.Instance.RegisterHandler(base.OwnerProject, "{5E152CDA-4DCE-4B2E-8A51-B66F5C7E68AA}", SavePerformed);
            }
            finally
            {
                IsInitializing = false;
                IsObjectChangeNotificationSuspended = false;
            }
        }

        /// <summary>
        /// Each step sits inside try so that base.OnDispose always runs. Any exception is only
        /// reported through the debug provider.
        /// </summary>
        protected override void OnDispose()
        {
            _isDiposing = true;
            try
            {
                VPDynamicEventManager.Instance.UnregisterHandler(base.OwnerProject, "{5E152CDA-4DCE-4B2E-8A51-B66F5C7E68AA}", SavePerformed);
                if (VariableGroups != null)
                {
                    foreach (S7VariableGroup<TVariable> variableGroup in VariableGroups)
                    {
                        variableGroup.Dispose();
                    }
                    VariableGroups.Clear();
                }

                UICaption = string.Empty;
                // Going through the Comment setter marks the table changed when the comment was
                // not already empty.
                Comment = string.Empty;
            }
            catch (System.Exception ex)
            {
                VPDebugProvider.Fail(ex.Message);
            }
            finally
            {
                base.OnDispose();
            }
        }

        /// <summary>
        /// Methode extrahiert die Variablen aus dem Ctrl Datenbereich. 
        /// </summary>
        private void ExtractVariables()
        {
            // Both flags are turned off so that the appends below neither notify nor recalculate
            // addresses. The finally block turns them back on even after the early return for
            // missing XML.
            NotificationActive = false;
            IsAddressRecalcActive = false;
            try
            {
                XElement xmlStream = base.ItemData?.Configurations.GetXmlValue("variables", "x_value");

                if (xmlStream == null)
                {
                    return;
                }
                
                // Groups are built first, so that variables naming those groups land in groups
                // that already carry their XML attributes and fixed sequence.
                ExtractVariableGroups(xmlStream);
                foreach (TVariable variable in xmlStream.XPathSelectElements("variable").Select(xVariable =>
                {
                    // Owner is set before Inititalize so that the variable is attached to this
                    // table while it reads its element.
                    TVariable newVariable = new TVariable { Owner = this };
                    ((IVPS7Variable)newVariable).Inititalize(xVariable);
                    return newVariable;
                }))
                {
                    // AppendVariable uses its default forceAppend of true, so duplicate names from
                    // the XML are kept rather than rejected.
                    AppendVariable(variable);
                }
                
                EvaluateSequences();
                // Stays false when no XML is stored, because that path returns before this line.
                IsVariablesExtracted = true;
            }
            finally
            {
                NotificationActive = true;
                IsAddressRecalcActive = true;
                foreach (S7VariableGroup<TVariable> variableGroup in VariableGroups)
                {
                    // Ends the suspension set in ExtractVariableGroups. Groups created only
                    // through AppendVariable were never suspended, and this leaves them
                    // unsuspended as well.
                    variableGroup.Variables.SuspendedNotification = false;
                }
            }
        }

        private void ExtractVariableGroups(XElement xmlStream)
        {
            if (xmlStream == null)
            {
                return;
            }

            // A group element without a name attribute is skipped.
            foreach (XElement xVariableGroup in xmlStream.XPathSelectElements("variablegroup"))
            {
                XAttribute xAttribute = xVariableGroup.Attribute("name");
                if (xAttribute == null)
                {
                    continue;
                }

                S7VariableGroup<TVariable> variableGroup = AppendVariableGroup(xAttribute.Value);
                // A null group stops the loop, so any group elements after it are not processed.
                if (variableGroup == null)
                {
                    return;
                }

                variableGroup.Variables.SuspendedNotification = true;
                // Attributes with empty values are ignored. Unknown attribute names fall through
                // the switch.
                foreach (XAttribute attrib in xVariableGroup.Attributes().Where(attrib => !string.IsNullOrEmpty(attrib.Value)))
                {
                    switch (attrib.Name.LocalName)
                    {
                        case "sequence":
                            // int.Parse throws on a non-numeric value, and the exception leaves
                            // ExtractVariables and Initialize after their finally blocks run.
                            variableGroup.Sequence = int.Parse(attrib.Value);
                            break;
                        case "comment":
                            variableGroup.Comment = attrib.Value;
                            break;
                        case "expansion":
                            // Case-insensitive comparison with "True": "true" and "TRUE" both
                            // expand the group, and any other value collapses it.
                            variableGroup.IsExpanded = Equals(attrib.Value.ToUpper(), bool.TrueString.ToUpper());
                            break;
                        case "visu":
                            // A value equal to the intermediate-tag constant leaves
                            // AvailabilityVisu unchanged instead of treating it as false.
                            if (!S7ConstNames.VAR_ATTRIB_INTERMEDIATETAG.Equals(attrib.Value))
                            {
                                variableGroup.AvailabilityVisu = Equals(attrib.Value.ToUpper(), bool.TrueString.ToUpper());
                            }
                            break;
                    }
                }
                // Every branch assigns Sequence, so a value read from the sequence attribute is
                // replaced by a fixed order by type: IN 1, RETURN 2, OUT 3, IN_OUT 4, STAT 5, TEMP
                // 6, CONST 7, any other type 10.
                switch (variableGroup.GroupType)
                {
                    case EVPS7VariableGroupType.IN:
                        variableGroup.Sequence = 1;
                        break;
                    case EVPS7VariableGroupType.OUT:
                        variableGroup.Sequence = 3;
                        break;
                    case EVPS7VariableGroupType.IN_OUT:
                        variableGroup.Sequence = 4;
                        break;
                    case EVPS7VariableGroupType.STAT:
                        variableGroup.Sequence = 5;
                        break;
                    case EVPS7VariableGroupType.TEMP:
                        variableGroup.Sequence = 6;
                        break;
                    case EVPS7VariableGroupType.CONST:
                        variableGroup.Sequence = 7;
                        break;
                    case EVPS7VariableGroupType.RETURN:
                        variableGroup.Sequence = 2;
                        break;
                    default:
                        variableGroup.Sequence = 10;
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the text shown as UITitle. Example: an InterfaceLength of 12.3 gives an integer
        /// part of 12 and a fraction that rounds to 0.3, times 10 is 3, so "12.3". An
        /// InterfaceLength of 4.75 gives 0.75 times 10 = 7.5, cast down to 7, so "4.7".
        /// </summary>
        private string VariableStructureToString() =>
            $"{LanguageManager.GetText(20000101, "@Anzahl der Schnittstellenvariablen")}: {InterfaceVariableCount:d} - {LanguageManager.GetText(20000102, "@Länge in Byte")}: {(int)InterfaceLength:d}.{(int)(Math.Round(InterfaceLength - (int)InterfaceLength, 2) * 10):d}";

        /// <summary>
        /// Called through the project event registered in Initialize. Only variables whose status
        /// is Added or Changed are told they were saved.
        /// </summary>
        private void SavePerformed()
        {
            foreach (TVariable var in this.UnionOfVariables<TVariable>()
                .Where(v => v.Status == EVPItemStatus.Added || v.Status == EVPItemStatus.Changed))
            {
                var.OnObjectChanged(EVPStatusChangeType.Saved);
            }
        }

        /// <summary>
        /// The sequence is one more than the highest in the given group, or 1 if the group is
        /// empty: sequences 3, 5 and 4 give 6. AppendVariable places the variable by its own
        /// GroupName rather than by this group, and its table-wide renumbering sets the final
        /// sequence.
        /// </summary>
        protected bool AddVariableToGroup(IVPS7Variable variable, S7VariableGroup<TVariable> @group)
        {
            variable.Sequence = 1;
            if (@group.Variables.Count > 0)
            {
                variable.Sequence = @group.Variables.Max(v => v.Sequence) + 1;
            }

            if (AppendVariable(variable))
            {
                IsChanged = true;
                this.SetObjectAsChanged();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Name matching here and in GetVariableGroupByName is exact and case-sensitive, unlike the
        /// variable name lookups below.
        /// </summary>
        public bool IsVariableGroupExists(string group) => VariableGroups.FirstOrDefault(grp => grp.Name == group) != null;

        public IVPS7VariableGroup GetVariableGroupByName(string group) => VariableGroups.FirstOrDefault(grp => grp.Name == group);

        public IEnumerable<IVPS7Variable> UnionOfVariables() => AllVariables.OfType<IVPS7Variable>();

        public bool IsVariableGroupExists(EVPS7VariableGroupType group) => VariableGroups.FirstOrDefault(grp => grp.GroupType == group) != null;

        /// <summary>
        /// Virtual hook used by AppendVariable when forceAppend is false. By default it delegates
        /// to ExistVariable.
        /// </summary>
        public virtual bool IsVariableNameExist(object sender, string newName)
        {
            return ExistVariable(sender, newName);
        }

        public void ResetS7Project() => _s7Projekt = null;

        /// <summary>
        /// The base table reports no address clashes. Overrides may check addresses within a scope.
        /// </summary>
        public virtual bool IsVariableAddressExist(IVPS7Variable sender, Guid scopeId, string newAddress) => false;

        /// <summary>
        /// Prüft ob in der Variablentabelle eine Variable mit dem gegebenen Namen existiert.
        /// </summary>
        public bool ExistsVariableByName(string name)
        {
            if (IsInitializing)
            {
                return false;
            }

            // The comparison ignores case through ToUpper, and a null or empty name never matches.
            // GetVariableByName and GetVariablesByName below use the same rule.
            return VariableGroups.Select(variableGroup => variableGroup.Variables).SelectMany(variables => variables).Any(item => item != null && !string.IsNullOrEmpty(name) && item.Name?.ToUpper() == name.ToUpper());
        }

        public IVPS7Variable GetVariableByName(string name) => VariableGroups.Select(variableGroup => variableGroup.Variables).SelectMany(variables => variables).FirstOrDefault(item => item != null && !string.IsNullOrEmpty(name) && item.Name?.ToUpper() == name.ToUpper());

        public IEnumerable<IVPS7Variable> GetVariablesByName(string name) => VariableGroups.Select(variableGroup => variableGroup.Variables).SelectMany(variables => variables).Where(item => item != null && !string.IsNullOrEmpty(name) && item.Name?.ToUpper() == name.ToUpper());

        /// <summary>
        /// Checks whether another variable already uses newName, ignoring case. The sender is
        /// excluded both as the same object and, when it is an IVPS7Variable, by equal Id, so a
        /// variable never clashes with itself.
        /// </summary>
        public bool ExistVariable(object sender, string newName)
        {
            try
            {
                if (IsInitializing)
                {
                    return false;
                }

                return VariableGroups.Select(variableGroup => variableGroup.Variables).SelectMany(variables => variables).Where(item => item != null && !Equals(item, sender)).Any(delegate (TVariable item)
                {
                    if (!string.IsNullOrEmpty(newName) && !string.IsNullOrEmpty(item.Name) && !Equals(item.Id, (sender as IVPS7Variable)?.Id))
                    {
                        return string.Equals(item.Name.ToUpper(), newName.ToUpper(), StringComparison.Ordinal);
                    }
                    return false;
                });
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false for null. With forceAppend false, a name that already exists returns false
        /// as well. Every path except the null check runs the finally block, so CollectionChanged
        /// fires even when nothing was added.
        /// </summary>
        public virtual bool AppendVariable(IVPS7Variable s7Variable, IVPS7Variable predecessor = null, bool addButton = true, bool forceAppend = true)
        {
            if (s7Variable == null)
            {
                return false;
            }
            try
            {
                if (forceAppend || !IsVariableNameExist(this, s7Variable.Name))
                {
                    // A null group name is normalized to string.Empty, so ungrouped variables are
                    // collected in a group named "".
                    if (string.IsNullOrEmpty(s7Variable.GroupName))
                    {
                        ((TVariable)s7Variable).GroupName = string.Empty;
                    }

                    // Returns the existing group or creates one at the end. A cast that fails here
                    // or below throws InvalidCastException, which reaches the caller after the
                    // finally block.
                    S7VariableGroup<TVariable> variableGroup = AppendVariableGroup(s7Variable.GroupName);
                    if (variableGroup != null)
                    {
                        bool isEmptyVariable = false;
                        if (s7Variable is VPS7VariableBase variableBase && variableBase.IsEmptyVariable)
                        {
                            isEmptyVariable = true;
                        }

                        // The group's variable list is locked during the insert and the
                        // renumbering, so the position found stays valid until the insert.
                        lock (((ICollection)variableGroup.Variables).SyncRoot)
                        {
                            // Without a predecessor, a real variable goes before the first empty
                            // placeholder, so placeholders stay last. Example: [A, B, empty] plus
                            // C gives [A, B, C, empty]. An empty variable itself goes at the end.
                            if (predecessor == null)
                            {
                                int insertIndex = variableGroup.Variables.Count;
                                if (!isEmptyVariable)
                                {
                                    TVariable firstEmptyVariable = variableGroup.Variables.Find((TVariable v) => v.IsEmptyVariable);
                                    if (firstEmptyVariable != null)
                                    {
                                        insertIndex = variableGroup.Variables.IndexOf(firstEmptyVariable);
                                    }
                                }

                                if (insertIndex < 0)
                                {
                                    insertIndex = 0;
                                }

                                variableGroup.Variables.Insert(insertIndex, (TVariable)s7Variable);
                            }
                            else
                            {
                                // A predecessor that is not in this group means the variable goes
                                // at the end.
                                int insertIndex = variableGroup.Variables.IndexOf((TVariable)predecessor);
                                if (insertIndex < 0)
                                {
                                    insertIndex = variableGroup.Variables.Count;
                                }

                                // With addButton the variable goes after the predecessor,
                                // otherwise before it. Example: predecessor at index 1 in three
                                // items inserts at 2, or at 1 without addButton.
                                if (addButton && insertIndex < variableGroup.Variables.Count)
                                {
                                    insertIndex++;
                                }

                                variableGroup.Variables.Insert(insertIndex, (TVariable)s7Variable);
                            }
                            // Renumbers the whole table, not only this group, after every insert.
                            EvaluateSequences();
                        }
                    }

                    // Also runs when no group could be obtained, and true is then still returned.
                    s7Variable.PreviousName = s7Variable.Name;
                    return true;
                }
            }
            finally
            {
                OnCollectionChanged(EVPItemStatus.Changed);
            }

            return false;
        }

        /// <summary>
        /// Appends new groups at the end of the collection.
        /// </summary>
        public virtual S7VariableGroup<TVariable> AppendVariableGroup(string group) => AppendVariableGroup(group, VariableGroups.Count);

        public S7VariableGroup<TVariable> AppendVariableGroup(string group, int index)
        {
            try
            {
                lock (((ICollection)VariableGroups).SyncRoot)
                {
                    // An existing group is returned as it is, and index is then ignored.
                    if (!IsVariableGroupExists(group))
                    {
                        // An index outside 0..Count is corrected to Count, so the group is
                        // appended.
                        if (index < 0 || index > VariableGroups.Count)
                        {
                            index = VariableGroups.Count;
                        }

                        // New groups take the current permission flags. Their Sequence is one more
                        // than the number of groups before this insert.
                        var variableGroup = new S7VariableGroup<TVariable>(this, @group)
                        {
                            AllowVariableAdd = AllowNew,
                            AllowVariableDelete = AllowRemove,
                            AllowVariableEdit = AllowEdit,
                            HasAddress = IsAddressFieldVisible,
                            Sequence = VariableGroups.Count + 1
                        };
                        variableGroup.HasAddress |= @group.Equals("TEMP");
                        variableGroup.IsExpanded = true;

                        VariableGroups.Insert(index, variableGroup);
                    }

                    // Returns the group by name whether it was created just now or existed before.
                    // CollectionChanged is raised in either case, but it is silent while
                    // initializing.
                    return VariableGroups.FirstOrDefault(grp => grp.Name == group);
                }
            }
            finally
            {
                OnCollectionChanged(EVPItemStatus.Changed);
            }
        }

        /// <summary>
        /// The base table does not support moving variables between groups.
        /// </summary>
        public virtual bool MoveToVariableGroup(IVPS7Variable variable) => false;

        public virtual bool RemoveVariable(IVPS7Variable variable)
        {
            try
            {
                // Any stops at the first group from which the variable was removed, so it leaves
                // at most one group.
                var result = VariableGroups.Any(varGroup => varGroup.Variables.Remove((TVariable)variable));
                if (result)
                {
                    IsChanged = true;
                    this.SetObjectAsChanged();
                    // Outside initialization the variable also leaves the project's symbolic cache
                    // and is marked Removed.
                    if (!IsInitializing)
                    {
                        ProjectOwner?.SymbolicCache?.Remove(variable);
                        variable.Status = EVPItemStatus.Removed;
                    }
                    OnCollectionChanged(EVPItemStatus.Removed);
                }
                return result;
            }
            catch (System.Exception ex)
            {
                VPLoggingFunctions.Error(this, ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Only takes the variable out of its group. Unlike RemoveVariable it sets no status, does
        /// not mark the table changed and raises no event.
        /// </summary>
        public virtual bool RemoveVariableFromGroup(IVPS7Variable variable)
        {
            try
            {
                return VariableGroups.Any(varGroup => varGroup.Variables.Remove((TVariable)variable));
            }
            catch (System.Exception ex)
            {
                VPLoggingFunctions.Error(this, ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Numbers all variables continuously across groups, starting at 1, in the order
        /// UnionOfVariables&lt;TVariable&gt;() yields them: two groups of 2 and 3 variables get 1
        /// to 5.
        /// </summary>
        public virtual void EvaluateSequences()
        {
            int num = 1;
            foreach (TVariable variable in this.UnionOfVariables<TVariable>())
            {
                variable.Sequence = num++;
            }
        }
        #endregion

        IVPS7Project IVPS7VariableOwner.ProjectOwner => ProjectOwner;

        #region Methods

        public virtual bool CanRename => true;

        /// <summary>
        /// Returns false without item data. An unchanged name succeeds without writing anything. A
        /// name that IsNameUnique rejects shows an error dialog and returns false.
        /// </summary>
        public virtual bool Rename(string oldName, string newName)
        {
            if (base.ItemData == null)
            {
                return false;
            }
            if (!Equals(oldName, newName))
            {
                if (IsNameUnique(newName))
                {
                    base.ItemData.Configurations.Name = newName;
                }
                else
                {
                    VPDialogProviderFactory.ShowSystemErrorDialog(new VPSystemException(this, "::S7SymbolTable.Rename",
                        VPGlobalLanguageManager.Instance.GetText(23000369)));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The base table accepts every name. Overrides supply the real uniqueness rule used by
        /// Rename.
        /// </summary>
        protected virtual bool IsNameUnique(string newName)
        {
            return true;
        }

        /// <summary>
        /// Methode speichert die Variablen in den XmlStream des Datenbereichs.
        /// </summary>
        /// <returns>Exchange erfolgreich - true otherwise false</returns>
        public virtual bool Exchange()
        {
            // Writes to the same "variables"/"x_value" configuration entry that ExtractVariables
            // reads. A removed item is skipped, yet the method still returns true.
            if (base.ItemData.Status != EVPItemStatus.Removed)
            {
                base.ItemData.Configurations.SetValue("variables", "x_value", this.CreateXmlStream<TVariable>(), EVPValueType.XmlStream);
            }

            return true;
        }

        #endregion
    }
}
