using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using System.Xml.XPath;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement.CatalogFilters;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPManagement.ProjectManagement;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPCollections;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hardware;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi;
using Pelnolia.VPSystem.VPObjects.VPConnections;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPElements.Hmi;
using Pelnolia.VPSystem.VPObjects.VPElements.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Constants;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.VPSystem.VPTypes.Observer;


namespace Pelnolia.VPSystem.VPObjects.VPModuls
{
  public class VPDevice : VPModule, IVPCommandExecuter, IVPCommandsProvider, IVPCommandExecuteProvider, IDisposable, IVPDevice, IVPItem,
    IVPGlobalEventCacheOwner, IVPItemUIOwner, IVPDeviceBasicInfo, IVPTreeItemExtension, IVPExchangeable, IDataErrorInfo,
    IObservable<Tuple<object, EVPObjectAction, EventArgs>>, IVPConsistencyEngineContext, IVPTreeItemDelete
  {
    private bool _isActive;

    private bool _isInitialize;

    private readonly Lazy<IVPCommands> _commands;

    #region static

    /// <summary>
    /// Registrieren des Creators über den der ItemCreator die VPDevice Instanz erstellt
    /// </summary>
    /// <returns> true </returns>
    public static bool RegisterCreator()
    {
      // VPItemFactoryCreator registrieren, ermöglicht das erstellen dieses VPItem's
      VPItemFactory.Instance.RegisterCreator(new VPDeviceCreator());
      return true;
    }

    private sealed class VPDeviceCreator : VPItemFactoryCreator
    {
      public override VPItem Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
      {
        //CPUGeräte über die Funktion "isCpuFlag" erkennen. Wird jedoch hier nicht gemacht, da die Elementeconfigurationen nicht initialisiert sind.
        if (data.ItemClass.Value == "device" 
          && data.ItemCategory.Value != "hmiDevice")
        {
          return new VPDevice(owner, data, ownerProject);
        }
        return null;
      }
    }
    #endregion

    /// <summary>
    /// Ist das Gerät über ein Slave-Element an einen nicht virtuellen Bus-Master angeschlossen
    /// </summary>
    public bool IsFieldbusSlave
    {
      get
      {
        return Components.SelectMany(item => item.Elements).OfType<IElemFieldbusSlave>()
          .Any(item => item.FieldbusConfiguration?.MasterElement != null && item.FieldbusConfiguration.MasterElement.IsVirtual == false);
      }
    }

    public bool IsStateOnAddToProject { get; set; }

    // Command-Name zum Löschen des Controllers
    private const string DeleteCommandName = "deleteDevice";

    /// <summary>
    /// Name des Gerätes im Projektmanager
    /// </summary>
    public override string Name
    {
      get { return ItemData.Configurations.Name; }
      set
      {
        if (ItemData.Configurations.Name == value)
          return;
        ItemData.Configurations.Name = value;
        OnPropertyChanged("Name");
        OnPropertyChanged("TreeCaption");
      }
    }

    /// <summary>
    /// Autor des Gerätes
    /// </summary>
    public string Autor
    {
      get { return ItemData.Configurations.Autor; }
      set
      {
        if (ItemData.Configurations.Autor == value)
          return;
        ItemData.Configurations.Autor = value;
        OnPropertyChanged("Autor");
      }
    }

    /// <summary>
    /// Gets the UI.
    /// </summary>
    /// <value> The UI. </value>
    public IVPItemUI ItemUI { get; set; }

    public EVPDeviceRackType ComponentRackType { get; set; }

    /// <summary>
    /// Gets the components.
    /// </summary>
    /// <value> The components. </value>
    public IEnumerable<IVPComponent> Components
    {
      get { return SubItems.OfType<VPComponent>().ToList(); }
    }

    public IEnumerable<ICmpCpu> CpuComponents
    {
      get { return Components.OfType<ICmpCpu>(); }
    }

    /// <summary>
    /// Umschaltung ob das Gerät konfiguiert (mit Baugruppen) ist oder noch leer.
    /// </summary>
    public bool HasCpuComponent
    {
      get { return CpuComponents.Any(); }
    }

    /// <summary>
    /// Alle IO's des IO-Devices.
    /// </summary>
    public IEnumerable<ICmpIo> IOs
    {
      get { return SubItems.OfType<ICmpIo>(); }
    }

    /// <summary>
    /// Gets the components.
    /// </summary>
    /// <value> The components. </value>
    public IEnumerable<ICmpFieldbusMaster> FieldbusMasters
    {
      get { return Components.OfType<ICmpFieldbusMaster>(); }
    }

    /// <summary>
    /// Umschaltung ob das Gerät mit Bus-Master-Komponenten konfiguiert ist.
    /// </summary>
    public bool HasMasterComponent
    {
      get { return Components.OfType<ICmpFieldbusMaster>().Any(); }
    }

    /// <summary>
    /// Gets the components.
    /// </summary>
    /// <value> The components. </value>
    public IEnumerable<ICmpFieldbusSlave> FieldbusSlaves
    {
      get { return Components.OfType<ICmpFieldbusSlave>(); }
    }

    /// <summary>
    /// Umschaltung ob das Gerät mit Bus-Slave-Komponenten konfiguiert ist.
    /// </summary>
    public bool HasSlaveComponent
    {
      get { return Components.OfType<ICmpFieldbusSlave>().Any(); }
    }

    /// <summary>
    /// Hardwarestruktur des Gerätes
    /// </summary>
    public VPDeviceHardwareStructur HardwareStructur { get; set; } = new VPDeviceHardwareStructur();


    public virtual bool IsActive
    {
      get { return _isActive; }
      set
      {
        if (_isActive == value)
          return;
        _isActive = value;
        OnPropertyChanged("IsActive");
        ItemUI.ItemTree.IsActive = value;
      }
    }


    /// <summary>
    /// Wenn Komponenten über Slave-Kommunikationselemente die Bus-Master (PROFINET oder Profibus) 
    /// angeschlossen sind, dann sind diese dezentral.
    /// </summary>
    public bool IsDezentralComponent
    {
      get
      {
        if (!HasSlaveComponent)
        {
          return false;
        }

        foreach (var component in Components)
        {
          var slaveComponent = component as ICmpFieldbusSlave;
          // Only the first slave element of each slave component is checked.
          var elemFieldbusSlave = slaveComponent?.SlaveElements.FirstOrDefault();

          if (elemFieldbusSlave?.FieldbusConfiguration != null)
          {
            return true;
          }
        }
        return false;
      }
    }

    public virtual string TreeCaption
    {
      get { return Name + " [" + ItemData.Definitions.GetValue("templ_name", "value") + "]"; }
    }

    public virtual string TemplateName
    {
      get { return ItemData.Definitions.GetValue("templ_name", "value"); }
    }

    /// <summary>
    /// Alle Elemente die in den Strukturbaum direkt unter dem Gerät (sichtbare Unterelemente im ProjectBrowser-Tree) angezeigt werden sollen
    /// </summary>
    public virtual IEnumerable<object> TreeItems
    {
      // Get all standalone commands as Treeitems. All other items have to hold in their UIPlacement settings to decide whether these are elements for showing in the tree.
      get { return Commands.Where(item => item.UiPlacement.IsTree); }
    }

    public virtual IEnumerable<VPObject> TreeBusinessItems
    {
      get { return null; }
    }

    /// <summary>
    /// Gets the last module position
    /// </summary>
    public byte LastSlotNumber
    {
      // Returns 0 when the device has no components. Slot numbers above 255 wrap when cast to
      // byte.
      get { return (byte)Components.Select(item => item.SlotNumber).OrderBy(item => item).LastOrDefault(); }
    }

    /// <summary>
    /// Gets the comment.
    /// </summary>
    /// <value> The comment. </value>
    public string Comment
    {
      get { return ItemData.Configurations.Comment; }
      set
      {
        if (ItemData.Configurations.Comment == value)
          return;
        ItemData.Configurations.Comment = value;
        OnPropertyChanged("Comment");
        this.SetObjectAsChanged();
      }
    }

    public int CountOfLocalModuls { get; set; }

    public List<int> ListOfLocalModuls { get; set;}

    public int CountOfLocalSubmodules => ListOfLocalSubmodules.Count;

    public List<double> ListOfLocalSubmodules { get; set; }

    public int CountOfPlcAdapterModuls { get; set;}

    public int DefaultCountOfLocalModuls { get; set;}

    public virtual string ShortInfo
    {
      get
      {
        if (HasCpuComponent)
          return ((VPComponent)CpuComponents.ElementAt(0)).ModulOrderInfo;
        if (!HasSlaveComponent)
          return ItemData.Name;

        return ((VPComponent)FieldbusSlaves.ElementAt(0)).ModulOrderInfo;
      }
    }

    public string IdInfo
    {
      get
      {
        if (HasSlaveComponent)
        {
          // Only the first slave element is formatted, padded to three digits: SlaveId 7 gives
          // "Id: 007".
          foreach (var elem in FieldbusSlaves.SelectMany(cmpFieldbusSlave => cmpFieldbusSlave.SlaveElements))
          {
            return $"Id: {elem.SlaveId:000}";
          }
        }
        return String.Empty;
      }
    }

    /// <summary>
    /// Dns Name in cached mode
    /// </summary>
    public string DnsName
    {
      get { return _dnsName; }
      set
      {
        _dnsName = value;
        OnPropertyChanged("DnsName");
      }
    }

    public string ImageSource
    {
      get { return ItemUI.ImageSource; }
    }

    string IVPDeviceBasicInfo.DeviceName
    {
      get { return base.Name; }
    }

    public bool IsDprAddressDevice { get; set; }

    public virtual Guid[] ComponentFilter { get; set; }

    private string _dnsName;

    /// <summary>
    /// Property Task:
    /// Store, if the method InitAdressManager() was called and all S7HardwareConfigurations was added to the process image of the address manager.
    ///          If this method is called only one time in a lifetime of this device then this property prevent methodcalling for a second time.
    /// </summary>
    public bool IsAddressManagerInitialize { get; set; }

    /// <summary>
    /// Property Task
    /// The devicelocal class providing functions for adres management and management of the runtime process image.
    /// If no S7 hardware configuration is in this device, then this property returns null.
    /// </summary>
    public IVPAddressManager AddressManager
    {
      get
      {
        return Components.SelectMany(cmp => cmp.Elements.OfType<IVPIElemS7HardwareConfiguration>()).Select(elem => elem.AddressManager).FirstOrDefault();
      }
    }



    /// <summary>
    /// The managemer for all connections in the Network-/ConnectionEditor for any connectable object
    /// </summary>
    public IVPDeviceConnectionManager ConnectionManager
    {
      get { return HardwareConfiguration?.ConnectionManager; }
    }

    public IVPIElemS7HardwareConfiguration HardwareConfiguration
    {
      get
      {
        var component = Components.FirstOrDefault(c => c.SubItems.OfType<IVPIElemS7HardwareConfiguration>().Any());

        return component?.Elements.OfType<IVPIElemS7HardwareConfiguration>().FirstOrDefault();
      }
    }

    /// <summary>
    /// Ein Filter, welche freien Slots akzeptiert werden
    /// </summary>
    protected virtual Func<IVPComponentPlaceholder, bool> SlotFilterPredicate
    {
      get { return placeHolder => placeHolder.IsEmpty; }
    }

    /// <summary>
    /// Anzeige des Gerätes im ProjectBrowser
    /// </summary>
    public virtual bool IsVisible
    {
      get { return true; }
    }

    #region IO List observer pattern

    private readonly List<IObserver<Tuple<object, EVPObjectAction, EventArgs>>> _observers =
      new List<IObserver<Tuple<object, EVPObjectAction, EventArgs>>>();

    #endregion IO List observer pattern

    #region ctor/dtor

    protected VPDevice(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
      : base(owner, data, ownerProject)
    {
      ItemUI = new VPItemUI(this) { IsItemTree = true, };
      var imageSource = "/Pelnolia.VPSystem.VPGui;component/Images/Server16.png";
      if (!string.IsNullOrEmpty(ItemData.Definitions.GetValue("icon", "value")))
      {
        imageSource = "/Pelnolia.Icons;component/" + ItemData.Definitions.GetValue("icon", "value");
      }

      _commands = new Lazy<IVPCommands>(InitializeCommands);
      LoadComponentFilters();

      ItemUI.ExpandedImageSource = imageSource;
      ItemUI.ImageSource = imageSource;
      ComponentRackType = EVPDeviceRackType.DefaultControllerRack;
      CountOfLocalModuls = DefaultCountOfLocalModuls = 11;
      _isInitialize = false;

      ConsistencyEngine = new VPHardwareConsistencyEngine(this.ItemData.DataGuid, this);
    }

    protected override void OnDispose()
    {
      // die über den Commandmanager registrierten Commands löschen
      VPBindingManager.Instance.ModelViewManager.CommandManager.UnregisterCommands(this);

      // Event-Handler für ElemHardwareS7 von VPDevice abmelden
      ItemUI?.OnDispose();

      base.OnDispose();
    }

    #endregion ctor/dtor

    /// <summary>
    ///   Run post intialization.
    /// </summary>
    public virtual void Init()
    {
      // Init runs once. Components are initialised, then SubItems is sorted, then elements are
      // initialised, so elements see ordered components.
      if (_isInitialize)
      {
        return;
      }

      VPBindingManager.Instance.ModelViewManager.CommandManager.RegisterCommands(this);

      InitComponents(Components);
      this.SubItems = VPItemCollection.Sort(SubItems);
      InitElementsWithinComponents(Components);

      _isInitialize = true;
    }

    /// <summary>
    /// Initializes passiv components and triggers the initialization of elements within passiv components.
    /// </summary>
    /// <param name="components">components to be initialized</param>
    private void InitComponents(IEnumerable<IVPComponent> components)
    {
      // A failure stops the initialisation of the remaining components. Element initialisation
      // below catches errors per element instead.
      try
      {
        foreach (var component in components)
        {
          if (VPItemDataLoadProfiler.Instance.IsDebugMessagesEnable)
          {
            VPItemDataLoadProfiler.Instance.LoadObjectStart(component, null);
          }

          component.Init();

          if (VPItemDataLoadProfiler.Instance.IsDebugMessagesEnable)
          {
            VPItemDataLoadProfiler.Instance.LoadObjectEnd(component, null);
          }
        }
      }
      catch (Exception ex)
      {
        VPLoggingFunctions.Write(this, ex.Message + " \nSource: " + ex.Source, VPLogCategory.Error);
        VPBindingManager.Instance.LogManager.Write(this,
          " \nType: " + ex.TargetSite.ReflectedType +
          " \nTargetSite: " + ex.TargetSite +
          "\nCallStack: " + ex.StackTrace
          );
      }
    }

    /// <summary>
    /// Initializes the elements within the given components.
    /// </summary>
    /// <param name="components">components whose elements are initialized</param>
    private void InitElementsWithinComponents(IEnumerable<IVPComponent> components)
    {
      foreach (var component in components)
      {
        foreach (var element in component.Elements)
        {
          try
          {
            if (element == null)
              continue;

            VPItemDataLoadProfiler.Instance.LoadObjectStart(element, null);

            var elementConfiguration = element as IElementConfiguration;

            if (elementConfiguration != null)
              elementConfiguration.Init();
            else
              element.Init();

            VPItemDataLoadProfiler.Instance.LoadObjectEnd(element, null);
          }
          catch (Exception ex)
          {
            VPLoggingFunctions.Write(this, ex.Message + " \nSource: " + ex.Source, VPLogCategory.Error);
            VPBindingManager.Instance.LogManager.Write(this,
              " \nComponent: " + component.Name +
              " \nType: " + ex.TargetSite.ReflectedType +
              " \nTargetSite: " + ex.TargetSite +
              "\nCallStack: " + ex.StackTrace
              );
          }
        }
      }
    }

    internal void InitBussystems()
    {
      foreach (var item in Components.SelectMany(cmp => cmp.Elements.OfType<IVPIElemFieldbusMaster>().Where(elem => elem.FieldbusConfiguration != null)))
      {
        item.FieldbusConfiguration.Init();
      }
    }

    /// <summary>
    /// Adds the process images to the adress manager.
    /// </summary>
    public void InitAdressManager()
    {
      // The process images are added only once per device lifetime, until the flag is reset.
      if (IsAddressManagerInitialize)
      {
        return;
      }

      foreach (var component in Components)
      {
        foreach (var elem in component.Elements.OfType<IVPIElemS7HardwareConfiguration>())
        {
          elem.InitProcessImage(this);
        }

      }

      IsAddressManagerInitialize = true;
    }

    /// <summary>
    /// Removes all proccess images from the addressmanager
    /// </summary>
    public void RemoveFromAddressManager()
    {
      foreach (var component in Components)
      {
        foreach (var elem in component.Elements.OfType<IVPIElemS7HardwareConfiguration>())
        {
          elem.RemoveProcessImage(this);
        }
      }
    }


    #region IVPConsistency

    public IVPConsistencyEngine ConsistencyEngine { get; }

    private IEnumerable<IVPConsistencyMember> ConsistencyMembers
    {
      get { return new IVPConsistencyMember[] {}; }
    }

    IEnumerable<T> IVPConsistencyEngineContext.GetConsistencyMembers<T>()
    {
      return ConsistencyMembers.OfType<T>();
    }

    #endregion IVPConsistency

    #region IVPCommandProvider Members

    /// <summary>
    /// Hauptcommand des Devices. Das Command wird beim Doppelklick im Projektbaum ausgeführt
    /// </summary>
    public IVPCommand MainCommand
    {
      get { return Commands.FirstOrDefault(cmd => cmd.Identifier.IsMainCommand); }
    }

    /// <summary>
    /// Commands für Device
    /// </summary>
    public virtual IVPCommands Commands
    {
      get
      {
        var commands = _commands.Value;

        // The commands are created lazily on first access, which lets Name be read when the header
        // caption is needed.
        if (commands.Any())
        {
          var busDiag = commands.FirstOrDefault(c => c.Identifier.Name == "busDiagnosticsSlave");

          if (busDiag != null)
          {
            //die Bus-Diagnostic wird über den Slave aufgerufen. Ist aber das Gerät ein dezentraler IO, so soll diese im
            //Devicetree des Projektmanagers nicht angezeigt werden.
            var isFieldbusDiagnostics = IsDezentralComponent && FieldbusSlaves.First().SlaveElements.First().FieldbusConfiguration.IsFieldbusDiagnosticsSupported;

            busDiag.UiPlacement.IsTree = isFieldbusDiagnostics;
          }
        }
        return commands;
      }
    }

    /// <summary>
    /// Gets the delete command.
    /// </summary>
    /// <value> The delete command. </value>
    public IVPCommand DeleteCommand => Commands.GetCommandByName(DeleteCommandName);


    #region CanExecute

    /// <summary>
    /// Gets a value indicating whether command can execute.
    /// </summary>
    /// <param name="command">  The command. </param>
    /// <param name="parameter"> The parameter. </param>
    /// <returns> true if it Succeeds, false if it fails. </returns>
    public virtual bool CanExecuteCommand(IVPCommand command, object parameter)
    {
      if (command != null)
      {
        // In der switch()-Anweisung werden nur die Commands aufgelistet, die etwas anderes zurückgeben als true.
        var cmdName = command.Identifier.Name;
        switch (cmdName)
        {
          case DeleteCommandName:
            // Löschen nur wenn Controller in einem Projekt,
            // andernfalls (Zusammenhangslücke) wirft SetItem() in ProjectAccess Ausnahme.
            return OwnerProject != null && OwnerProject.TestRemoveItem(this);

          case "pasteComponent":
            // The rack view model comes from the parameter first, then from the command's
            // ActivParameters.
            var rackViewModel = (parameter as IVPDeviceRackViewModel) ?? (command.ActivParameters as IVPDeviceRackViewModel);
            if (rackViewModel == null || ComponentFilter == null)
              return false;
            var clipContent = VPBindingManager.Instance.Clipboard.GetCopyPasteWrapper();
            // Pasting requires the clipboard content to come from the same first catalog filter
            // and the same fieldbus type as this device.
            return clipContent != null &&
                   clipContent.CatalogFilterId == ComponentFilter.FirstOrDefault() &&
                   clipContent.FieldbusType == VPComponentCopyPasteWrapper.RetrieveFieldbusType(this);

          // Das Command darf nur für IO-Devices oder Slave-Devices aber nicht für CPU's ausgeführt werden
          case "duplicateDevice":
            var cpuDevice = this as IVPCpuDevice;

            // A CPU device can be duplicated unless it is itself a fieldbus slave.
            if (cpuDevice != null) return !cpuDevice.IsFieldbusSlave; // Für CPU-Devices

            if (FieldbusSlaves.Any() == false) return false;

            var busConfiguration = FieldbusSlaves.First().SlaveElements.First().FieldbusConfiguration;

            if (busConfiguration == null)
              return false;

            var masterDevice = busConfiguration.MasterElement as IVPElement;

            // Command ist nicht ausführbar, wenn das master-Device bereits den Platz für maximale Slaveanzahl erreicht hat.
            if (busConfiguration.MasterElement.NumberOfAppendableSlaves == 0)
              return false;

            return OwnerProject.TestAddItem(ItemData, masterDevice);

          case "busDiagnosticsSlave":
            return IsDezentralComponent && FieldbusSlaves.First().SlaveElements.First().FieldbusConfiguration.IsFieldbusDiagnosticsSupported;

          case "copyRamToRom":
            return !((this as IVPCommunicationManagerOwner)?.CommunicationSettings.ActivePcCommunicationInterface is IVPPcSimulationInterface);
          case "downloadHmiOnBoardProject":
          case "exportHmiOnBoardTar":
            return Components.OfType<IVPHmiPlcOnBoardComponent>().SelectMany(cmp => cmp.Elements.OfType<IVPHmiPlcOnBoardProject>().Where(item => item.HmiConfiguration.WebserverConfiguration.Enabled)).Any();
          case "downloadOpcUaProject":
          case "exportOpcUaTar":
            var cpu = CpuComponents.FirstOrDefault() as IVPItem;
            return cpu != null && cpu.SubItems.Any(s => s is IVPProjectItemOpcUa && ((IVPProjectItemOpcUa)s).Enabled);
          case "createGSDML":
            foreach (var component in Components)
            {
              if (component.Elements.Any(e => e.ItemData.Definitions.GetValue<bool>("isIDeviceFlag", "value")))
              {
                //Wenn ein Element im Device ist, welches iDevice-Flag erfüllt, dann kann ein Gerätestammdatendatei erstellt werden (Gültigkeit muss aber noch geprüft werden)
                return true;
              }
            }
            return false;
          default:
            return true;
        }
      }
      return true;
    }

    #endregion CanExecute

    #region Execute

    /// <summary>
    /// Executes the command.
    /// </summary>
    /// <param name="command">  The command.</param>
    /// <param name="parameter"> The parameter.</param>
    public virtual void ExecuteCommand(IVPCommand command, object parameter)
    {
      if (command != null)
      {
        var cmdName = command.Identifier.Name;

        switch (cmdName)
        {
          case DeleteCommandName:
            OwnerProject.RemoveItem(this, true);
            break;

          case "componentStatus":
            command.ActivParameters = "Buffer";
            var owner = OwnerProject.ActiveDevice;

            command.CommandExecuter = owner as IVPCommandExecuteProvider;
            VPBindingManager.Instance.ModelViewManager.EventManager.OnItemAction(owner as VPItem, command);

            break;

          case "duplicateDevice":
            // Data is exchanged before cloning, so the copy carries the current state.
            ExchangeData();

            if (!(command.CommandExecuter is IVPCpuDevice))
            {
              var slave = command.CommandExecuter as IVPDevice;

              if (slave != null)
              {
                //Ein bestehendes Projekt muss erst auf die neue Version geupdatet werden, in der fieldbusSlave... noch fehlt.
                //Dies wird nicht ausgeführt, wenn nicht vorhanden.
                var item = slave.FieldbusSlaves.First().SlaveElements.First();
                var master = item.FieldbusConfiguration.MasterElement;
                string newFieldbusDeviceName = master?.GetSlaveDefaultName();
                var newItemData = PrepareDeviceForDuplicate(newFieldbusDeviceName);
                DuplicateDevice(master, newFieldbusDeviceName, newItemData);
                OwnerProject.UpdateUserInterface();
                break;
              }
            }

            // A plain copy leaves out the slaves and ecc configurations so that bus links are not
            // duplicated.
            VPBindingManager.Instance.Clipboard.Copy(this, configName => configName != "slaves" && configName != "ecc");
            VPBindingManager.Instance.Clipboard.Paste(OwnerProject);
            break;
          case "pasteComponent":
            var rackViewModel = parameter as IVPDeviceRackViewModel ?? command.ActivParameters as IVPDeviceRackViewModel;
            var wrapper = VPBindingManager.Instance.Clipboard.GetCopyPasteWrapper();
            var lstComponents = wrapper.ItemDatas.ToList();
            if (rackViewModel != null)
            {
              rackViewModel.InsertComponents(lstComponents, false);
            }
            break;

          #region QuickImport Commands

          case "exportAllWld":
            foreach (var cmp in Components)
            {
              foreach (var elem in cmp.Elements.OfType<IVPIElemS7HardwareConfiguration>())
              {
                elem.ExportDeviceToWldFile(null, true);
                break;
              }
            }
            break;

          case "exportHwWld":
            foreach (var cmp in Components)
            {
              foreach (var elem in cmp.Elements.OfType<IVPIElemS7HardwareConfiguration>())
              {
                elem.ExportHwToWldFile(null, true);
                break;
              }
            }
            break;

          case "exportSwWld":
            foreach (var cmp in Components)
            {
              foreach (var elem in cmp.Elements.OfType<IVPIElemS7HardwareConfiguration>())
              {
                elem.ExportStep7ProgramToWldFile(null, true);
                break;
              }
            }
            break;

          case "exportHmiOnBoardTar":
            foreach (var cmp in Components)
            {
              foreach (var elem in cmp.Elements.OfType<IVPHmiPlcOnBoardProject>())
              {
                elem.HmiConfiguration.HmiFileExportHelper.ExportHmiProjectToTarFile(string.Empty, true);
                break;
              }
            }
            break;

          case "exportOpcUaTar":
            var projectOpcUa = CpuComponents.First().SubItems.OfType<IVPProjectItemOpcUa>().FirstOrDefault(o => o.Enabled);
            projectOpcUa?.ExportOpcUaProjectToTarFileAsync(string.Empty, true);
            break;

          case "busPropertiesSlave":
            IVPCommand busMasterCommand = null;
            IVPIElemFieldbusMaster busMasterElement = null;
            IElemFieldbusSlave busSlaveElement = null;
            foreach (var fieldbusSlave in FieldbusSlaves)
            {
              foreach (var item in fieldbusSlave.SlaveElements)
              {
                if (item.FieldbusConfiguration != null && item.FieldbusConfiguration.Slaves.Contains(this))
                {
                  busSlaveElement = item;
                  busMasterElement = item.FieldbusConfiguration.MasterElement;

                  IVPCommandExecuter commandExecuter = busMasterElement as IVPCommandExecuter;

                  if (commandExecuter != null)
                  {
                    busMasterCommand = commandExecuter.Commands.FirstOrDefault(c => c.Identifier.Name == "fieldbusConfiguration");
                    if (busMasterCommand != null)
                      break;
                  }
                }
              }
              if (busMasterCommand != null)
                break;
            }

            if (busMasterCommand == null)
              break;

            busMasterCommand.ActivParameters = busSlaveElement;
            VPBindingManager.Instance.ModelViewManager.EventManager.OnItemAction(busMasterElement as VPItem, busMasterCommand);
            break;

          case "busDiagnosticsSlave":
            {
              IVPCommandExecuter busMasterExecuter = FieldbusSlaves.First().SlaveElements.First().FieldbusConfiguration.MasterElement as IVPCommandExecuter;
              IVPCommand busDiagCommand = busMasterExecuter?.Commands.FirstOrDefault(c => c.Identifier.Name == "fieldbusDiagnostics");

              if (busDiagCommand == null)
                break;

              busDiagCommand.ActivParameters = this;
              VPBindingManager.Instance.ModelViewManager.EventManager.OnItemAction(busMasterExecuter as VPItem, busDiagCommand);
            }
            break;
          #endregion QuickImport Commands

          #region Plugin commands
          case "printReport":
          case "createReport":
            VPBindingManager.Instance.ModelViewManager?.CommandManager?.ExecuteReportCommand(this, command.Identifier.Name);
            break;


            #endregion Plugin commands

          default:
            if (VPBindingManager.Instance.ModelViewManager.EventManager != null)
            {
              command.ActivParameters = (parameter != null ? parameter : command.ActivParameters);
              //Dieses Command wird in den Editoren noch behandelt!
              VPBindingManager.Instance.ModelViewManager.EventManager.OnItemAction(this, command);
              if (command.Identifier.Name == "hwConfiguration")
              {
                VPDialogProviderFactory.ShowProgress(ProgressAnimationColor.Yellow, VPSystemLanguageManager.Instance.GetText(5000312, "Lade Geräteansicht"));
                VPDialogProviderFactory.HideProgress();
              }
            }
            break;
        }
      }
    }

    #endregion Execute

    #endregion IVPCommandProvider Members

    /// <summary>
    /// Enters the duplicated slave data as a new device in the project tree and establishes the relations to the master element.
    /// </summary>
    /// <param name="fieldBusMaster">master element that connects the slave</param>
    /// <param name="newFieldbusDeviceName">the name of the new slave</param>
    /// <param name="newItemData">a deep copy of the own slave device </param>
    /// <returns>A newly created slave device with all data and elements from the original.</returns>
    protected virtual IVPItem DuplicateDevice(IVPIElemFieldbusMaster fieldBusMaster, string newFieldbusDeviceName, IVPItemDataObject newItemData)
    {
      var newSlave = OwnerProject.AddItem(newItemData, newFieldbusDeviceName, fieldBusMaster as IVPElement);

      // Addresses for the duplicate are recalculated only when the address manager is tied to a
      // CPU device.
      if (AddressManager?.CpuDevice != null)
      {
        newSlave.SubItems.OfType<ICmpIo>()
          .Where(item => !(item is ICmpFieldbusSlave))
          .ForEach(componentIo =>
        {
          // For drive option modules that have IO elements, only those elements are recalculated
          // and pushed to the master. The module itself is skipped.
          if (componentIo is IVPComponentDriveOptionModule)//Es wird nur das Eingangobjekt des Drive umgerechnet
          {
            if (componentIo.SubItems.Any(item => item is IVPElementIo))
            {
              componentIo.SubItems.OfType<IVPElementIo>().ForEach(elementIo =>
              {
                AddressManager.CalcAddresses(elementIo);

                fieldBusMaster?.FieldbusConfiguration.UpdateElementsVariables(elementIo);
              });

              return;
            }
          }

          AddressManager.CalcAddresses(componentIo);

          componentIo.ElemVariables?.VariablesConfiguration.RefreshVariables();
        });

        newSlave.SubItems.OfType<IElemVariables>().ForEach(item => item.VariablesConfiguration?.RefreshVariables());
      }

      return newSlave;
    }

    /// <summary>
    /// Prepares the own slave device for the duplication process.
    /// </summary>
    /// <param name="newFieldbusDeviceName">Specifies a new featured device name</param>
    private IVPItemDataObject PrepareDeviceForDuplicate(string newFieldbusDeviceName = null)
    {
      // Dieses Datenobjekt (..das für den Slave) wird in die neue Projektstruktur übernommen.
      var newItemData = ItemData.Clone();

      // Datenmüll in der XML-Datei der Steuerung entsorgen
      // Zu löschende Items mit Status gelöscht := 6 löschen
      newItemData.SubObjects.Where(item => item.Status == EVPItemStatus.Deleted).ToList().ForEach(subObject => newItemData.SubObjects.Remove(subObject));

      // SlaveId löschen
      newItemData.Configurations.Data.Remove("slaveGuid");

      // DP-Adresse löschen
      var dpSlaveComponent = newItemData.SubObjects.FirstOrDefault(subobject => subobject.ItemType.Value == "componentCouplerPB"
                                                                           || subobject.ItemType.Value == "optionModuleSip3"
                                                                           || subobject.ItemType.Value == "componentGsd");
      if (dpSlaveComponent == null)
      {
      }
      else
      {
        var element = dpSlaveComponent.SubObjects.FirstOrDefault(subobject => subobject.ItemType.Value == "profibusSlaveElement");
        element?.Configurations.Data.Remove("DpAddressSlave");
      }

      // Ports des PROFINET-Kopplers im Duplikat löschen
      var pnSlaveComponent = newItemData.SubObjects.FirstOrDefault(subobject => subobject.ItemType.Value == "componentCouplerPN"
                                                                                || subobject.ItemType.Value == "componentGsdml");
      if (pnSlaveComponent == null)
      {
      }
      else
      {
        // Ports are matched by Name, whereas the other filters match on ItemType.
        pnSlaveComponent.SubObjects.Where(subObject => subObject.Name == "cpElementPnPort").ToList().ForEach(subObject => pnSlaveComponent.SubObjects.Remove(subObject));
      }

      //Alle Baugruppeobjekte, die selber Submodule sind und in Baugruppen verstenkt sind, sollen entfernt werden. (Wird im Nachhinein von der ursprünglichen Baugruppe verwaltet)
      newItemData.SubObjects.Where(subobject => subobject.ItemClass.Value == "component"
                                                && subobject.SubObjects.Any(subObject => subObject.ItemCategory.Value == "StandaloneSubmodule")).ForEach(
        component =>
        {
          component.SubObjects.Where(subObject => subObject.ItemCategory.Value == "StandaloneSubmodule")
            .ToList().ForEach(subObject => component.SubObjects.Remove(subObject));
        });


      // An empty or null name keeps the cloned name.
      if (!string.IsNullOrEmpty(newFieldbusDeviceName))
        newItemData.Configurations.SetValue("name", "value", newFieldbusDeviceName);

      return newItemData;
    }


    /// <summary>
    /// Erstellt die Commands zum aktuellen Objekt (Instanz)
    /// </summary>
    /// <returns></returns>
    private VPCommands InitializeCommands()
    {
      var cmds = VPBindingManager.Instance.ModelViewManager.CommandManager.Factory.GenerateCommands(this);
      // Underscores are doubled because WPF menu headers treat a single underscore as an
      // access-key marker.
      cmds.Insert(0, new VPCommandHeader(() => Name.Replace("_", "__"))
      { Identifier = { Name = "deviceName" }, UiPlacement = { IsMainMenu = true } });
      cmds.Insert(1, new VPCommandSeparator() { UiPlacement = { IsMainMenu = true } });
      return cmds;
    }




    #region private Methoden für render image

    /// <summary>
    /// hier wird der Antrieb auf dem Profinet gefunden.
    /// </summary>
    /// <param name="slaveId"></param>
    /// <returns></returns>
    internal VPElement GetComponentElement(Guid slaveId)
    {
      foreach (var comp in Components)
      {
        foreach (var elem in comp.Elements)
        {
          var strId = elem.ItemData.Configurations.GetValue("itemGuid", "value");
          if (!string.IsNullOrEmpty(strId))
          {
            // Element ids are compared as Guid strings without regard to case.
            if (string.Equals(strId, slaveId.ToString(), StringComparison.CurrentCultureIgnoreCase))
            {
              return elem as VPElement;
            }
          }
        }
      }

      return null;
    }

    #endregion

    #region Components

    #region IVPDevice

    /// <summary>
    /// Überprüft die Zulässigkeit des Einfügens
    /// </summary>
    /// <param name="itemData"></param>
    /// <param name="rackItem"></param>
    /// <returns></returns>
    public bool TestAddItem(IVPItemDataObject itemData, IVPDeviceRackItem rackItem)
    {
      return TestAddItem(itemData, rackItem.SlotNumber, rackItem.RackNumber);
    }

    /// <summary>
    ///   Determines whether this instance [can add item] the specified data.
    /// </summary>
    /// <param name="data"> The data. </param>
    /// <param name="modulNumber"> The module number. </param>
    /// <returns> <c> true </c> if this instance [can add item] the specified data; otherwise, <c> false </c>. </returns>
    public virtual bool TestAddItem(IVPItemDataObject data, int modulNumber, int rackNumber = 0)
    {
      // Only real bus components block a rack/slot position. Virtual components are ignored
      // because MoveVirtuellComponents relocates them afterwards.
      return Components.Where(cmp => cmp is VPBusComponent && !(cmp as VPBusComponent).IsVirtuellComponent).Cast<VPComponent>().All(cmp => cmp.SlotNumber != modulNumber || cmp.RackNumber != rackNumber);
    }

    /// <summary>
    ///  Diese Methode wird aufgerufen wenn der ProjectManager aufruft um eine Baugruppe in das
    /// Device einzufügen.
    /// </summary>
    /// <param name="data"></param>
    /// <param name="rackItem"></param>
    /// <returns></returns>
    public virtual VPComponent AddItem(IVPItemDataObject data, IVPDeviceRackItem rackItem)
    {
      return AddComponent(data, rackItem.SlotNumber, rackItem.RackNumber);
    }

    #endregion

    /// <summary>
    /// Internes Hinzufügen einer Komponente ohne Prüfung
    /// </summary>
    /// <param name="data"></param>
    /// <param name="modulNumber"></param>
    /// <returns></returns>
    public virtual VPComponent AddComponent(IVPItemDataObject data, int modulNumber, int rackNumber = 0, bool automaticImComplete = true)
    {
      // Besser eine Kopie in die Factory geben.
      IVPItemDataObject modulData = data.Clone();

      if (modulData == null)
      {
        VPLoggingFunctions.Debug(this, "::AddItem -> ######### Schwere Ausnahme #########: Die Kopie des Datenobjektes konnte nicht erstellt werden!");
        return null;
      }

      if (modulData.Definitions.Data.Count == 0)
        modulData.Init();

      if (modulData.SubObjects.Count == 0)
        ((VPItemDataObject)modulData).InitSubData();

      VPItem cmp;

      try
      {
        cmp = VPItemFactory.Instance.CreateItem(this, modulData, OwnerProject);
      }
      catch (Exception)
      {
        var message = string.Format(VPSystemLanguageManager.Instance.GetText(5000310), modulData.Name);
        VPDialogProviderFactory.ShowSystemErrorDialog(new VPSystemException(this, "::AddComponent", message));
        new VPSystemException(this, "::AddComponent", message) { Type = EVPErrorTypes.LevelError }.Flush();
        return null;
      }

      // The flag is cleared on the caller's data, not on the clone. This marks pasted source data
      // as newly added once it has been consumed.
      if (data.Configurations.Data.ContainsKey("ISCOPY"))
      {
        data.Configurations.SetValue("ISCOPY", "value", "0");
        data.Configurations.Remove("ISCOPY");
        data.Status = EVPItemStatus.Added;
      }

      var newCmp = cmp as VPComponent;
      if (newCmp == null)
      {
        throw new VPSystemException(this, "::AddComponent", "Item instance is not a component type!");
      }

      newCmp.SlotNumber = modulNumber;
      newCmp.RackNumber = rackNumber;

      var autor = VPBindingManager.Instance.UserManagement.CurrentUser != null ? VPBindingManager.Instance.UserManagement.CurrentUser.Name : Environment.UserName;
      cmp.ItemData.Configurations.Autor = autor;
      newCmp.ItemData.Definitions.SetValue("creationtime", "value", VPDataConvertFunction.GetUtcTimeStamp(DateTime.Now));
      newCmp.ItemData.Data.SetValue("ownerid", ItemData.DataGuid);

      // Virtual components are moved before the insert position is computed, so the new
      // component's slot is already free of them when SubItems order is worked out.
      MoveVirtuellComponents(modulNumber, rackNumber);

      // moduleBefore ends as the index just after the last component in the same rack with a lower
      // slot. It stays -1 if there is none. Example: lower-slot components at indices 2 and 4 give
      // moduleBefore 5.
      var moduleBefore = -1;
      foreach (
        var vpCmp in
          SubItems.OfType<VPComponent>()
            .Where(component => component.RackNumber == rackNumber && component.SlotNumber < modulNumber))
      {
        moduleBefore = SubItems.IndexOf(vpCmp) + 1;
      }

      if (moduleBefore == -1 && newCmp.RackNumber < 100)
      {
        if (Components.Any(c => c.RackNumber >= 100))
        {
          var firstItem = SubItems.OfType<IVPComponent>().FirstOrDefault(c => c.RackNumber >= 100) as VPItem;

          if (firstItem != null)
            moduleBefore = SubItems.IndexOf(firstItem) - 1;
        }
      }

      // An index of -1 or past the end appends instead of inserting. This also covers the case
      // where the high-rack lookup yields -1 because that item sits at index 0.
      if (moduleBefore == -1 || moduleBefore > SubItems.Count - 1)
      {
        SubItems.Add(cmp);
      }
      else
      {
        SubItems.Insert(moduleBefore, newCmp);
      }

      if (automaticImComplete)
        CompleteImStructur(newCmp);

      try
      {
        HardwareConfiguration?.AddComponent(newCmp as IVPBusComponent);
        UpdateObservers(newCmp, EVPObjectAction.Added, EventArgs.Empty);

        // wenn Externe Variablen zu Parameterbytes verworfen werden, soll Variable nicht angelegt werden, sondern alles explodiert werden
        if (CheckIfMaxParameterBytesExceeded(newCmp))
        {
          var vpCmp = newCmp as VPComponentIo;
          if (vpCmp != null)
          {
            vpCmp.ElemVariables.VariablesConfiguration.RemoveFromS7Project();
            RemoveComponent(newCmp, true, false);
            return null;
          }
        }

        if ((newCmp as ICmpIo)?.HasExternalVariablesDefinition == true)
        {
          //Externe Variablen erzeugen
          var variables = (newCmp as ICmpIo).ElemVariables;
          if (variables != null)
          {
            FieldbusSlaves.ForEach(fs =>
            {
              fs.SlaveElements.Where(se => se.FieldbusConfiguration != null).ForEach(
                ev => ev.FieldbusConfiguration.GenerateVariablesForComponent(newCmp as IVPBusComponent,
                  variables.VariablesConfiguration));
            });
          }
        }
      }
      catch (VPSystemException ex)
      {
        VPDialogProviderFactory.ShowSystemDialogDependingOnTheType(ex);
        RemoveComponent(newCmp, true, false);
        return null;
      }

      newCmp.SetObjectAsNew();
      VPLoggingFunctions.Write(this, $"{VPSystemLanguageManager.Instance.GetText(5000039)} [{newCmp.ItemData.Definitions.GetValue("templ_name", "value")}, {newCmp.SlotNumber}]", VPLogCategory.ProjectLog);

      // A new bus master needs its fieldbus configuration initialised before its slaves can be
      // resolved, and the project is flagged for re-evaluation.
      if (newCmp is ICmpFieldbusMaster)
      {
        foreach (var elem in newCmp.Elements.OfType<IVPIElemFieldbusMaster>())
        {
          elem.FieldbusConfiguration.Init();
        }
        (OwnerProject as IVPObject)?.OnObjectChanged(EVPStatusChangeType.IsRequired);
      }

      // Change compile status
      HardwareConfiguration?.SetIsCompileRequired(true, new List<int> { 2003 });
      return newCmp;
    }


    protected virtual bool CheckIfMaxParameterBytesExceeded(VPComponent newCmp)
    {
      return false;
    }

    /// <summary>
    /// Verschiebt eine Komponente in der Slotreihe und updated alle Elementreferenzen der virtuellen Devices
    /// </summary>
    /// <param name="component">Die zu verschiebene Komponente</param>
    /// <param name="toSlotNumber">Die Zielslotnummer</param>
    public virtual void MoveComponent(IVPComponent component, int toSlotNumber, int toRackNumber = 0)
    {
      int oldSlotNumber = component.SlotNumber;
      int oldRackNumber = component.RackNumber;
      var vpCmp = (VPComponent)component;

      component.SlotNumber = toSlotNumber;
      component.RackNumber = toRackNumber;
      vpCmp.SetObjectAsChanged();

      MoveVirtuellComponents();
      // The direction is forward when the target is later in rack/slot order. Equal positions
      // count as backward, which makes the move a no-op.
      MaintainSubItemsInvariant(SubItems.IndexOf(vpCmp), oldRackNumber < toRackNumber || (oldRackNumber == toRackNumber && oldSlotNumber < toSlotNumber));

      UpdateObservers(component, EVPObjectAction.ElementMoved, new VPComponentMovedEventArgs { OldSlotNumber = oldSlotNumber, NewSlotNumber = toSlotNumber, OldRackNumber = oldRackNumber, NewRackNumber = toRackNumber });
    }

    private void CompleteImStructur(VPComponent component, bool isRemoved = false)
    {
      if (!(component is VPComponentIm))
        return;

      if (!isRemoved)
      {
        // An IM placed in slot 3 of rack 0 gets a matching virtual IM added in slot 3 of rack 1.
        // automaticImComplete is false there so the added IM does not trigger the same expansion
        // again.
        if (component.SlotNumber == 3 && component.RackNumber == 0)
        {
          var virtualIm = VPBindingManager.Instance.CatalogManager.GetComponentTemplateByOrder("6ES7 361-3CA01-0AA0", VPCatalogItemFilterIds.Filter300);
          if (virtualIm != null)
          {
            AddComponent(virtualIm, 3, 1, false);
            CountOfLocalModuls = 11;
          }
        }
      }
      else
      {
        // After an expansion-rack IM is removed, the module count falls back to the default only
        // once every remaining component is on a single rack.
        if (component.RackNumber > 0)
        {
          var countRacks = Components.Select(item => item.RackNumber).Distinct().Count();
          if (countRacks == 1)
          {
            CountOfLocalModuls = DefaultCountOfLocalModuls;
          }
        }
      }
    }

    /// <summary>
    /// Bringt die Virtuellen an die jeweilige erste freie Stelle
    /// </summary>
    public virtual void MoveVirtuellComponents(int modulNumber = 3, int rackNumber = 0)
    {
      // Racks above 99 are virtual or interface racks, and no relocation is done for them.
      if (rackNumber > 99)
      {
        return;
      }

      var components = (from cmp in Components
                        where cmp is VPBusComponent && (cmp as VPBusComponent).IsVirtuellComponent
                        select cmp);

      IList<IVPComponent> virtualComponents = components as IList<IVPComponent> ?? components.ToList();
      if (!virtualComponents.Any())
        return;

      var startModulNumber = modulNumber;
      var startRackNumber = rackNumber;

      GetTwoFreeSlots(ref startModulNumber, ref startRackNumber);

      foreach (var cmp in virtualComponents.Cast<VPComponent>())
      {
        var orgSlotNumber = cmp.SlotNumber;
        var orgRackNumber = cmp.RackNumber;

        if (orgRackNumber != startRackNumber || orgSlotNumber != startModulNumber)
        {
          cmp.SlotNumber = startModulNumber;
          cmp.RackNumber = startRackNumber;
          cmp.SetObjectAsChanged();
          // The move direction tells MaintainSubItemsInvariant which way to bubble the item, so
          // that SubItems stays sorted by rack, then slot.
          MaintainSubItemsInvariant(SubItems.IndexOf(cmp), orgRackNumber < startRackNumber || (orgRackNumber == startRackNumber && orgSlotNumber < startModulNumber));
          UpdateObservers(cmp, EVPObjectAction.ElementMoved, new VPComponentMovedEventArgs { OldSlotNumber = orgSlotNumber, NewSlotNumber = cmp.SlotNumber, OldRackNumber = orgRackNumber, NewRackNumber = cmp.RackNumber });
        }

        // Each virtual component takes the next slot after the previous one. That is why
        // GetTwoFreeSlots looks for two adjacent free slots.
        startModulNumber++;
      }
    }

    /// <summary>
    /// Finds the first slot on the last real rack where two consecutive slots are free, starting
    /// from the given slot. Rack 100 is excluded from the rack count because it is the virtual
    /// rack. The result is returned through both ref parameters.
    /// </summary>
    private void GetTwoFreeSlots(ref int startSlotNumber, ref int startRackNumber)
    {
      // Ist einmal eine Baugruppe auf einem anderen Rack, werden wir immer vom letzen Rack aus suchen
      // !100, da 100 schon das Virtuelle Rack ist.

      var racksCount = Components.Where(cmp => cmp is VPBusComponent && !(cmp as VPBusComponent).IsVirtuellComponent && cmp.RackNumber != 100).Select(item => item.RackNumber).Distinct().Count();
      // Racks are assumed to be numbered densely from 0. With real components on racks 0 and 1,
      // the count is 2 and the search runs on rack 1.
      int newRackNumber = racksCount - 1;


      //bei der Schnittstelle, die mit steckplatz 0 und Rack 100 sein kann, soll der letze Steckplatz nicht erkannt werden!!!
      //Damit man auf diesen Rack später noch Slots eintragen kann (zB. Profibus im Stecplatz 3 nachträglich)
      if (startRackNumber == 100)
      {
        newRackNumber = startRackNumber;
      }


      var orderedComps = (from cmp in Components
                          where cmp is VPBusComponent && !(cmp as VPBusComponent).IsVirtuellComponent && cmp.RackNumber == newRackNumber
                          select cmp).ToList();

      // Max throws if no real component sits on the chosen rack. Callers reach this only when
      // virtual components exist.
      var maxSlotNumber = orderedComps.Max(cmp => cmp.SlotNumber);

      // Slots below 4 are lifted to 3. On the same rack the search then starts one slot later, so
      // the earliest candidate is slot 4.
      if (startSlotNumber < 4)
      {
        startSlotNumber = 3;
      }

      if (startRackNumber == newRackNumber && startRackNumber != 100)
      {
        startSlotNumber = startSlotNumber + 1;
      }
      else
      {
        startSlotNumber = maxSlotNumber;
      }

      startRackNumber = newRackNumber;

      // The upper bound is CountOfLocalModuls + 4. With the default of 11, slots up to 15 are
      // tried. If no pair is free, the start value computed above is kept.
      for (var nextSlot = startSlotNumber; nextSlot <= (this.CountOfLocalModuls + 4); nextSlot++)
      {
        if (orderedComps.All(cmp => cmp.SlotNumber != nextSlot) &&
            orderedComps.All(cmp => cmp.SlotNumber != nextSlot + 1))
        {
          startSlotNumber = nextSlot;
          break;
        }
      }
    }

    /// <summary>
    /// Verschiebt eine Komponente im Subitems, sodass das SubItems invariant beleieben
    /// </summary>
    /// <param name="startIndex">Der Startindex</param>
    /// <param name="forwardMove">Gibt die vertikale Verschieberichtung im Array an</param>
    private void MaintainSubItemsInvariant(int startIndex, bool forwardMove)
    {

      // vorwärts, Richtung Ende
      if (forwardMove)
      {
        for (var index = startIndex; index < SubItems.Count - 1; index++)
        {
          var left = SubItems[index] as VPComponent;

          if (left == null)
            continue;

          var right = SubItems[index + 1] as VPComponent;

          if (right == null)
            continue;

          if (left.RackNumber > right.RackNumber || (left.RackNumber == right.RackNumber && left.SlotNumber > right.SlotNumber))
          {
            // Moving the item one position forward keeps it at index + 1, so the next iteration
            // compares it again with its new right neighbour.
            SubItems.Move(index, index + 1);
          }
          else
          {
            break;
          }
        }
      }
      else
      {
        for (var index = startIndex; index > 0; index--)
        {
          var left = SubItems[index] as VPComponent;
          if (left == null)
            continue;

          var right = SubItems[index - 1] as VPComponent;
          if (right == null)
            continue;

          // The loop stops once the left item is not smaller than its predecessor, whether by rack
          // or by slot within the same rack.
          if (left.RackNumber >= right.RackNumber && (left.RackNumber != right.RackNumber || left.SlotNumber >= right.SlotNumber))
          {
            break;
          }

          SubItems.Move(index, index - 1);
        }
      }
    }

    #region RemoveComponent

    public virtual bool RemoveComponent(VPComponent component, bool automaticImComplete = true, bool withQuestion = true)
    {
      if (withQuestion)
      {
        if (!ConfirmRemoveComponent(component))
          return false;
      }

      // Variables are withdrawn and the item leaves SubItems before the virtual components are
      // repositioned. This frees its slot for them.
      RemoveVariables(component);
      component.RemoveCommandBinding(component);
      SubItems.Remove(component);

      if (automaticImComplete)
        CompleteImStructur(component, true);

      MoveVirtuellComponents();
      FireEventRemoveComponent(component);

      HardwareConfiguration?.RemoveComponent(component as IVPBusComponent);

      // wenn das Item vor Inkistenz im Projekt gelöscht wird, so wird nur der Status auf gelöscht gesetzt
      // --> verbindungen werden alle gelöscht, ItemData auf gelöscht gesetzt, wenn gespeichert wird, wird er aus der Datenbank gelöscht
      component.ItemData.Status = EVPItemStatus.Deleted;
      component.SetObjectAsDeleted();
      VPLoggingFunctions.Write(this, $"{VPSystemLanguageManager.Instance.GetText(5000046)} [{component.Caption}, {component.SlotNumber}]", VPLogCategory.ProjectLog);

      // When a bus master is removed, every remaining master's fieldbus configuration is
      // re-initialised.
      if (component is ICmpFieldbusMaster)
      {
        InitBussystems();
        (OwnerProject as IVPObject)?.OnObjectChanged(default(EVPStatusChangeType));
      }

      // Change compile status
      HardwareConfiguration?.SetIsCompileRequired(true, new List<int> { 2003 });

      return true;
    }

    public void RemoveVariables(VPItem item)
    {
      var variablesConf = item.SubItems.OfType<IElemVariables>().FirstOrDefault();
      variablesConf?.VariablesConfiguration?.RemoveFromS7Project();
      // Recurses through the whole sub-item tree, so nested variable definitions are withdrawn as
      // well.
      item.SubItems.ForEach(RemoveVariables);
    }


    /// <summary>
    /// Löst den Event zum Löschen der Komponente aus
    /// </summary>
    internal void FireEventRemoveComponent(object sender)
    {
      UpdateObservers(sender, EVPObjectAction.Deleted, EventArgs.Empty);
    }

    /// <summary>
    ///   Confirms the remove component.
    /// </summary>
    /// <param name = "component">The component.</param>
    /// <returns>
    ///   <c>true</c> if it Succeeds, <c>false</c> if it fails.
    /// </returns>
    protected static bool ConfirmRemoveComponent(VPComponent component)
    {

      var caption = VPSystemLanguageManager.Instance.GetText(5000040, "@Baugruppe löschen..");
      var title = string.Format(VPSystemLanguageManager.Instance.GetText(5000041, "@Möchten Sie die Baugruppe {0} löschen?"), component.TreeCaption);
      var message = VPSystemLanguageManager.Instance.GetText(5000042,"@Achtung! - Wenn Sie mit Ja bestätigen wird die Baugruppe persistent aus dem Projekt entfernt.");
      var icon = "/Pelnolia.Icons;component/Basic/Help_128.png";
      if (component is VPComponentIm && component.ModulShortInfo.StartsWith("IM 361"))
      {
        caption = VPSystemLanguageManager.Instance.GetText(5000043, "@Baugruppenträger löschen..");
        title = VPSystemLanguageManager.Instance.GetText(5000044, "@Möchten Sie den Baugruppenträger löschen?");
        message = VPSystemLanguageManager.Instance.GetText(5000045,"@Achtung! - Wenn Sie mit Ja bestätigen wird der Baugruppenträger persistent aus dem Projekt entfernt.");
      }

      return VPDialogProviderFactory.ShowUserRequestDialog(caption, title, message, null, EVPMessageButtons.YesNo, icon) == EVPDialogButtonTypes.YesButton;
    }

    #endregion

    /// <summary>
    ///   Pastes the component.
    /// </summary>
    /// <param name = "rack">The rack.</param>
    /// <param name = "slot">The slot.</param>
    /// <returns>true if it Succeeds, false if it fails.</returns>
    public virtual bool PasteComponent(int rack, int slot)
    {
      if (VPBindingManager.Instance.ModelViewManager.HasCopyItem == false)
      {
        return false;
      }

      return true;
    }

    #endregion Components

    #region Exchange

    /// <summary>
    /// Übernimmt die Daten des Gerätes und seiner Komponenten in das Datenobjekt und prüft diese.
    /// </summary>
    /// <returns>true, wenn der Datenabgleich erfolgreich war</returns>
    protected virtual bool ExchangeData()
    {
      // The whole exchange runs through the background dispatcher and returns its result. A device
      // already marked deleted reports success without writing anything.
      return VPApplicationDispatcherContainer.BackgroundFunc<bool>(() =>
      {
        if (ItemData.Status == EVPItemStatus.Deleted)
          return true;

        // Header fields such as user, time, comment and filters are only written while the item
        // info view is busy.
        if (ItemUI.IsItemInfo && ItemUI.ItemInfo.IsBusy)
        {
          ItemData.Data.SetValue("sort", "elementary");
          if (ItemOwner != null)
            ItemData.Data.SetValue("ownerid", ItemOwner.ItemData.DataGuid);

          var user = VPBindingManager.Instance.UserManagement.CurrentUser != null ? VPBindingManager.Instance.UserManagement.CurrentUser.Name : Environment.UserName;
          ItemData.Definitions.SetValue("modificationUser", "value", user);
          ItemData.Definitions.SetValue("modificationtime", "value", VPDataConvertFunction.GetUtcTimeStamp(DateTime.Now));
          ItemData.Configurations.Comment = Comment;
          SaveComponentFilters();
        }

        // Any reports the first failing component, so the remaining components are not exchanged
        // after a failure.
        if (Components.Where(comp => comp != null).Any(comp => !VPApplicationDispatcherContainer.BackgroundFunc<bool>(((IVPExchangeable)comp).Exchange)))
        {
          VPLoggingFunctions.Write(this, "Exchanging any component data of device " + Name + " is failed", VPLogCategory.ProjectLog);
          return false;
        }

        if (!ItemData.Validate(Components.Cast<VPComponent>()))
        {
          VPLoggingFunctions.Write(this, "Validate of device " + Name + " is failed", VPLogCategory.ProjectLog);
          return false;
        }

        return true;
      });
    }

    bool IVPExchangeable.Exchange()
    {
      return ExchangeData();
    }

    #endregion Exchange

    #region ComponentFilter

    private void LoadComponentFilters()
    {
      // Filters are stored as a componentIds element holding componentId children. Each value must
      // parse as a Guid, otherwise the constructor throws.
      var element = ItemData.Configurations.GetXmlValue("catalogComponentFilterId", "x_value");
      if (element != null)
      {
        var components = element.XPathSelectElements("componentId");
        ComponentFilter = components.Select(guid => new Guid(guid.Value)).ToArray();
      }
    }

    private void SaveComponentFilters()
    {
      // A null filter is never written, so a device without filters keeps whatever value is
      // already stored.
      if (ComponentFilter != null)
      {
        var element = new XElement("componentIds");
        foreach (var id in ComponentFilter)
        {
          element.Add(new XElement("componentId", id.ToString()));
        }
        ItemData.Configurations.SetValue("catalogComponentFilterId", "x_value", element);
      }
    }

    #endregion ComponentFilter

    #region IDataErrorInfo Members

    string IDataErrorInfo.Error
    {
      get { return Error; }
    }

    /**
   * Explicit Implmentation. This property is not directly exposed by the object.
   * 
   * This property is available if the object is accessed via one of the interfaces. 
   * Property's explicit implementations will delegate to (how a nice phrase) this 
   * protected pattern.
   */
    protected string Error
    {
      get { return null; }
    }

    string IDataErrorInfo.this[string propertyName]
    {
      get { return this[propertyName]; }
    }

    /**
     * Explicit Implmentation. This property is not directly exposed by the object.
     * 
     * This property is available if the object is accessed via one of the interfaces. 
     * Property's explicit implementations will delegate to (how a nice phrase) this 
     * protected pattern.
     */
    protected string this[string propertyName]
    {
      get { return GetValidationError(propertyName); }
    }

    /**
     * Get a list of strings that you should validate
     */
    private static readonly string[] ValidatedProperties =
    {
            "Name",
        };


    /// <summary>
    ///   Gets the validation error.
    /// </summary>
    /// <param name = "propertyName">Name of the property.</param>
    /// <returns></returns>
    private string GetValidationError(string propertyName)
    {
      if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
        return null;

      string error = null;

      if (propertyName == "Name")
      {
        if (IsStringMissing(Name))
        {
          error = VPSystemLanguageManager.Instance.GetText(5000085);
          // A missing or duplicate name is replaced with the project's free device name as a side
          // effect of validation. The error text is still returned for that call.
          ItemData.Configurations.Name = OwnerProject.FreeDeviceName;
          return error;
        }
        else if (OwnerProject.Devices.Any(dvc => dvc.Name == Name && !ReferenceEquals(dvc, this)))
        {
          error = VPSystemLanguageManager.Instance.GetText(5000086);
          // The name is replaced here too, but error is not returned at once. It falls through to
          // the final return.
          ItemData.Configurations.Name = OwnerProject.FreeDeviceName;
        }
      }

      return error;
    }

    /// <summary>
    ///   Determines whether the specified value is empty.
    /// </summary>
    /// <param name = "value">The value.</param>
    /// <returns>
    ///   <c>true</c> if the specified value is empty; otherwise, <c>false</c>.
    /// </returns>
    private static bool IsStringMissing(string value)
    {
      return (value == null ||
              value.Trim() == String.Empty);
    }

    #endregion IDataErrorInfo Members
    
    #region Observer Pattern


    /// <summary> Subscribe a class to the IObservable interface to observe the current objects state (Attention: Only the root item provides event fireing). </summary>
    /// <param name="observer"></param>
    /// <returns></returns>
    public IDisposable Subscribe(IObserver<Tuple<object, EVPObjectAction, EventArgs>> observer)
    {
      // Check whether observer is already registered. If not, add it
      if (!_observers.Contains(observer))
      {
        _observers.Add(observer);
      }
      return new VPSystemObserverUnsubscriber<Tuple<object, EVPObjectAction, EventArgs>>(_observers, observer);
    }

    /// <summary> Inform all observers with action specific private fire methods </summary>
    /// <param name="affectedItem"></param>
    /// <param name="itemStatus">Status of the accoured Objectchange</param>
    /// <param name="eventArg">for passing the changed item or container of changes, etc</param>
    protected void UpdateObservers(object affectedItem, EVPObjectAction itemStatus, EventArgs eventArg)
    {
      _observers.ForEach(item => item.OnNext(new Tuple<object, EVPObjectAction, EventArgs>(affectedItem, itemStatus, eventArg)));
    }

    #endregion Observer Pattern

    #region GUI Commands

    /// <summary>
    /// Sends IsChanged to the device and its items, which queues their consistency checks.
    /// </summary>
    public void PerformConsistencyCheckAsync()
    {
      SendMessageToAllSubItems(EVPMessageId.IsChanged);
    }

    public override void SendMessageToAllSubItems(uint messageId)
    {
      // AddedToProject and IsChanged register and start the consistency engine before the message is
      // passed on to the sub-items.
      if (messageId == EVPMessageId.AddedToProject || messageId == EVPMessageId.IsChanged)
      {
        VPBindingManager.Instance.ConsistencyManager.Register(ConsistencyEngine);
        ConsistencyEngine.StartEngine();
      }


      base.SendMessageToAllSubItems(messageId);
    }


    #endregion
  }
}
