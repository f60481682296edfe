/*
 * Keeps the hardware variables of one element in a single group named "VAR", where variables can
 * be edited but not added or deleted. Init fills this group once, either from the "variables"
 * entry that Save stores in the owner's item data or from default variables generated for the
 * owning item. RefreshVariables removes that entry and resets the flag, so Init generates the
 * variables anew. The update methods send changes either to the fieldbus slave configurations or
 * to VPHardwareVariablesManager, depending on the owner's type. RegisterToS7Project and
 * RemoveFromS7Project announce this configuration to an S7 project through dynamic events.
 */
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Variable;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPCollections;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPTypes.Extension;
using System.ComponentModel;
using Pelnolia.VPSystem.VPObjects.VPFolders;
using System.Xml.Linq;
using Pelnolia.S7System.EventArguments;
using Pelnolia.VPSystem.VPManagement;
using System.Windows;
using Pelnolia.S7System.Notification;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Contracts.Enumeration;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.Extension.VariableTable;

namespace Pelnolia.S7System.S7VariableTable
{
    /// <summary>
    /// S7VariablesConfiguration.
    /// </summary>
    public partial class S7VariablesConfiguration : VPObject, IElemVariablesConfiguration, IVPS7VariableOwner
    {
        #region Event
        /// <summary>
        /// Tritt auf, wenn sich die Anzahl der Variablen geändert hat.
        /// </summary>
        public event EventHandler VariablesChanged; 
        #endregion Event

        #region Property

        #region Public property

        /// <summary>
        /// Register S7Project
        /// </summary>
        public IElemS7Project S7ProjectregisteredTo
        {
            // This is the project kept by RegisterToS7Project. It is null before registration,
            // after RemoveFromS7Project, and after disposal.
            get { return _s7ProjectregisteredTo; }
        }

        /// <summary>
        /// Gets the Variables.
        /// </summary>
        /// <value>
        /// The Variables.
        /// </value>
        public VPS7VariableCollection<VPS7HardwareVariable> Variables
        {
            get
            {
                // Only the first group is exposed. If there is no group, a new empty collection is
                // returned on each read, so variables added to it are not kept.
                var group = VariableGroups.FirstOrDefault();
                if (group == null)
                    return new VPS7VariableCollection<VPS7HardwareVariable>();

                return group.Variables;
            }
        }

        /// <summary>
        /// Gets the variable groups.
        /// </summary>
        /// <value>
        /// The variable groups.
        /// </value>
        public VPS7VariableGroupCollection<S7VariableGroup<VPS7HardwareVariable>> VariableGroups { get; private set; }

        /// <summary>
        /// Set by RegisterToS7Project, even when the lookup finds no project. Cleared by
        /// RemoveFromS7Project and OnDispose. It also feeds ProjectOwner.
        /// </summary>
        private IElemS7Project _s7ProjectregisteredTo;

        /// <summary>
        /// Guards Init, so the stored or default variables are loaded only once. RefreshVariables
        /// resets it to force a new load.
        /// </summary>
        private bool _variablesCreated;
        #endregion Public property

        #region IVPExchangeable

        /// <summary>
        /// Gets the category.
        /// </summary>
        /// <value>
        /// The category.
        /// </value>
        public string Category
        {
            get { return "hardwarevariables"; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is rename and comment only.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is rename and comment only; otherwise, <c>false</c>.
        /// </value>
        public bool IsRenameAndCommentOnly { get; set; }

        #endregion IVPExchangeable

        #region IElementConfiguration

        public IVPElement OwnerElement { get; set; }

        public bool ShowValue { get; set; }

        public bool ShowOnlineValue { get; set; }
        #endregion IElementConfiguration

        #endregion Property

        #region Constructor

        public S7VariablesConfiguration()
        {
            Initialize();
        }

        /// <summary>
        /// The owner element is stored before Initialize runs. Save, RefreshVariables and the
        /// update methods read OwnerElement without a null check, so with the parameterless
        /// constructor OwnerElement has to be set before those are called.
        /// </summary>
        public S7VariablesConfiguration(IVPElement ownerElement)
        {
            OwnerElement = ownerElement;
            Initialize();
        }

        #endregion Construction

        #region Override VPObject
        /// <summary>
        /// The variables are disposed first, while the groups still hold them. After the base
        /// disposal, the project reference is dropped and the groups are emptied.
        /// </summary>
        protected override void OnDispose()
        {
            // Dispose all Variables
            foreach (VPS7HardwareVariable variable in this.UnionOfVariables<VPS7HardwareVariable>())
                variable.Dispose();

            base.OnDispose();
            _s7ProjectregisteredTo = null;

            VariableGroups.Clear();
        }
        #endregion Override VPObject

        #region Hilfsmethoden
        /// <summary>
        /// Builds the single "VAR" group with its edit rules. RefreshVariables repeats these same
        /// steps, so the two places must stay in sync.
        /// </summary>
        private void Initialize()
        {
            // Variablengruppen initialisierung
            VariableGroups = new VPS7VariableGroupCollection<S7VariableGroup<VPS7HardwareVariable>>() { 
                                 new S7VariableGroup<VPS7HardwareVariable>(this, "VAR") 
                             };

            // Erlaube keine Variablen hinzuzufügen
            VariableGroups[0].AllowVariableAdd = false;

            //Erlaube keine Variablen zu löschen
            VariableGroups[0].AllowVariableDelete = false;

            //Erlaube die Variabngruppen zu ändern
            VariableGroups[0].AllowVariableEdit = true;
        }


        /// <summary>
        /// Aktualisiert die Variablen.
        /// </summary>
        public void RefreshVariables()
        {
            // The old group is discarded rather than emptied, and a fresh group with the same
            // rules takes its place.
            VariableGroups.Clear();

            // Variablengruppen initialisierung
            VariableGroups.Add(new S7VariableGroup<VPS7HardwareVariable>(this, "VAR"));

            // Erlaube keine Variablen hinzuzufügen
            VariableGroups[0].AllowVariableAdd = false;

            //Erlaube keine Variablen zu löschen
            VariableGroups[0].AllowVariableDelete = false;

            //Erlaube die Variabngruppen zu ändern
            VariableGroups[0].AllowVariableEdit = true;

            // Removing the stored entry makes the following Init skip the XML branch and generate
            // the default variables instead.
            OwnerElement.ItemData.Configurations.Data.Remove("variables");

            // The flag is reset so that Init runs its loading path again.
            _variablesCreated = false;
            Init();
        }


        /// <summary>
        /// Generiert die Variablen.
        /// </summary>
        public void CreateDefaultVariables(IVPItem item)
        {
            // Defaults are generated into the first group. Because of the "as" cast, an item that
            // is not a VPItem reaches the manager as null.
            VPHardwareVariablesManager.GenerateDefaultVariablesForComponent(item as VPItem, VariableGroups[0]);
        }


        /// <summary>
        /// Aktualisiert die Register der Variablenwerte.
        /// Die Portadresse wird gesetzt, sowie der Wert geändert wird.
        /// Falls die Register nicht gefunden sind, wird ihre Adresse gesucht, sowie ein neues Register erzeugt.
        /// </summary>
        public bool UpdateOwnersDefaultVariables()
        {
            // The overload is chosen by owner type: a bus component goes to the bus variant, and
            // any other owner is cast to IVPElementIo. An owner of neither type makes that cast
            // throw InvalidCastException.
            return (OwnerElement.ItemOwner is IVPBusComponent)
                ? VPHardwareVariablesManager.UpdateDefaultVariables((OwnerElement.ItemOwner as IVPBusComponent), this)
                : VPHardwareVariablesManager.UpdateDefaultVariables((IVPElementIo)OwnerElement.ItemOwner, this);
        }

        /// <summary>
        /// Aktualisiert den Kommentar der Variablen vom Owner. 
        /// </summary>
        /// <returns>
        /// <c>true</c>, wenn eine Überschreibung des Kommentars stattgefunden hat, 
        /// ansonsten <c>false</c>.
        /// </returns>
        public bool UpdateDefaultVariablesComment()
        {
            // Uses the same owner-type dispatch as UpdateOwnersDefaultVariables. The return value
            // tells whether any comment was overwritten.
            var digitalComponent = OwnerElement.ItemOwner as IVPBusComponent;
            if (digitalComponent != null)
                return VPHardwareVariablesManager.UpdateDefaultVariablesComment(digitalComponent, this);
            else
                return VPHardwareVariablesManager.UpdateDefaultVariablesComment((IVPElementIo)OwnerElement.ItemOwner, this);
        }


        /// <summary>
        /// Gibt true, wenn sich die Module default Variablennamen haben
        /// </summary>
        public bool HasDefaultVariablesNames()
        {
            // OwnerElement is cast to IElemVariables, and the check runs on that element's
            // VariablesConfiguration, not directly on this instance.
            return VPHardwareVariablesManager.HasDigitalComponentDefaultVariables(((IElemVariables)OwnerElement).VariablesConfiguration);
        }



        /// <summary>
        /// Aktualisiert die Variablen Informationen.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Update(VPItem item)
        {
            // Update der Variablen Beschreibung und Namen
            var hardwareVariableGroup = VariableGroups[0];
            if (hardwareVariableGroup == null)
                return;

            // For a fieldbus slave component, every slave element with a FieldbusConfiguration
            // updates the component's variables. The local group is left untouched.
            var cmpFieldbus = item as ICmpFieldbusSlave;
            if (cmpFieldbus != null)
            {
                cmpFieldbus.SlaveElements.Where(e => e.FieldbusConfiguration != null)
                                         .ForEach(se => se.FieldbusConfiguration.UpdateComponentsVariables(item as IVPBusComponent));
                return;
            }
            else
            {
                var iCmpIo = item as ICmpIo;
                if (iCmpIo != null)
                {
                    var iCmpIoc = iCmpIo;
                    // For an IO component with externally defined variables, the update goes
                    // through all slaves of the owning VPDevice. This happens only if both
                    // ElemVariables and a VPDevice owner exist; otherwise the code falls through
                    // to the element check and then to the local update.
                    if (iCmpIoc.HasExternalVariablesDefinition)
                    {
                        var iCmpIoDigital = (IVPBusComponent)item;
                        var elemVariables = iCmpIoc.ElemVariables;
                        var fieldbus =  iCmpIoDigital.ItemOwner as VPDevice;

                        if (elemVariables != null && fieldbus != null)
                        {
                            fieldbus.FieldbusSlaves.ForEach(fs => fs.SlaveElements.Where(se => se.FieldbusConfiguration != null)
                                                                      .ForEach(ev => ev.FieldbusConfiguration.UpdateComponentsVariables(iCmpIoDigital)));
                            return;
                        }
                    }
                }
            }

            // Same routing for a single IO element whose owning component defines its variables
            // externally, but using UpdateElementsVariables with the element itself.
            if (item is IVPElementIo)
            {
                ICmpIo iCmpIo = item.ItemOwner as ICmpIo;
                if (iCmpIo != null && iCmpIo.HasExternalVariablesDefinition)
                {
                    var iCmpIoDigital = (IVPBusComponent)item.ItemOwner;
                    var elemVariables = iCmpIo.ElemVariables;
                    var fieldbus = iCmpIoDigital.ItemOwner as VPDevice;

                    if (elemVariables != null && fieldbus != null)
                    {
                        fieldbus.FieldbusSlaves.ForEach(fs => fs.SlaveElements.Where(se => se.FieldbusConfiguration != null)
                                                                  .ForEach(ev => ev.FieldbusConfiguration.UpdateElementsVariables((IVPElementIo)item)));
                        return;
                    }
                }
            }
            // Reached when no fieldbus route handled the item. The first group is then updated
            // directly from the item.
            VPHardwareVariablesManager.UpdateVariablesForComponent(item, hardwareVariableGroup);
        }

        private bool GenerateSlaveVariables(IElemFieldbusSlave se)
        {
            return se.FieldbusConfiguration.GenerateVariablesForComponent(OwnerElement.ItemOwner as IVPBusComponent, this);
        }

        public void RegisterToS7Project(IVPComponent cmpIo, VPElement elemIo = null)
        {
            // Registration happens at most once until RemoveFromS7Project clears it. A null
            // project is still stored, so a later call will not retry while the field stays null.
            if (_s7ProjectregisteredTo == null)
            {
                IElemS7Project s7Project;
                // With an element, the project comes from the CPU that owns it. If the owner is
                // not a CPU, it comes from the CPU component of the address manager of the device
                // two owners up. Without an element, the owning project resolves it from the
                // component.
                if (elemIo != null)
                {
                    VPComponentCpu cpu = elemIo.ItemOwner as VPComponentCpu;
                    s7Project = cpu != null ? cpu.S7CodeProject : ((IVPDevice)elemIo.ItemOwner.ItemOwner).AddressManager?.CpuComponent?.S7CodeProject;
                }
                else
                {
                   s7Project = OwnerElement.OwnerProject.GetS7ProjectInstance(cmpIo);
                }
                _s7ProjectregisteredTo = s7Project;
                if (s7Project != null)
                {
                    // The append event is raised only when a project was found, with this
                    // configuration as the payload.
                    VPDynamicEventManager.Instance.InvokeHandler(OwnerElement.OwnerProject, s7Project.EventKeyS7VariableListAppend, this);
                }
            }
        }

        public void RemoveFromS7Project()
        {
            if (_s7ProjectregisteredTo != null)
            {
                // Every variable is marked removable before the remove event, so handlers of that
                // event already see the flag.
                Variables.ForEach(v => v.IsRemoveable = true);
                VPDynamicEventManager.Instance.InvokeHandler(this.OwnerElement.OwnerProject, _s7ProjectregisteredTo.EventKeyS7VariableListRemove, this);
                // The reference is cleared only after the event, because the event key is read
                // from the still-registered project.
                _s7ProjectregisteredTo = null;
            }
        }

        /// <summary>
        /// Fills the group once: from the stored "variables" entry that Save writes, else with the
        /// default variables of the owning component. Later calls keep the variables.
        /// </summary>
        public bool Init()
        {
            if (_variablesCreated)
                return true;

            // The key and attribute pair matches what Save writes. Null-conditional access makes a
            // missing owner, item data or entry fall through to the default branch.
            var xmlStream = OwnerElement?.ItemData?.Configurations.GetXmlValue("variables", "x_value");
            if (xmlStream != null)
            {
                // Each child element becomes one variable with this configuration as its owner.
                // The variables are added to the first group in document order.
                foreach (var xVariable in xmlStream.Elements())
                {
                    var variable = new VPS7HardwareVariable { Owner = this };
                    ((IVPS7Variable)variable).Inititalize(xVariable);
                    VariableGroups[0].Variables.Add(variable);
                }
            }
            else if (OwnerElement?.ItemOwner is VPItem item)
            {
                CreateDefaultVariables(item);
            }

            // The flag is set even when neither source supplied variables, so later calls do not
            // retry. Subscribers are notified each time Init actually loads.
            _variablesCreated = true;
            OnVariablesChanged();
            return true;
        }

        public bool Load()
        {
            return true;
        }

        public bool Save()
        {
            // Writes one child per variable of the first group under a "variables" root. This
            // replaces the stored entry that the next Init will read.
            var root = new XElement("variables");

            foreach (var variable in Variables)
            {
                root.Add(variable.CreateXmlStream());
            }

            this.OwnerElement.ItemData.Configurations.SetValue("variables", "x_value", root);
            return true;
        }

        public bool Download()
        {
            throw new NotImplementedException();
        }

        public bool Upload()
        {
            throw new NotImplementedException();
        }

        public bool Export()
        {
            throw new NotImplementedException();
        }

        public bool Import()
        {
            throw new NotImplementedException();
        }

        public bool Compare(IElementConfiguration config)
        {
            throw new NotImplementedException();
        }

        public bool Exchange()
        {
            return true;
        }


        /// <summary>
        /// Local names are checked first, excluding the sender. After that, the S7 project of the
        /// first PLC on the CPU device found above this element is asked.
        /// </summary>
        public bool IsVariableNameExist(object sender, string newName)
        {
            if (ExistVariable(sender, newName))
                return true;

            var cpuDevice = GetCpuDevice(OwnerElement);
            var cpu = cpuDevice?.Plcs.ElementAt(0) as VPComponentCpu;
            return cpu?.IElemS7Project != null && cpu.IElemS7Project.IsVariableNameExist(this, newName);
        }

        /// <summary>
        /// Walks up the ItemOwner chain and stops at null or at the project. The first device with
        /// an address manager supplies its CPU device; a device without one lets the walk continue
        /// upward.
        /// </summary>
        private IVPCpuDevice GetCpuDevice(IVPItem item)
        {
            if (item == null || item is IVPProject)
                return null;

            if (item is IVPDevice device)
            {
                if (device.HardwareConfiguration?.AddressManager != null)
                    return device.HardwareConfiguration.AddressManager.CpuDevice;
            }

            return GetCpuDevice(item.ItemOwner);
        }


        /// <summary>
        /// Gibt an ob der Variablenname existiert.
        /// </summary>
        /// <param name="sender">VariableOwner.</param>
        /// <param name="newName">Variablenname.</param>
        /// <returns>Wahr falls die Variable existiert, ansonsten Falsch.</returns>
        public bool ExistVariable(object sender, string newName)
        {
            // The sender is excluded by reference, so a variable keeping its own name is not a
            // conflict. The name comparison is case-sensitive, unlike ExistsVariableByName.
            return Variables.Where(item => item != sender).Any(item => item.Name == newName);
        }


        /// <summary>Event, which is raised when the collection changes.</summary>
        public event EventHandler<VPCollectionStatusChangedEventArgs> CollectionChanged;
        public bool NotificationActive { get; set; }
        /// <summary>
        /// This is null when there is no registered project or when that project is not an
        /// IVPS7Project.
        /// </summary>
        public IVPS7Project ProjectOwner => S7ProjectregisteredTo as IVPS7Project;
        public VPItemCollection SubItems => throw new NotImplementedException();

        public string Name
        {
            get
            {
                throw new NotImplementedException();
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        public void EvaluateSequences()
        {
            throw new NotImplementedException();
        }

        public EVDViewModelInterfaceType InterfaceType => EVDViewModelInterfaceType.HardwareVariablesInterface;

        public void OnVariableChanged(IVPS7Variable variable, EVPVariableChangeContext context)
        {
           
        }

        /// <summary>
        /// Always reads false, and assignments are ignored. IsVariablesExtracted likewise always
        /// reads true.
        /// </summary>
        public bool IsChanged { get => false; set { } }
        bool IVPS7VariableOwner.IsAddressRecalcActive { get; set; }
        public bool IsVariablesExtracted { get => true; set { } }
        

        public IVPS7Variable GetVariableByName(string name)
        {
            return null;
        }

        /// <summary>
        /// Checks if the variablegroup exist
        /// </summary>
        /// <param name="group">group</param>
        /// <returns>true, if the variablegroup exist</returns>
        public bool IsVariableGroupExists(string group)
        {
            return false;
        }

        public IVPS7VariableGroup GetVariableGroupByName(string group)
        {
            return null;
        }

        public bool MoveToVariableGroup(IVPS7Variable variable)
        {
            return false;
        }

        public bool RemoveVariable(IVPS7Variable variable)
        {
            return false;
        }

        public bool IsVariableAddressExist(IVPS7Variable sender, Guid scopeId, string newAddress)
        {
            return false;
        }

        public IEnumerable<IVPS7Variable> GetVariablesByName(string name)
        {
            yield break;
        }


        public bool ExistsVariableByName(string name)
        {
            // Compares upper-cased names, so "Start" and "START" count as the same name.
            return Variables.Any(v => v.Name.ToUpper() == name.ToUpper());
        }
        #endregion Hilfsmethoden
        public IEnumerable<IVPS7Variable> UnionOfVariables()
        {
            // Returns only the first group's variables. ExistVariable, Save and
            // RemoveFromS7Project work on that same set.
            return Variables;
        }

        protected virtual void OnVariablesChanged()
        {
            this.VariablesChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
