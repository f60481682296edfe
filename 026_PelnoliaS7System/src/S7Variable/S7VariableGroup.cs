using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Extension.Environment;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Notification;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.S7Variable
{
    /// <summary>
    /// a versatile group of variables that is tied to a variable owner
    /// </summary>
    /// <typeparam name="TVariable">any variable type that is derived from VPS7VariableBase</typeparam>
    public class S7VariableGroup<TVariable> : VPObject, IDataErrorInfo, IVPS7VariableGroup<TVariable>, IVPObject where TVariable : VPS7VariableBase, new()
    {
        #region "fields"
        /// <summary>
        /// name
        /// </summary>
        private string _name;
        private string _comment;
        private EVPS7VariableGroupType _groupType;
        private bool? _availabilityVisu;
        /// <summary>
        /// dispose indicator
        /// </summary>
        private bool _diposing;
        /// <summary>
        /// the cached OpcUa availability
        /// </summary>
        private EVPOpcUaOpcUaAvailability _availabilityOpcUa;
        #endregion fields

        /// <summary>
        /// notifications are suspended while disposing, when the base suspends them
        /// or when project tree notifications are suspended for a project child
        /// </summary>
        bool IVPObject.IsObjectChangeNotificationSuspended
        {
            get
            {
                // Notifications stay off while disposing, and for project children while project
                // tree notifications are suspended.
                return (_diposing || base.IsObjectChangeNotificationSuspended || (IsProjectChildren && VPBindingManager.Instance.IsNotifyProjectTreeSuspended));
            }
        }

        /// <summary>
        /// the variables context endowment - must be a valid IVPS7VariableOwner
        /// </summary>
        public override object DataContext
        {
            get
            {
                return base.DataContext;
            }
            set
            {
                // The group type depends on the owner, so it is read again whenever a new context
                // is set; a context that is not an IVPS7VariableOwner leaves the type unchanged.
                base.DataContext = value;
                if (Owner != null) { GroupType = Owner.ExtractGroupTypeByName(Name); }
            }
        }

        /// <summary>
        /// the context dependent variable owner
        /// </summary>
        public IVPS7VariableOwner Owner
        {
            get
            {
                return DataContext as IVPS7VariableOwner;
            }
        }

        /// <summary>
        /// the group's variable collection
        /// </summary>
        public VPS7VariableCollection<TVariable> Variables { get; private set; }

        /// <summary>
        /// the group's ui item
        /// </summary>
        public IVPItemUI ItemUI { get; set; }

        /// <summary>
        /// the group type
        /// </summary>
        public EVPS7VariableGroupType GroupType
        {
            get
            {
                return _groupType;
            }
            set
            {
                if (Equals(_groupType, value)) { return; }
                _groupType = value;
                // The change is only raised when the type really changes.
                this.RaisePropertyChanged(p => p.GroupType);
            }
        }

        /// <summary>
        /// is expanded flag
        /// </summary>
        public bool IsExpanded { get; set; }
        /// <summary>
        /// Comment
        /// </summary>
        public string Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                if (Equals(_comment, value))
                {
                    return;
                }
                _comment = value;
                this.RaisePropertyChanged(p => p.Comment);
                // After the group comment changes, the owner is notified through the global event
                // handler with the Comment context; this cast fails if the owner is not an
                // IVPS7GlobalEventCacheOwner.
                VPDynamicEventManager.Instance.InvokeHandler((IVPGlobalEventCacheOwner)Owner, "{02948E1A-ED10-4446-9556-3E45540CA667}", new object[] { null, EVPVariableChangeContext.Comment });
            }
        }

        /// <summary>
        /// the group's name
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // There is no equality check here: the group type, the variables' group names and
                // the notifications are always refreshed.
                _name = value;
                // always - because of reference types
                GroupType = Owner.ExtractGroupTypeByName(value);
                SetVariablesGroupName();
                this.RaisePropertyChanged(p => p.Name);
                VPDynamicEventManager.Instance.InvokeHandler((IVPGlobalEventCacheOwner)Owner, "{02948E1A-ED10-4446-9556-3E45540CA667}", new object[] {null, EVPVariableChangeContext.Name });
            }
        }

        /// <summary>
        /// allows to create new variables. group type return - allways false
        /// </summary>
        public bool AllowVariableAdd
        {
            get
            {
                return Variables.AllowNew;
            }
            set
            {
                // RETURN groups never allow adding, whatever value is assigned.
                Variables.AllowNew = value && GroupType != EVPS7VariableGroupType.RETURN;
                this.RaisePropertyChanged(p => p.AllowVariableAdd);
            }
        }

        /// <summary>
        /// allows to remove variables. group type return - allways false
        /// </summary>
        public bool AllowVariableDelete
        {
            get
            {
                return Variables.AllowRemove;
            }
            set
            {
                // RETURN groups never allow removing, whatever value is assigned.
                Variables.AllowRemove = value && GroupType != EVPS7VariableGroupType.RETURN;
                this.RaisePropertyChanged(p => p.AllowVariableDelete);
            }
        }

        /// <summary>
        /// allows to change variables values/names
        /// </summary>
        public bool AllowVariableEdit
        {
            get
            {
                return Variables.AllowEdit;
            }
            set
            {
                Variables.AllowEdit = value;
                this.RaisePropertyChanged(p => p.AllowVariableEdit);
            }
        }

        /// <summary>
        /// the variables in the group have an address
        /// </summary>
        public bool HasAddress { get; set; }

        /// <summary>
        /// Position-Nummer
        /// </summary>
        public int Sequence { get; set; }

        /// <summary>
        /// all ProjectVariables availability
        /// </summary>
        public bool? AvailabilityVisu
        {
            get
            {
                return _availabilityVisu;
            }
            set
            {
                _availabilityVisu = value;
                // Applying null leaves the variables' own flags unchanged; SetVariableAvailability
                // only pushes a set value.
                SetVariableAvailability();
                this.RaisePropertyChanged(p => p.AvailabilityVisu);
            }
        }

        /// <summary>
        /// the OpcUa availability
        /// </summary>
        public EVPOpcUaOpcUaAvailability AvailabilityOpcUa
        {
            get
            {
                return _availabilityOpcUa;
            }
            set
            {
                _availabilityOpcUa = value;
                // Unlike the visualization flag, the OPC UA value is always pushed to every
                // project variable.
                SetVariableAvailabilityOpcUa();
                this.RaisePropertyChanged(p => p.AvailabilityOpcUa);
            }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="S7VariableGroup{TVariable}"/> class.
        /// </summary>
        public S7VariableGroup() { InitializeGroup(null, string.Empty); }

        /// <summary>
        /// Initializes a new instance of the <see cref="S7VariableGroup{TVariable}"/> class.
        /// </summary>
        /// <param name="itemOwner">variable owner instance</param>
        /// <param name="varType">group type</param>
        public S7VariableGroup(IVPS7VariableOwner itemOwner, string varType) { InitializeGroup(itemOwner, varType); }

        /// <summary>
        /// disposes the variables and the group
        /// </summary>
        protected override void OnDispose()
        {
            // Set first so notifications raised while the variables are disposed are suppressed.
            _diposing = true;
            if (Variables != null)
            {
                foreach (var variable in Variables)
                {
                    variable?.Dispose();
                }
                // The collection is cleared after each variable is disposed and before the
                // collection itself is disposed.
                Variables.Clear();
                Variables.Dispose();
            }
            ItemUI = null;
            base.OnDispose();
        }


        #region "methods"
        /// <summary>
        /// initializes the vairiab gorup
        /// </summary>
        /// <param name="itemOwner">Variablen Tabelle</param>
        /// <param name="varType">Typ Name</param>
        private void InitializeGroup(IVPS7VariableOwner itemOwner, string varType)
        {
            try
            {
                // Name is set before DataContext, so Owner is still null at this point.
                Name = varType;
                HasAddress = true;
                DataContext = itemOwner;
               
                // The collection is created after Name is set, so SetVariablesGroupName finds no
                // variables yet and returns early.
                Variables = new VPS7VariableCollection<TVariable>() { AllowNew = true, AllowRemove = true, AllowEdit = true };


                // GroupType is only known once DataContext has set it; RETURN groups then lose add
                // and remove rights.
                if (GroupType == EVPS7VariableGroupType.RETURN)
                {
                    Variables.AllowNew = Variables.AllowRemove = false;
                }
            }
            catch (System.Exception exception)
            {
                // Failures are wrapped and flushed, not rethrown, so a group can be left half
                // initialized.
                new VPSystemException(this, "::Init", exception).Flush();
            }
        }

        /// <summary>
        /// sets a variables availability flag according to the group flag, if and only if the group flag has been set
        /// </summary>
        private void SetVariableAvailability()
        {
            // Null means mixed availability, and leaves each variable's flag as it is.
            if (!_availabilityVisu.HasValue) { return; }
            foreach (IVPS7ProjectVariable variable in Variables.OfType<IVPS7ProjectVariable>())
            {
                variable.SetAvailability(_availabilityVisu.Value);
            }
        }



        /// <summary>
        /// sets the variables availability flag
        /// </summary>
        private void SetVariableAvailabilityOpcUa()
        {
            foreach (IVPS7ProjectVariable variable in Variables.OfType<IVPS7ProjectVariable>())
            {
                variable.SetAvailabilityOpcUa(_availabilityOpcUa);
            }
        }

        /// <summary>
        /// sets a group's name
        /// </summary>
        private void SetVariablesGroupName()
        {
            if (Variables == null) { return; }
            foreach (var variable in Variables) { variable.GroupName = Name; }
        }


        /// <summary>
        /// the group's variables
        /// </summary>
        System.Collections.Generic.IEnumerable<VPS7VariableBase> IVPS7VariableGroup.GroupVariables()
        {
            return Variables;
        }

        /// <summary>
        /// validate, if all group's variables are available
        /// </summary>
        public void ValidateAvailabilityVisu()
        {
            // An empty group counts as fully available, since All is true for no elements.
            if (Variables.OfType<IVPS7ProjectVariable>().All(v => v.AvailabilityVisu)) { AvailabilityVisu = true; }
            else
            {
                // Mixed flags give null, which keeps the variables unchanged.
                if (!Variables.OfType<IVPS7ProjectVariable>().All(v => !v.AvailabilityVisu))
                {
                    AvailabilityVisu = null;
                    // do not set the availabilities
                    return;
                }
                AvailabilityVisu = false;
            }
        }

        #endregion methods


        #region "IDataErrorInfo"
        /// <summary>
        /// This property is not functioning in this class
        /// </summary>
        public string Error
        {
            get; private set;
        }

        /// <summary>
        /// This indexer is not functioning in this class
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // Always returns null, so this group never reports validation errors.
                Error = null;
                return Error;
            }
        }
        #endregion"IDataErrorInfo"
    }
}
