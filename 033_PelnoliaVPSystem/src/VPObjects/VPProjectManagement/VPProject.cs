/*
 * Models a project that holds devices, a document folder and an HMI library as sub-items. It
 * coordinates adding, removing, moving, initializing, exchanging and compiling those sub-items,
 * and drives progress dialogs, status messages and project-tree updates along the way. A device is
 * added in two steps: CreateDevice clones and initializes it, then AppendDevice names it, attaches
 * it to a fieldbus master or HMI connection and puts it in SubItems. RemoveDevice detaches a
 * device's links before dropping it. Init, Compile and the compile phases run their work on
 * background tasks and block on a VPWaitFor signal with a 30-minute limit. Batch operations stop
 * the consistency engines and restart them in finally blocks, and a nested creator lets the item
 * factory build projects.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelnolia.VPSystem.Security;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.UserManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPManagement.ProjectManagement;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPConnections;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPDocument;
using Pelnolia.VPSystem.VPObjects.VPDocument.HwConfig;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPElements.Hmi;
using Pelnolia.VPSystem.VPObjects.VPElements.HwConfig;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPObjects.VPModuls.Hmi.Base;
using Pelnolia.VPSystem.VPTypes.Constants;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Extension;

#endregion

namespace Pelnolia.VPSystem.VPObjects.VPProjectManagement
{
    /// <summary>
    /// Project root item. Sub-items are the document folder, the HMI library and devices; the typed
    /// properties below filter SubItems by interface or class, so they reflect the current SubItems
    /// content on every read.
    /// </summary>
    public class VPProject :
        VPItem,
        IVPItemUIOwner,
        IVPProject,
        IVPCompileable,
        IVPExchangeable,
        IVPTreeItemExtension,
        IVPCommandExecuter,
        IVPTreeItemRename,
        IVPMultiThreaded
    {
        /// <summary>
        /// Registers the creators for the document folder, the S7 text document and the HMI library
        /// before the project creator, so the factory can build those sub-items when a project's
        /// data is loaded. Only the project creator's registration result is returned; the results
        /// of the other three calls are ignored.
        /// </summary>
        public static bool RegisterCreator()
        {
            VPDocumentFolder.RegisterCreator();
            VPS7TextDocument.RegisterCreator();
            VPHmiLibrary.RegisterCreator();
            return VPItemFactory.Instance.RegisterCreator(new VPProjectCreator());
        }

        #region Member

        /// <summary>
        /// Backing field of ActiveDevice; null means no device is active. The setter keeps the
        /// IsActive flag of the old and new device in step with this field.
        /// </summary>
        private IVPDevice _activeDevice;
        private string _comment;
        private string _lastModificator;
        private DateTime _creationTime;
        private DateTime _lastModificationTime;
        /// <summary>
        /// Set to false after a save, which also broadcasts IsSaved to all sub-items. Compile
        /// always sets it back to true.
        /// </summary>
        private bool _hasChanges;
        private bool _isCompileSuccess;
        /// <summary>
        /// Backing field only; the effective value also depends on IsObjectNotificationForce, see
        /// the property below.
        /// </summary>
        private bool _isObjectChangeNotificationSuspended;
        private IVPProjectConnectionManager _connectionManager;

        /// <summary>
        /// Command identifiers compared against command.Identifier.Name in CanExecuteCommand and
        /// ExecuteCommand. They are exposed through the *CmdName properties so callers can match
        /// them without literals.
        /// </summary>
        private const string AddConnectionCmd = "addConnection";
        private const string DeleteConnectionCmd = "deleteConnection";
        private const string EditConnectionCmd = "editConnection";
        private const string ShowS7ConnDiagnosisCmd = "showS7ConnDiagnosis";

        #endregion Member

        #region Properties

        #region IVPTreeItemUI implementation

        /// <summary>
        /// Suspension is reported only while notifications are not forced. With
        /// IsObjectNotificationForce set, the getter returns false even if the field is true.
        /// </summary>
        public override bool IsObjectChangeNotificationSuspended
        {
            get { return !IsObjectNotificationForce && _isObjectChangeNotificationSuspended; }
            protected set { _isObjectChangeNotificationSuspended = value; }
        }

        public IVPItemUI ItemUI { get; set; }

        #endregion IVPTreeItemUI implementation

        #region IVPProject implementation

        /// <summary>
        /// First sub-item that implements IVPDocumentOwner, or null when the project has none.
        /// ExchangeData skips the document exchange in the null case.
        /// </summary>
        public IVPDocumentOwner DocumentFolderRoot
        {
            get { return SubItems.OfType<IVPDocumentOwner>().FirstOrDefault(); }
        }

        /// <summary>
        /// Only sub-items whose runtime type is VPDevice count as devices. The Select is an
        /// identity projection, and the sequence is re-evaluated on each enumeration.
        /// </summary>
        public IEnumerable<IVPDevice> Devices
        {
            get
            {
                return SubItems
                    .OfType<VPDevice>()
                    .Select(item => item);
            }
        }

        /// <summary>
        /// Devices that report a CPU component. The cast is valid because Devices yields only
        /// VPDevice instances.
        /// </summary>
        public IEnumerable<IVPDevice> CpuDevices
        {
            get
            {
                return Devices
                    .Cast<VPDevice>()
                    .Where(device => device.HasCpuComponent);
            }
        }

        public IEnumerable<IVPDevice> FieldbusMasterDevices
        {
            get
            {
                return Devices
                    .Cast<VPDevice>()
                    .Where((device) => device.HasMasterComponent);
            }
        }

        public IEnumerable<IVPDevice> FieldbusSlaveDevices
        {
            get
            {
                return
                    Devices
                        .Cast<VPDevice>()
                        .Where((device) => device.HasSlaveComponent);
            }
        }

        public IVPHmiLibrary HmiLibrary
        {
            get { return SubItems.OfType<IVPHmiLibrary>().FirstOrDefault(); }
        }

        public IVPProjectSolution OwnerProjectSolution
        {
            get { return ItemOwner as IVPProjectSolution; }
        }

        /// <summary>
        /// Changes the active device, flips the IsActive flags, raises the dynamic event registered
        /// under the key below with the old and new device, refreshes dependent commands and raises
        /// PropertyChanged.
        /// </summary>
        public IVPDevice ActiveDevice
        {
            get { return _activeDevice; }
            set
            {
                // Returns without change when the value equals the current device. It also returns
                // when a device is already active and the new value is a non-null device that is
                // not IVPActiveableDevice. Example: with A active, assigning a plain device B is
                // ignored, while assigning null clears A. With nothing active, any device is
                // accepted.
                if (_activeDevice != null && !(value is IVPActiveableDevice) && value != null ||
                    _activeDevice == value)
                    return;

                if (_activeDevice != null)
                    _activeDevice.IsActive = false;

                // Fired after the old device is deactivated but before the field changes, so
                // handlers still receive the previous device as the old value.
                VPDynamicEventManager.Instance.InvokeHandler(
                    VPBindingManager.Instance,
                    "{d96b7e3e-bde9-4fe6-9fe1-d24c030d6fac}",
                    _activeDevice,
                    value);

                _activeDevice = value;

                if (_activeDevice != null)
                    _activeDevice.IsActive = true;

                // Rebinds the activeModuleCommunication command to the new device before
                // PropertyChanged is raised.
                UpdateCommands();
                OnPropertyChanged("ActiveDevice");
            }
        }

        /// <summary>
        /// Returns the first unused name of the form PLC_01, PLC_02 and so on. From 100 upward the
        /// two-digit format just widens, giving PLC_100. CheckName decides whether a name is
        /// unused. The bare "PLC" is reached only if every index up to int.MaxValue is taken.
        /// </summary>
        public string FreePlcName
        {
            get
            {
                for (int index = 0; index < int.MaxValue; index++)
                {
                    var message = string.Format("PLC_{0:00}", index + 1);
                    if (CheckName(message))
                        return message;
                }

                return "PLC";
            }
        }

        /// <summary>
        /// Same search as FreePlcName with the HMI_ prefix. Example: if HMI_01 exists and HMI_02
        /// does not, HMI_02 is returned.
        /// </summary>
        public string FreeHMIName
        {
            get
            {
                for (int i = 0; i < int.MaxValue; i++)
                {
                    var message = string.Format("HMI_{0:00}", i + 1);
                    if (CheckName(message))
                        return message;
                }

                return "HMI";
            }
        }

        /// <summary>
        /// Fallback name for devices that are neither CPU nor HMI devices; AppendDevice uses it
        /// when neither a name nor a master default name is available.
        /// </summary>
        public string FreeDeviceName
        {
            get
            {
                for (int i = 0; i < int.MaxValue; i++)
                {
                    var name = string.Format("Device_{0:00}", i + 1);

                    if (CheckName(name))
                        return name;
                }

                return "Device";
            }
        }

        /// <summary>
        /// Assigning a manager immediately resolves its remote nodes, then raises a Change object
        /// event so dependents refresh.
        /// </summary>
        public IVPProjectConnectionManager ConnectionManager
        {
            get { return _connectionManager; }
            set
            {
                _connectionManager = value;
                _connectionManager.ResolveRemoteNodes();
                OnObjectChanged(EVPStatusChangeType.Change);
            }
        }

        public IVPUser Author { get; set; }
        public string Comment
        {
            get { return _comment; }
            set
            {
                _comment = value;
                OnPropertyChanged("Comment");
            }
        }

        /// <summary>
        /// Text view of Author. Reading it gives the author's name or an empty string. Setting it
        /// resolves the name through user management, and the resulting Author may depend on
        /// whether that user exists.
        /// </summary>
        public string Creator
        {
            get { return Author == null ? string.Empty : Author.Name; }
            set
            {
                Author = VPBindingManager.Instance.UserManagement.GetUser(value);
                OnPropertyChanged("Creator");
            }
        }

        public string LastModificator
        {
            get { return _lastModificator; }
            set
            {
                _lastModificator = value;
                OnPropertyChanged("LastModificator");
            }
        }

        /// <summary>
        /// Year 1 marks an unset DateTime (its default value). The first read then stamps the
        /// current local time into the field, so an unset creation time becomes the time of the
        /// first read.
        /// </summary>
        public DateTime CreationTime
        {
            get
            {
                if (_creationTime.Year == 1)
                    _creationTime = DateTime.Now;

                return _creationTime;
            }
            set
            {
                _creationTime = value;
                OnPropertyChanged("CreationTime");
            }
        }

        public DateTime LastModificationTime
        {
            get { return _lastModificationTime; }
            set
            {
                _lastModificationTime = value;
                OnPropertyChanged("LastModificationTime");
            }
        }

        public bool HasChanges
        {
            get { return _hasChanges; }
            set
            {
                _hasChanges = value;

                // Only clearing the flag notifies sub-items, with IsSaved. Setting it to true
                // sends nothing to sub-items, but PropertyChanged is raised in both cases.
                if (!_hasChanges)
                {
                    SendMessageToAllSubItems(EVPMessageId.IsSaved);
                }

                OnPropertyChanged("HasChanges");
            }
        }

        public IVPExternalDownloadObjectProvider ExternalDownloadObjectProvider { get; set; }

        public IVPExternalCompilerProvider ExternalCompilerProvider { get; set; }

        public IVPExternalSaveProvider ExternalSaveProvider { get; set; }

        #endregion IVPProject implementation

        #region IVPTreeItemExtension Members

        public string TreeCaption
        {
            get { return ItemData.Configurations.Name; }
        }

        /// <summary>
        /// Yields tree-placed commands of the UI owner first, then the visible item-tree nodes of
        /// sub-items. Nothing is yielded while ItemUI is null.
        /// </summary>
        public IEnumerable<object> TreeItems
        {
            get
            {
                if (ItemUI != null)
                {
                    var commander = ItemUI.ItemUIOwner as IVPCommandExecuter;

                    if (commander != null)
                    {
                        foreach (var command in commander.Commands.Where(command => command.UiPlacement.IsTree))
                        {
                            yield return command;
                        }
                    }

                    foreach (var item in SubItems)
                    {
                        // Decentral devices are skipped, so they do not appear directly under the
                        // project node.
                        var dezentralDevice = item as IVPDevice;
                        if (dezentralDevice != null && dezentralDevice.IsDezentralComponent)
                            continue;

                        var uiItem = item as IVPItemUIOwner;
                        // A sub-item appears only if it has a UI, is shown as a tree item, and its
                        // tree node is currently visible.
                        if (uiItem == null || uiItem.ItemUI == null || !uiItem.ItemUI.IsItemTree || !uiItem.ItemUI.ItemTree.IsVisible)
                            continue;
                        yield return uiItem.ItemUI.ItemTree;
                    }
                }
            }
        }

        /// <summary>
        /// Always null; the project exposes no business items to the tree.
        /// </summary>
        public IEnumerable<VPObject> TreeBusinessItems
        {
            get { return null; }
        }

        #endregion IVPTreeItemExtension Members

        public string ShowS7ConnDiagnosisCmdName
        {
            get { return ShowS7ConnDiagnosisCmd; }
        }

        public string AddConnectionCmdName
        {
            get { return AddConnectionCmd; }
        }

        public string DeleteConnectionCmdName
        {
            get { return DeleteConnectionCmd; }
        }

        public string EditConnectionCmdName
        {
            get { return EditConnectionCmd; }
        }

        #endregion Properties

        #region Con- & Destructors

        /// <summary>
        /// Private; instances are created only through VPProjectCreator, which the item factory
        /// calls.
        /// </summary>
        private VPProject(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
            Initialize();
        }

        /// <summary>
        /// Builds the tree UI, registers commands and fills in a missing author while change
        /// notifications are suspended. Setup steps therefore raise no object-change notifications,
        /// and the finally block always lifts the suspension, even if a step throws.
        /// </summary>
        private void Initialize()
        {
            try
            {
                IsObjectChangeNotificationSuspended = true;
                ItemUI = new VPItemUI(this)
                {
                    IsItemTree = true,
                    ExpandedImageSource = "/Pelnolia.Icons;component/Basic/Project_16.png",
                    ImageSource = "/Pelnolia.Icons;component/Basic/Project_16.png",
                    ItemTree =
                    {
                        HelpTopic = "s7s.Project"
                    }
                };

                VPBindingManager.Instance.ModelViewManager.CommandManager.RegisterCommands(this, null);

                // A project loaded with an author keeps it. Only a project without one gets the
                // current user, and that user's name is written back through Creator into the
                // configuration.
                if (string.IsNullOrEmpty(ItemData.Configurations.Autor))
                {
                    Author = VPBindingManager.Instance.UserManagement.CurrentUser;
                    ItemData.Configurations.Autor = Creator;
                }
            }
            finally
            {
                IsObjectChangeNotificationSuspended = false;
            }
        }

        #endregion Con- & Destructors

        #region internal Methods

        /// <summary>
        /// Shows a status-bar message and pumps pending UI events so the message appears during
        /// long synchronous work. It does nothing when no ModelViewManager exists, and it swallows
        /// any exception, so callers never fail because of status output.
        /// </summary>
        public static void NotificateStatusMessage(string message, EVPErrorTypes type = EVPErrorTypes.Information)
        {
            if (VPBindingManager.Instance.ModelViewManager == null)
                return;

            try
            {
                VPBindingManager.Instance.ModelViewManager.ProjectManager.MessageNotification(message, type);
                VPBackgroundThreadingDispatcher.DoEvents();
            }
            catch
            {
            }
        }

        public override bool TestAddItem(IVPItemDataObject data)
        {
            return TestAddItem(data, null);
        }

        /// <summary>
        /// Decides whether data may be added as a device. Only item class "device" qualifies.
        /// Without a master element, only cpuDevice and hmiDevice categories are accepted. With a
        /// master element, the decision moves entirely to the master: a fieldbus master tests
        /// non-HMI slaves, a CP Ethernet element accepts HMI devices, and every other combination
        /// is rejected.
        /// </summary>
        public bool TestAddItem(IVPItemDataObject data, IVPElement masterElement)
        {
            var result = false;
            if (data == null)
                return false;

            if (data.ItemClass.Value != "device")
                return false;

            if (data.ItemCategory.Value == "cpuDevice" || data.ItemCategory.Value == "hmiDevice")
                result = true;

            if (masterElement != null)
            {
                // Resets the category result, because under a master element the master alone
                // decides; a CPU device is not accepted just for being a CPU.
                result = false;
                var masterTest = masterElement as IVPIElemFieldbusMaster;
                if (masterTest != null && data.ItemCategory.Value != "hmiDevice")
                {
                    result = masterTest.FieldbusConfiguration.TestAddSlave(data);;
                }
                else if (masterElement is IVPElementCpEthernet && data.ItemCategory.Value == "hmiDevice")
                {
                    result = true;
                }
            }

            return result;
        }

        public override IVPItem AddItem(IVPItemDataObject data)
        {
            return AddItem(data, null);
        }

        /// <summary>
        /// Wraps the batch overload with a single element and returns its first slot. That slot is
        /// null when the batch aborted or the append failed.
        /// </summary>
        public override IVPItem AddItem(IVPItemDataObject data, string name)
        {
            var result = AddItem(new[] {data}, name);
            if (result != null && result.Any())
            {
                return result[0];
            }

            return null;
        }

        /// <summary>
        /// When no name is given under a fieldbus master, the master's default slave name is used
        /// before delegating to the batch overload.
        /// </summary>
        public IVPItem AddItem(IVPItemDataObject data, string name, IVPElement masterElement)
        {
            if (string.IsNullOrEmpty(name))
            {
                var master = masterElement as IVPIElemFieldbusMaster;
                if (master != null)
                {
                    name = master.GetSlaveDefaultName();
                }
            }

            var result = AddItem(new[] { data }, name, masterElement);
            if (result != null && result.Any())
            {
                return result[0];
            }

            return null;
        }

        /// <summary>
        /// Adds several devices in one pass and returns an array parallel to dataObjects. Failed
        /// appends leave null slots, and null is returned when a data object is null or a device
        /// cannot be created. Consistency engines and command notifications are paused for the
        /// whole pass and restored in finally.
        /// </summary>
        public IVPItem[] AddItem(IVPItemDataObject[] dataObjects, string name, IVPElement masterElement = null, int index = -1)
        {
            // Devices appended so far. The finally block sends them AddedToProject and IsChanged
            // even when the loop returns early.
            List<IVPMessages> elements = new List<IVPMessages>();

            try
            {
                VPBindingManager.Instance.ConsistencyManager.StopEngines();
                VPBindingManager.Instance.ModelViewManager.CommandManager.IsCommandNotificationSuspended = true;
                var items = new IVPItem[dataObjects.Length];

                NotificateStatusMessage(VPSystemLanguageManager.Instance.GetText(5000047), EVPErrorTypes.Information);

                var itemNumber = 0;
                // For batches, a trailing _number in the name becomes the start index for
                // generated names. "Slave_5" gives base "Slave" and start 5; "IO_Dev_2" gives base
                // "IO_Dev" and start 2. Any other number of parts, or a single data object, leaves
                // the name unchanged and the counter at 0.
                if ((!string.IsNullOrEmpty(name)) && (dataObjects.Length > 1))
                {
                    var nameParts = name.Split('_');
                    if (nameParts.Length == 2)
                    {
                        name = nameParts[0];
                        int.TryParse(nameParts[1], out itemNumber);
                    }
                    else if (nameParts.Length == 3)
                    {
                        name = nameParts[0] + '_' + nameParts[1];
                        int.TryParse(nameParts[2], out itemNumber);
                    }
                }

                ShowProgress(VPSystemLanguageManager.Instance.GetText(5000053));

                for (int i = 0; i < dataObjects.Length; i++)
                {
                    var dataObject = dataObjects[i];
                    // A null entry aborts the whole batch and returns null. Devices already
                    // appended stay in the project and still get the finally notifications.
                    if (dataObject == null)
                    {
                        VPLoggingFunctions.Debug(this, VPSystemLanguageManager.Instance.GetText(5000048));
                        NotificateStatusMessage(VPSystemLanguageManager.Instance.GetText(5000049), EVPErrorTypes.Error);
                        return null;
                    }

                    // Start time of this device. The logged values are elapsed ticks divided by
                    // 10000, which is milliseconds because a tick is 100 ns.
                    var info = DateTime.Now;
                    VPLoggingFunctions.Debug(this, string.Format(VPSystemLanguageManager.Instance.GetText(5000052), ((DateTime.Now.Ticks - info.Ticks) / 10000)));
                    var device = CreateDevice(dataObject);

                    if (device == null)
                    {
                        HideProgress();
                        return null;
                    }

                    VPDialogProviderFactory.DoProgressRefresh();

                    VPLoggingFunctions.Debug(this, string.Format(VPSystemLanguageManager.Instance.GetText(5000055), new object[] { VPSystemLanguageManager.Instance.GetText(5000056) + " [" + device.TreeCaption + "]", device.Name, device.ItemData.Definitions.GetValue("catalog_id", "value"), ((DateTime.Now.Ticks - info.Ticks) / 10000) }));

                    // Flags the device as being added; AppendDevice clears the flag once naming
                    // and data setup are done.
                    device.IsStateOnAddToProject = true;
                    // Chooses the name. With a start number, names are base_start+i padded to
                    // three digits: base "Slave", start 5 and i 2 give "Slave_007". Without a
                    // number, the first device takes the name as given, and later devices under a
                    // fieldbus master ask the master for a fresh default name. Otherwise every
                    // device gets the same name.
                    var defaultName = itemNumber != 0
                        ? string.Format("{0}_{1:000}", name, itemNumber + i)
                        : (i > 0 && masterElement is IVPIElemFieldbusMaster) ? ((IVPIElemFieldbusMaster) masterElement).GetSlaveDefaultName() : name;

                    try
                    {
                        // A rejected append shows an error and disposes the device, so no
                        // half-attached device remains. Its slot in items stays null.
                        if (!AppendDevice(device, masterElement, defaultName, index))
                        {
                            new VPSystemException(this, "::AppendDevice", string.Format(VPSystemLanguageManager.Instance.GetText(5000049), device.ItemData.Definitions.GetValue("templ_name"))).ShowError();
                            device.Dispose();
                        }
                        else
                        {
                            VPLoggingFunctions.Debug(this, string.Format(VPSystemLanguageManager.Instance.GetText(5000055), new object[] { VPSystemLanguageManager.Instance.GetText(5000056) + " [" + device.TreeCaption + "]", device.Name, device.ItemData.Definitions.GetValue("catalog_id", "value"), ((DateTime.Now.Ticks - info.Ticks) / 10000) }));
                            VPLoggingFunctions.Write(this, VPSystemLanguageManager.Instance.GetText(5000056) + " [" + device.Name + "] [" + device.TreeCaption + "]", VPLogCategory.ProjectLog);

                            VPDialogProviderFactory.DoProgressRefresh();
                            items[i] = device;
                            elements.Add(device);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception for one device is shown and the loop goes on with the next
                        // one. The exception message is used as a format string with the template
                        // name as argument.
                        new VPSystemException(this, "::AppendDevice", string.Format(ex.Message, device.ItemData.Definitions.GetValue("templ_name"))).ShowError();
                    }
                }

                return items;
            }
            finally
            {
                // AddedToProject is sent while command notifications are still suspended.
                // IsChanged follows after they are re-enabled, so command state refreshes once the
                // devices are fully announced.
                elements.ForEach(item => item.SendMessageToAllSubItems(EVPMessageId.AddedToProject));

                VPBindingManager.Instance.ModelViewManager.CommandManager.IsCommandNotificationSuspended = false;
                elements.ForEach(item => item.SendMessageToAllSubItems(EVPMessageId.IsChanged));

                VPBindingManager.Instance.ConsistencyManager.StartEngines();
                HideProgress();
            }
        }

        /// <summary>
        /// Fügt ein Gerät asynchron über den UI-Dispatcher hinzu und aktualisiert die Projektbaum-UI
        /// </summary>
        /// <param name="dataObject"></param>
        public void AddItemAndUpdateUiAsync(IVPItemDataObject dataObject)
        {
            // Queued on the WPF dispatcher, so the method returns before the device is added. The
            // UI refresh runs after AddItem on the dispatcher thread.
            System.Windows.Application.Current.Dispatcher?.BeginInvoke(new System.Action(() =>
            {
                AddItem(dataObject);
                UpdateUserInterface();
            }));
        }

        /// <summary>
        /// Names the device, stamps author, creation time and owner id, marks it new, optionally
        /// attaches it as a fieldbus slave or links an HMI to a CPU, and adds it to SubItems only
        /// on success. A device appended while nothing is active becomes the active device at once.
        /// </summary>
        public bool AppendDevice(VPDevice device, IVPElement masterElement = null, string name = null, int index = -1)
        {
            var result = true;

            if (ActiveDevice == null)
            {
                ActiveDevice = device;
            }

            // Name precedence: an explicit name, then the device's existing name, then a generated
            // one. CPU devices get PLC_nn and HMI devices get HMI_nn; other devices get the
            // master's slave default name, or Device_nn without a master.
            if (!string.IsNullOrEmpty(name))
            {
                device.ItemData.Configurations.Name = name;
            }
            else if (string.IsNullOrEmpty(device.Name))
            {
                if (device.HasCpuComponent)
                {
                    device.ItemData.Configurations.Name = FreePlcName;
                }
                else if (device.ItemData.ItemCategory.Value == "hmiDevice")
                {
                    device.ItemData.Configurations.Name = FreeHMIName;
                }
                else
                {
                    if (masterElement != null)
                    {
                        name = ((IVPIElemFieldbusMaster)masterElement).GetSlaveDefaultName();
                    }

                    device.ItemData.Configurations.Name = !string.IsNullOrEmpty(name)
                        ? name
                        : FreeDeviceName;
                }
            }

            // The author is the logged-in application user if there is one, otherwise the
            // operating-system account name.
            var user = VPBindingManager.Instance.UserManagement.CurrentUser != null
                ? VPBindingManager.Instance.UserManagement.CurrentUser.Name
                : Environment.UserName;
            device.ItemData.Configurations.Autor = user;
            device.ItemData.Definitions.SetValue("creationtime", "value", VPDataConvertFunction.GetUtcTimeStamp(DateTime.Now));
            device.ItemData.Data.SetValue("ownerid", ItemData.DataGuid);

            if (VPDialogProviderFactory.IsProgressActive)
            {
                VPDialogProviderFactory.DoProgressRefresh();
            }

            // Marks the device new and the project changed, so both are picked up as modified.
            device.SetObjectAsNew(true);
            this.SetObjectAsChanged();
            device.IsStateOnAddToProject = false;

            if (VPDialogProviderFactory.IsProgressActive)
            {
                VPDialogProviderFactory.DoProgressRefresh();
            }

            var fieldbusMaster = masterElement as IVPIElemFieldbusMaster;

            if (fieldbusMaster != null)
            {
                // Looks for a CP-mode switch element matching the master's fieldbus type, so a CP
                // that can act as master or slave is switched into slave mode before it is
                // attached.
                var switchElement =
                    device.HardwareConfiguration?.ConfigurationElements.OfType<IVPSwitchCpModeElement>()
                        .FirstOrDefault(e => e.FieldbusType == fieldbusMaster.FieldbusConfiguration.FieldbusType);

                bool? isBusSlave = switchElement?.Switch(EVPCpMode.BusSlave);

                // Only an explicit false from the switch aborts. A null result, meaning no
                // matching switch element, lets the attach go on.
                if (false == isBusSlave)
                {
                    return false;
                }

                // An index of -1 appends at the end of the master's slave list; any other index
                // inserts at that position.
                result = index != -1 ? fieldbusMaster.FieldbusConfiguration.AddSlave(device, index) : fieldbusMaster.FieldbusConfiguration.AddSlave(device);

                if (result)
                {
                    // After attaching, the address manager and the bus variable configurations are
                    // initialized so the slave's addresses fit the master.
                    device.InitAdressManager();

                    InitializeFieldbusSlavesVariablesConfiguration(device);
                    if (masterElement is VPElement)
                    {
                        var el = masterElement as VPElement;
                        el.SetObjectAsChanged();
                    }
                }
            }
            else if (masterElement is IVPElementCpEthernet)
            {
                (device as IVPHmiDevice)?.HmiPlcConnection.AddPlcToConnectedDevices(masterElement.ItemOwner.ItemOwner as IVPCpuDevice);
            }

            if (VPDialogProviderFactory.IsProgressActive)
            {
                VPDialogProviderFactory.DoProgressRefresh();
            }

            if (result)
                SubItems.Add(device);

            return result;
        }

        /// <summary>
        /// Runs Init on every variables element with a configuration in each bus component of the
        /// device. Bus components without such elements are left untouched.
        /// </summary>
        private static void InitializeFieldbusSlavesVariablesConfiguration(VPDevice device)
        {
            device.Components.OfType<IVPBusComponent>().ForEach( fc =>
            {
                fc.Elements.OfType<VPElementVariables>().Where(var => var.VariablesConfiguration != null).ForEach(
                    ev =>
                    {
                        ev.VariablesConfiguration.Init();
                    }
                    );
            });
        }

        /// <summary>
        /// Builds a device from a clone of the template data, so the template passed in is never
        /// modified by the new device. A null clone or a factory result that is not a VPDevice
        /// hides progress, posts an error status and returns null.
        /// </summary>
        public VPDevice CreateDevice(IVPItemDataObject dataObject)
        {
            var data = dataObject.Clone();

            if (VPDialogProviderFactory.IsProgressActive)
            {
                VPDialogProviderFactory.DoProgressRefresh();
            }

            if (data == null)
            {
                VPLoggingFunctions.Debug(this, VPSystemLanguageManager.Instance.GetText(5000050));
                HideProgress();
                NotificateStatusMessage(VPSystemLanguageManager.Instance.GetText(5000051), EVPErrorTypes.Error);

                return null;
            }

            var newDevice = VPItemFactory.Instance.CreateItem(this, data, this) as VPDevice;

            if (VPDialogProviderFactory.IsProgressActive)
            {
                VPDialogProviderFactory.DoProgressRefresh();
            }

            if (newDevice == null)
            {
                HideProgress();
                NotificateStatusMessage(VPSystemLanguageManager.Instance.GetText(5000054), EVPErrorTypes.Error);

                return null;
            }

            // Order matters: Init prepares the device; only master devices get an address manager
            // here, and bus systems are set up last.
            newDevice.Init();

            if (newDevice.HasMasterComponent)
            {
                newDevice.InitAdressManager();
            }

            newDevice.InitBussystems();

            return newDevice;
        }

        /// <summary>
        /// Returns false when the candidate matches the project's own name while any sub-item
        /// exists, or matches the name of any sub-item. Example: sub-items PLC_01 and HMI_01 make
        /// "PLC_01" taken and "PLC_02" free.
        /// </summary>
        private bool CheckName(string name)
        {
            if (SubItems.Where(item => ItemData.Configurations.Name == name).Count() != 0)
                return false;

            return SubItems.All(item => item.ItemData.Configurations.Name != name);
        }

        /// <summary>
        /// Refreshes bindings and the project tree after an add and posts a success message. The
        /// dynamic event in finally is raised even if a refresh step throws.
        /// </summary>
        public void UpdateUserInterface()
        {
            try
            {
                OnPropertyChanged("SubItems");
                VPBindingManager.Instance.NotifyProjectTree();

                OnObjectChanged(EVPStatusChangeType.Add);
                NotificateStatusMessage(VPSystemLanguageManager.Instance.GetText(5000057), EVPErrorTypes.SuccessfullyOperationState);
            }
            finally 
            {
                VPDynamicEventManager.Instance.InvokeHandler("{1D4F1703-6D82-4E01-911F-A35CCC21FE0B}");
            }
        }

        /// <summary>
        /// A CPU device that is a fieldbus master may be removed only if none of its master
        /// elements lists a slave other than itself. Any other device always passes.
        /// </summary>
        public bool TestRemoveItem(VPDevice device)
        {
            var cpu = device as IVPCpuDevice;
            if (cpu != null && cpu.HasMasterComponent)
            {
                foreach (var mfb in device.FieldbusMasters)
                {
                    foreach (var element in mfb.MasterElements)
                    {
                        if (
                            element.FieldbusConfiguration?.Slaves != null &&
                            element.FieldbusConfiguration.Slaves.Any(s => s != device)
                            )
                            return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Asks once for the whole list when withQuestion is set, removes each device, and then
        /// refreshes the tree and raises one Remove event. Declining returns false and removes
        /// nothing.
        /// </summary>
        public bool RemoveItems(ICollection<VPDevice> deviceList, bool withQuestion = true)
        {
            if (withQuestion)
            {
                var itemsToDelete = new List<VPDevice>();
                deviceList.ForEach(item => itemsToDelete.Add(item));
                if (!ConfirmRemoveItem(itemsToDelete))
                    return false;
            }

            ShowProgress(VPSystemLanguageManager.Instance.GetText(5000061));
            foreach (var device in deviceList)
            {
                RemoveDevice(device);
            }
            HideProgress();

            OnPropertyChanged("SubItems");
            VPBindingManager.Instance.NotifyProjectTree();

            OnObjectChanged(EVPStatusChangeType.Remove);
            NotificateStatusMessage(VPSystemLanguageManager.Instance.GetText(5000064), EVPErrorTypes.SuccessfullyOperationState);

            return true;
        }

        /// <summary>
        /// Single-device counterpart of RemoveItems, with an extra information status message
        /// before the progress dialog appears.
        /// </summary>
        public bool RemoveItem(VPDevice device, bool withQuestion = true)
        {
            if (withQuestion)
            {
                if (!ConfirmRemoveItem(new List<VPDevice> {device}))
                    return false;
            }

            NotificateStatusMessage(VPSystemLanguageManager.Instance.GetText(5000061), EVPErrorTypes.Information);
            ShowProgress(VPSystemLanguageManager.Instance.GetText(5000061));
            RemoveDevice(device);
            HideProgress();

            OnPropertyChanged("SubItems");
            VPBindingManager.Instance.NotifyProjectTree();

            OnObjectChanged(EVPStatusChangeType.Remove);
            NotificateStatusMessage(VPSystemLanguageManager.Instance.GetText(5000064), EVPErrorTypes.SuccessfullyOperationState);

            return true;
        }
        
        /// <summary>
        /// Detaches a device from masters, intelligent-slave links and HMI/PLC connections, then
        /// closes its applications, removes its variables and connections, takes it out of SubItems
        /// and marks it deleted. A VPSystemException while detaching is shown and leaves the device
        /// in the project.
        /// </summary>
        private void RemoveDevice(VPDevice device)
        {
            try
            {
                // A slave device is first removed from every master that lists it, so no fieldbus
                // configuration keeps a reference to it.
                if (device.HasSlaveComponent)
                {
                    // remove from connected fieldbus masters
                    foreach (var slaveConnection in device.FieldbusSlaves)
                    {
                        foreach (var connectionElement in slaveConnection.SlaveElements)
                        {
                            connectionElement.FieldbusConfiguration?.RemoveSlave(device);
                        }
                    }
                }

                // remove from connected intelligent slaves
                if (device.HasCpuComponent)
                {
                    foreach (var component in device.Components.Where(c => c.SubItems.OfType<IVPIntelligentSlaveElement>().Any()))
                    {
                        foreach (var islave in component.SubItems.OfType<IVPIntelligentSlaveElement>().Where(i => i.MasterFieldbusConfiguration != null))
                        {
                            islave.MasterFieldbusConfiguration.RemoveSlave(device);
                        }
                    }
                }

                VPLoggingFunctions.Write(this, VPSystemLanguageManager.Instance.GetText(5000063) + " [" + device.Name + "]", VPLogCategory.ProjectLog);
                VPDialogProviderFactory.DoProgressRefresh();

                // remove HMI command bindings
                var hmiDevice = device as IVPHmiDevice;
                // For an HMI, every connected PLC drops the HMI from its PG/OP element and is
                // marked changed before the HMI's command bindings are removed.
                if (hmiDevice != null)
                {

                    hmiDevice.Component.PlcDevices.ForEach(item =>
                    {
                        ResetConnectedDevice(hmiDevice, item);
                        item.ItemData.Status = EVPItemStatus.Changed;
                        item.SetObjectAsChanged();
                    });
                    hmiDevice.RemoveCommandBindings();
                }
                if(device is IVPCpuDevice)
                {
                    var element = (device as IVPCpuDevice).GetFirstEthernetPgOpElementFromCpuDevice();
                    // For a CPU, each HMI linked to its PG/OP element drops the link to this CPU.
                    // The list copy lets the loop run while those links are removed.
                    if (element != null)
                        foreach (var connectedDevice in element.ConnectedDevices.OfType<IVPHmiDevice>().ToList()) //.ToList() due we will modify the enumeration.
                        {
                            connectedDevice.HmiPlcConnection.RemovePlcFromConnectedDevices(device as IVPCpuDevice);                          
                        }
                }
            }
            catch (VPSystemException e)
            {
                e.ShowError();
                return;
            }

            // Sub-items are told about the deletion before bindings, applications and variables
            // are torn down.
            device.SendMessageToAllSubItems(EVPMessageId.WillDelete);

            // For a device whose status is Off, command bindings are removed explicitly from every
            // sub-item that is not yet disposed, and then from the device itself.
            if (device.ItemData.Status == EVPItemStatus.Off)
            {
                if (device.SubItems != null)
                {
                    foreach (var item in device.SubItems)
                    {
                        if (!item.IsDisposed)
                            item.RemoveCommandBindings();
                    }
                }
                device.RemoveCommandBindings();
            }

            VPBindingManager.Instance.ModelViewManager.ApplicationManager.CloseAllApplications(device);

            // remove all variables from device
            device.RemoveVariables(device);

            // clear connections
            device.HardwareConfiguration?.ConnectionManager.ClearConnections();

            SubItems.Remove(device);

            device.ItemData.Status = EVPItemStatus.Deleted;
            device.SetObjectAsDeleted();

            // Clears the active device when the removed one was active or when no devices remain.
            if (SubItems.OfType<IVPDevice>().Any() == false || ActiveDevice == device)
            {
                ActiveDevice = null;
            }

            // Output entries of the consistency and environment controllers that belong to the
            // device are cleared, but only for controllers that are registered.
            if (VPBindingManager.Instance.OutputManager.Controllers.ContainsKey(SVPOutputControllerIds.S7ConsistencyController))
            {
                VPBindingManager.Instance.OutputManager.Controllers[SVPOutputControllerIds.S7ConsistencyController].ClearOutput(c => c.Device == device);
            }
            if (VPBindingManager.Instance.OutputManager.Controllers.ContainsKey(SVPOutputControllerIds.S7EnvironmentController))
            {
                VPBindingManager.Instance.OutputManager.Controllers[SVPOutputControllerIds.S7EnvironmentController].ClearOutput(c => c.Device == device);
            }
        }

        /// <summary>
        /// Asks for confirmation through a dynamic event handler, passing the devices as items and
        /// false as the last argument. The handler's bool result decides whether removal proceeds.
        /// </summary>
        private static bool ConfirmRemoveItem(List<VPDevice> deviceList)
        {
            var items = new List<IVPItem>();
            deviceList.ForEach(p => items.Add(p));
            return VPDynamicEventManager.Instance.InvokeHandler<bool>(VPBindingManager.Instance, "{05FB7B86-7EB0-42F8-9911-97D921E7DD6C}", items, false);
        }

        /// <summary>
        /// Removes the HMI from the PLC's first Ethernet PG/OP element only if it is listed there,
        /// and marks that element changed.
        /// </summary>
        private void ResetConnectedDevice(IVPHmiDevice hmiDevice, IVPCpuDevice plcDevice)
        {
            var element= plcDevice.GetFirstEthernetPgOpElementFromCpuDevice();
            if (element != null && element.ConnectedDevices.Contains(hmiDevice))
            {
                element.ConnectedDevices.Remove(hmiDevice);
                element.ItemData.Status = EVPItemStatus.Changed;
                element.SetObjectAsChanged();
            }
        }

        /// <summary>
        /// Only fieldbus masters support reordering; for any other element a move is reported as
        /// not allowed.
        /// </summary>
        public bool TestMoveItem(VPDevice busDevice, IVPElement masterElement, int toPosition)
        {
            var master = masterElement as IVPIElemFieldbusMaster;
            if (master != null)
            {
                return master.FieldbusConfiguration.TestMoveSlave(busDevice, toPosition);
            }

            return false;
        }

        /// <summary>
        /// Moves the slave within the master's list and raises a Move event. Elements that are not
        /// fieldbus masters are ignored without any event.
        /// </summary>
        public void MoveItem(VPDevice busDevice, IVPElement masterElement, int toPosition)
        {
            var master = masterElement as IVPIElemFieldbusMaster;
            if (master != null)
            {
                master.FieldbusConfiguration.MoveSlave(busDevice, toPosition);
                OnObjectChanged(EVPStatusChangeType.Move);
            }
        }

        /// <summary>
        /// Initializes a loaded project. It shows a progress dialog sized by GetInitProgressCount
        /// and runs device init, address and bus setup, and hardware-engine loading on a
        /// long-running task. The calling thread waits for the task's finally block or the
        /// 30-minute limit, after which the bar is set to full and an Initialize event is raised.
        /// </summary>
        internal void Init()
        {
            VPBindingManager.Instance.GlobalProgressExtensionInstance.IntervalOfProgressValueNotification = 1;
            VPBindingManager.Instance.GlobalProgressExtensionInstance.ProgressValue = 0;
            VPBindingManager.Instance.GlobalProgressExtensionInstance.ProgressCount = GetInitProgressCount();
            VPDialogProviderFactory.ShowProgress(ProgressAnimationColor.Blue,
                string.Format("{0} ({2}/{2})\n({1})", VPSystemLanguageManager.Instance.GetText(5000110, "@Initialize project.."),
                                Name, 2
                           ),
                16, VPBindingManager.Instance.GlobalProgressExtensionInstance
            );

            var waitFor = new VPWaitFor(new TimeSpan(0, 0, 30, 0));

            // Runs on the background task. Every device is initialized before any address manager
            // or bus system is set up, and all engine elements are loaded before any common device
            // configuration is set up.
            Func<object, bool> func = o =>
            {
                try
                {
                    // testing for profiling
                    foreach (VPDevice item in Devices.OfType<VPDevice>())
                    {
                        if (VPItemDataLoadProfiler.Instance.IsDebugMessagesEnable)
                            VPItemDataLoadProfiler.Instance.LoadObjectStart(item);
                        item.Init();
                        if (VPItemDataLoadProfiler.Instance.IsDebugMessagesEnable)
                            VPItemDataLoadProfiler.Instance.LoadObjectEnd(item);
                    }

                    // CPU devices get their address managers and bus systems before the other
                    // devices.
                    InitializeDeviceItems(CpuDevices.Cast<VPDevice>().ToList());
                    InitializeDeviceItems(
                        Devices.Where(d => !(d is IVPCpuDevice)).Cast<VPDevice>().ToList()
                    );

                    var engineElements =
                        Devices.SelectMany(d => d.Components).SelectMany(c => c.Elements).OfType<IVPIElemS7HardwareConfiguration>()
                            .ToList();
                    foreach (var element in engineElements)
                    {
                        element.Load();
                        VPBindingManager.Instance.GlobalProgressExtensionInstance.IncrementProgressValue();
                    }

                    foreach (var element in engineElements)
                    {
                        element.SetupDevicesCommonConfiguration();
                        VPBindingManager.Instance.GlobalProgressExtensionInstance.IncrementProgressValue();
                    }

                    return true;
                }
                catch (Exception exception)
                {
                    VPLoggingFunctions.Write(this, exception.Message + " \nSource: " + exception.Source, VPLogCategory.Error);
                    VPBindingManager.Instance.LogManager.Write(this, " \nType: " + exception.TargetSite.ReflectedType + " \nTargetSite: " + exception.TargetSite + "\nCallStack: " + exception.StackTrace);
                    return false;
                }
                finally
                {
                    // Always signals the waiting thread, so a failure does not leave the caller
                    // blocked until the timeout.
                    waitFor.IsDone = true;
                }
            };
            this.StartLongRunTask(func, this);

            VPApplicationDispatcherContainer.WaitToUntilSignalSet(waitFor);

            // Forces the bar to full, so the dialog ends at 100% even if the counted and actual
            // increments differ.
            VPBindingManager.Instance.GlobalProgressExtensionInstance.ProgressValue =
                VPBindingManager.Instance.GlobalProgressExtensionInstance.ProgressCount;
            OnObjectChanged(EVPStatusChangeType.Initialize);
        }

        /// <summary>
        /// Two progress increments per device: one after the address manager and one after the bus
        /// systems.
        /// </summary>
        private void InitializeDeviceItems(ICollection<VPDevice> devices)
        {
            foreach (var dvc in devices)
            {
                dvc.InitAdressManager();
                VPBindingManager.Instance.GlobalProgressExtensionInstance.IncrementProgressValue();
                dvc.InitBussystems();
                VPBindingManager.Instance.GlobalProgressExtensionInstance.IncrementProgressValue();
            }
        }

        /// <summary>
        /// Estimated step count: three per device plus one per hardware-configuration engine
        /// element. Example: 4 devices and 2 engine elements give 4*3+2 = 14. Errors are logged and
        /// the partial count is returned.
        /// </summary>
        private int GetInitProgressCount()
        {
            int result = 0;

            try
            {
                // first Init           : init subitems of device                    => IVPItem.Init()                 (3 IncrementProgressValue)
                // second Init          : initialize all engines (PN,Switch, ...)   => IVPIElemS7HardwareConfiguration.Load() + .SetupDevicesCommonConfiguration()
                if (Devices != null)
                {
                    result += Devices.OfType<VPDevice>().Count() * 3;
                    result +=
                        Devices.SelectMany(d => d.Components).SelectMany(c => c.Elements).OfType<IVPIElemS7HardwareConfiguration>
                            ().Count();
                }
            }
            catch (Exception e)
            {
                VPLoggingFunctions.Debug(this, e);
            }
            return result;
        }

        /// <summary>
        /// Opens a progress dialog only if none is active, so a nested call keeps the outer dialog
        /// and its label. An empty label falls back to the default text.
        /// </summary>
        private static void ShowProgress(string progressLabel)
        {
            if (!VPDialogProviderFactory.IsProgressActive)
            {
                if (string.IsNullOrEmpty(progressLabel))
                    progressLabel = VPSystemLanguageManager.Instance.GetText(5000053);

                VPDialogProviderFactory.ShowProgress(ProgressAnimationColor.Blue, progressLabel);
            }
        }

        private static void HideProgress()
        {
            if (VPDialogProviderFactory.IsProgressActive)
            {
                VPDialogProviderFactory.HideProgress();
            }
        }

        /// <summary>
        /// Writes project metadata into the item data and exchanges the documents, every device and
        /// the HMI libraries, then validates the result. It returns false at the first failing
        /// document or device exchange or on a failed validation; library exchange results are not
        /// checked.
        /// </summary>
        internal bool ExchangeData()
        {
            VPBindingManager.Instance.GlobalProgressExtensionInstance.IncrementProgressValue();
            // Metadata is written only while the item-info view exists and is busy; otherwise the
            // project's own data fields are left as they are.
            if (ItemUI.IsItemInfo && ItemUI.ItemInfo.IsBusy)
            {
                if (string.IsNullOrEmpty(LastModificator))
                    LastModificator = VPBindingManager.Instance.UserManagement.CurrentUser != null
                        ? VPBindingManager.Instance.UserManagement.CurrentUser.Name
                        : Environment.UserName;
                LastModificationTime = DateTime.Now;
                ItemData.Data.SetValue("description", ItemData.Configurations.Name);
                var sName = TreeCaption.Replace(" ", "_");
                if (sName.Length > 64) sName = sName.Substring(0, 64);
                ItemData.Data.SetValue("name", sName);
                ItemData.Data.SetValue("sort", "elementary");

                if (ItemOwner != null)
                    ItemData.Data.SetValue("ownerid", ItemOwner.ItemData.DataGuid);

                // project infos
                ItemData.Definitions.SetValue("creationtime", "value", VPDataConvertFunction.GetUtcTimeStamp(CreationTime));
                ItemData.Definitions.SetValue("modificationUser", "value", LastModificator);
                ItemData.Definitions.SetValue("modificationtime", "value",
                    VPDataConvertFunction.GetUtcTimeStamp(LastModificationTime));
                ItemData.Configurations.SetValue("name", "value", TreeCaption);
                ItemData.Configurations.Comment = Comment;
            }

            VPBindingManager.Instance.GlobalProgressExtensionInstance.IncrementProgressValue();
            if (DocumentFolderRoot != null && !DocumentFolderRoot.Exchange())
            {
                VPLoggingFunctions.Write(this, "Exchange document data is failed", VPLogCategory.ProjectLog);
                return false;
            }

            // Alle Geräte
            foreach (var device in Devices.Where(dvc => dvc != null))
            {
                VPBindingManager.Instance.GlobalProgressExtensionInstance.IncrementProgressValue();

                if (device.Exchange() == false)
                {
                    VPLoggingFunctions.Write(this, VPSystemLanguageManager.Instance.GetText(5000065), VPLogCategory.ProjectLog);
                    return false;
                }
            }

            foreach (var library in SubItems.OfType<IVPHmiLibrary>())
            {
                library.Exchange();
            }

            // Test of existing items
            if (!ItemData.Validate(Devices.Cast<VPDevice>()))
            {
                VPLoggingFunctions.Write(this, 
                    string.Format(VPSystemLanguageManager.Instance.GetText(5000066), Name), VPLogCategory.ProjectLog);
                return false;
            }

            VPBindingManager.Instance.GlobalProgressExtensionInstance.IncrementProgressValue();
            OnObjectChanged(EVPStatusChangeType.Initialize);
            return true;
        }

        #endregion internal Methods

        #region Implementation of IVPCompileable

        public EVPCompilerArea ContextArea
        {
            get { return EVPCompilerArea.Global; }
        }

        /// <summary>
        /// Compiles all compileable sub-items in three phases: OnBeforeCompile, parallel compile
        /// per context area, then OnAfterCompile. The compile and after phases run only if the
        /// before phase succeeded. A second call during a compile is refused with a warning and
        /// returns false.
        /// </summary>
        public bool Compile(bool isRecompile)
        {
            if (IsCompileProcessing)
            {
                VPLoggingFunctions.Write(this, VPGlobalLanguageManager.Instance.GetText(-1, "The compiler process is busy."), VPLogCategory.Warn);
                return false;
            }

            // Saved so the tree-notification setting active before the compile is restored in
            // finally.
            var isNotifyProjectTreeSuspended = VPBindingManager.Instance.IsNotifyProjectTreeSuspended;

            try
            {
                IsCompileProcessing = true;
                VPBindingManager.Instance.ConsistencyManager.StopEngines();
                VPLoggingFunctions.Write(this, VPSystemLanguageManager.Instance.GetText(5000068), VPLogCategory.ProjectLog);
                NotificateStatusMessage(VPSystemLanguageManager.Instance.GetText(5000069), EVPErrorTypes.Information);

                // Reset so that a failed before phase returns false; it becomes true only when
                // compilation actually starts.
                _isCompileSuccess = false;
                if (OnBeforeCompile(isRecompile))
                {
                    _isCompileSuccess = true;

                    VPDialogProviderFactory.ShowProgress(ProgressAnimationColor.Olive,
                        VPSystemLanguageManager.Instance.GetText(5000067),
                        16, VPBindingManager.Instance.GlobalProgressExtensionInstance
                    );

                    var waitFor = new VPWaitFor(TimeSpan.FromMinutes(30));
                    // Tree notifications stay off while items compile; the finally block restores
                    // the saved value.
                    VPBindingManager.Instance.IsNotifyProjectTreeSuspended = true;
                    this.StartTask(recompile =>
                    {
                        try
                        {
                            // Groups compileables by context area. Each area becomes one attached
                            // task, so areas compile in parallel while items within an area
                            // compile in order.
                            var collection = new Dictionary<EVPCompilerArea, IList<IVPCompileable>>();

                            foreach (var compileable in GetCompileOwners(this))
                            {
                                if (!collection.ContainsKey(compileable.ContextArea))
                                {
                                    collection.Add(compileable.ContextArea, new List<IVPCompileable>());
                                }

                                collection[compileable.ContextArea].Add(compileable);
                            }

                            Task.WaitAll(collection.Select(area =>
                                this.StartAttachedTask(contextArea =>
                                   {
                                       int currentStep = 0;
                                       int totalSteps = collection.ContainsKey(contextArea.Key) ? collection[contextArea.Key].Count : 0;
                                       // Uses & instead of &&, so every item in the area is
                                       // compiled even after an earlier item failed.
                                       var areaSuccess = contextArea.Value.Aggregate(true,
                                            (current, compileable) =>
                                            {
                                                currentStep++;
                                                IVPItem item;
                                                if ((item = compileable as IVPItem) != null)
                                                {
                                                    var device = item.ItemOwner.ItemOwner.Name;
                                                    VPLoggingFunctions.Info(this, String.Format(VPSystemLanguageManager.Instance.GetText(5000200),device,item.Name));

                                                    // Only the Programming area updates the progress
                                                    // label per item, for example "step 3 of 7" for a
                                                    // device.
                                                    if (contextArea.Key == EVPCompilerArea.Programming)
                                                    {
                                                        VPDialogProviderFactory.ShowProgress(ProgressAnimationColor.Olive,
                                                        String.Format(VPSystemLanguageManager.Instance.GetText(5000111),device, currentStep,totalSteps),
                                                        16, VPBindingManager.Instance.GlobalProgressExtensionInstance);
                                                    }
                                                }

                                               // Only Programming items receive the recompile flag;
                                               // every other area always compiles with false.
                                               if (contextArea.Key == EVPCompilerArea.Programming)
                                               {
                                                   return current & compileable.Compile(recompile);
                                               }
                                               return current & compileable.Compile(false);
                                           });

                                       // The shared flag is only ever cleared, never set back to
                                       // true, so one failed area fails the whole compile.
                                       if (!areaSuccess)
                                           _isCompileSuccess = false;

                                       return _isCompileSuccess;
                                   }, area)).ToArray());
                        }
                        finally
                        {
                            waitFor.IsDone = true;
                        }
                        return true;
                    }, isRecompile);
                    VPApplicationDispatcherContainer.WaitToUntilSignalSet(waitFor);

                    OnAfterCompile(isRecompile);
                }

                VPLoggingFunctions.Write(this, VPSystemLanguageManager.Instance.GetText(5000070), VPLogCategory.ProjectLog);
                if (_isCompileSuccess == true)
                    NotificateStatusMessage(VPSystemLanguageManager.Instance.GetText(100010017), EVPErrorTypes.SuccessfullyOperationState);
                else
                    NotificateStatusMessage(VPSystemLanguageManager.Instance.GetText(100010018), EVPErrorTypes.Error);
            }
            finally
            {
                // Always runs: releases the busy flag, closes progress, marks the project changed,
                // restores the tree setting and restarts the consistency engines stopped at the
                // start.
                IsCompileProcessing = false;
                HideProgress();
                HasChanges = true;
                OnObjectChanged();
                VPBindingManager.Instance.IsNotifyProjectTreeSuspended = isNotifyProjectTreeSuspended;
                VPBindingManager.Instance.ConsistencyManager.StartEngines();
            }

            return _isCompileSuccess;
        }

        public bool IsCompileProcessing { get; set; }

        /// <summary>
        /// Runs OnBeforeCompile on every compileable, grouped and parallelized by area like
        /// Compile, and waits up to 30 minutes. Any failing item makes the result false.
        /// </summary>
        public bool OnBeforeCompile(bool isRecompile)
        {
            var isPreCompileSuccess = true;

            try
            {
                VPDialogProviderFactory.ShowProgress(ProgressAnimationColor.Olive,
                    VPSystemLanguageManager.Instance.GetText(5000201, "@Vorbereitung Kompilierung"),
                    16
                );

                var waitFor = new VPWaitFor(new TimeSpan(0, 0, 30, 0));

                this.StartTask(recompile =>
                {
                    try
                    {
                        var collection = new Dictionary<EVPCompilerArea, IList<IVPCompileable>>();

                        foreach (var compileable in GetCompileOwners(this))
                        {
                            if (!collection.ContainsKey(compileable.ContextArea))
                            {
                                collection.Add(compileable.ContextArea, new List<IVPCompileable>());
                            }

                            collection[compileable.ContextArea].Add(compileable);
                        }

                        Task.WaitAll(collection.Select(area =>
                            this.StartAttachedTask(list =>
                            {
                                var listSuccess = list.Aggregate(true,
                                (current, compileable) =>
                                {
                                    IVPItem item;

                                    if ((item = compileable as IVPItem) != null)
                                    {
                                        var device = item.ItemOwner.ItemOwner.Name;
                                        VPLoggingFunctions.Info(this, String.Format(VPSystemLanguageManager.Instance.GetText(5000200), device, item.Name));
                                    }

                                    // & evaluates OnBeforeCompile on every item, even after an
                                    // earlier failure.
                                    return current & compileable.OnBeforeCompile(recompile);
                                });

                                if (!listSuccess)
                                    isPreCompileSuccess = false;

                                return isPreCompileSuccess;
                            }, area.Value)).ToArray());
                    }
                    finally
                    {
                        waitFor.IsDone = true;
                    }

                    return isPreCompileSuccess;
                }, isRecompile);
                VPApplicationDispatcherContainer.WaitToUntilSignalSet(waitFor);
                VPLoggingFunctions.Write(this, VPSystemLanguageManager.Instance.GetText(5000202), VPLogCategory.ProjectLog);
            }
            finally
            {
                HideProgress();
            }

            return isPreCompileSuccess;
        }

        /// <summary>
        /// Mirror of OnBeforeCompile for the after phase; Compile ignores its result.
        /// </summary>
        public bool OnAfterCompile(bool isRecompile)
        {
            var isPostCompileSuccess = true;

            try
            {
                VPDialogProviderFactory.ShowProgress(ProgressAnimationColor.Olive,
                    VPSystemLanguageManager.Instance.GetText(5000204, "@Abschliessen der Kompilierung"),
                    16
                );

                var waitFor = new VPWaitFor(new TimeSpan(0, 0, 30, 0));

                this.StartTask(recompile =>
                {
                    try
                    {
                        var collection = new Dictionary<EVPCompilerArea, IList<IVPCompileable>>();

                        foreach (var compileable in GetCompileOwners(this))
                        {
                            if (!collection.ContainsKey(compileable.ContextArea))
                            {
                                collection.Add(compileable.ContextArea, new List<IVPCompileable>());
                            }

                            collection[compileable.ContextArea].Add(compileable);
                        }

                        Task.WaitAll(collection.Select(area =>
                            this.StartAttachedTask(list =>
                            {
                                var listSuccess = list.Aggregate(true,
                                        (current, compileable) =>
                                        {
                                            IVPItem item;

                                            if ((item = compileable as IVPItem) != null)
                                            {
                                                var device = item.ItemOwner.ItemOwner.Name;
                                                VPLoggingFunctions.Info(this, String.Format(VPSystemLanguageManager.Instance.GetText(5000200), device, item.Name));
                                            }

                                            return current & compileable.OnAfterCompile(recompile);
                                        });

                                if (!listSuccess)
                                    isPostCompileSuccess = false;

                                return isPostCompileSuccess;
                            }, area.Value)).ToArray());
                    }
                    finally
                    {
                        waitFor.IsDone = true;
                    }

                    return isPostCompileSuccess;
                }, isRecompile);

                VPApplicationDispatcherContainer.WaitToUntilSignalSet(waitFor);
                VPLoggingFunctions.Write(this,VPSystemLanguageManager.Instance.GetText(5000203), VPLogCategory.ProjectLog);
            }
            finally
            {
                HideProgress();
            }

            return isPostCompileSuccess;
        }

        /// <summary>
        /// Depth-first walk in pre-order over the sub-item tree, starting below the given item.
        /// Compileables nested under another compileable are yielded too, and the starting item
        /// itself is never included. A null item yields nothing.
        /// </summary>
        private IEnumerable<IVPCompileable> GetCompileOwners(IVPItem item)
        {
            if (item == null)
                yield break;

            foreach (var subItem in item.SubItems)
            {
                var compileable = subItem as IVPCompileable;

                if (compileable != null)
                {
                    yield return compileable;
                }

                foreach (var compileableOwner in GetCompileOwners(subItem))
                {
                    yield return compileableOwner;
                }
            }
        }

        #endregion Implementation of IVPCompileable

        #region Implementation of IVPCommandManagerProvider & IVPCommandManagerDelegator

        public IVPCommand MainCommand
        {
            get { return Commands.FirstOrDefault(cmd => cmd.Identifier.IsMainCommand); }
        }

        private IVPCommands _commands;
        /// <summary>
        /// Generated once on first access and cached for the project's lifetime.
        /// </summary>
        public IVPCommands Commands
        {
            get { return _commands ?? (_commands = VPBindingManager.Instance.ModelViewManager.CommandManager.Factory.GenerateCommands(this)); }
        }

        /// <summary>
        /// The activeModuleCommunication command acts on the active device, so its business object
        /// is rebound whenever that device changes, and the command manager is then notified.
        /// </summary>
        private void UpdateCommands()
        {
            foreach (var command in Commands)
            {
                if (!string.IsNullOrEmpty(command.Identifier.Name) && command.Identifier.Name == "activeModuleCommunication")
                {
                    command.BusinessObject = ActiveDevice as VPDevice;
                }
            }

            VPBindingManager.Instance.ModelViewManager.CommandManager.OnActiveDeviceChanged();
        }

        /// <summary>
        /// Returns true for a null command and for any identifier not listed. Connection commands
        /// ask the event manager; delete needs a connection node as parameter; download needs an
        /// active device with a communication manager.
        /// </summary>
        public bool CanExecuteCommand(IVPCommand command, object parameter)
        {
            if (command == null)
                return true;

            switch (command.Identifier.Name)
            {
                case ShowS7ConnDiagnosisCmd:
                case AddConnectionCmd:
                case EditConnectionCmd:
                    return VPBindingManager.Instance.ModelViewManager.EventManager.CanExecuteItemAction(this, command);

                case DeleteConnectionCmd:
                    return command.ActivParameters is IVPConnectionNode;

                case "downloadProject":
                    return ActiveDevice is IVPCommunicationManagerOwner;
                case "activeModuleCommunication":
                    return command.BusinessObject is IVPCommunicationManagerOwner;
                case "compileProjectOpcUa":
                    // True only when the active device's first CPU component has an enabled OPC UA
                    // project item. The comparison with true turns every null along the chain into
                    // false.
                    return ActiveDevice?.CpuComponents.FirstOrDefault()?.SubItems.Any(s =>
                    {
                        var item = s as IVPProjectItemOpcUa;
                        return item != null && item.Enabled;
                    }) == true;
                    
            }

            return true;
        }

        /// <summary>
        /// Dispatches commands by identifier and hands unknown ones to the event manager. The
        /// method is async void, so callers are not blocked by the OPC UA awaits, and the
        /// project-context refresh at the end runs only after those awaits complete.
        /// </summary>
        public async void ExecuteCommand(IVPCommand command, object parameter)
        {
            if (command == null)
                return;

            switch (command.Identifier.Name)
            {
                case "rename":
                    VPModelCommands.ProjectTreeNodeRename.Execute(this, null);
                    break;

                case "compileProject":
                    Compile(false);
                    break;

                case "recompileProject":
                    Compile(true);
                    break;

                case "compileProjectOpcUa":
                    // Picks the enabled OPC UA items of the active device's first CPU component
                    // and triggers project creation for each one in turn. ConfigureAwait(true)
                    // resumes on the captured context.
                    var opcItems = ActiveDevice.CpuComponents.FirstOrDefault()?.SubItems.Where(s =>
                    {
                        var item = s as IVPProjectItemOpcUa;
                        return item != null && item.Enabled;
                    }).ToList();

                    if (opcItems != null && opcItems.Any())
                    {
                        foreach (var item in opcItems)
                        {
                            var projectItemOpcUa = item as IVPProjectItemOpcUa;
                            if (projectItemOpcUa != null)
                            {
                                await projectItemOpcUa.TriggerOpcUaProjectCreationAsync().ConfigureAwait(true);
                            }
                        }
                    }

                    break;

                case "collapseProjectTreeItems":
                    VPBindingManager.Instance.ModelViewManager.ProjectManager.IsExpandedProjectTree = false;
                    break;

                case "expandProjectTreeItems":
                    VPBindingManager.Instance.ModelViewManager.ProjectManager.IsExpandedProjectTree = true;
                    break;

                case "collapseCatalogTreeItems":
                    VPBindingManager.Instance.CatalogManager.IsExpandedCatalogTree = false;
                    break;

                case "expandCatalogTreeItems":
                    VPBindingManager.Instance.CatalogManager.IsExpandedCatalogTree = true;
                    break;

                case "printReport":
                case "createReport":
                    VPBindingManager.Instance.ModelViewManager?.CommandManager?.ExecuteReportCommand(this, command.Identifier.Name);
                    break;
                // Completes a pending add. The first DataStack entry is added under the DataTag
                // name and then removed, and the tag is cleared. Then either the first stacked
                // command runs, or a command named by CommandTag is executed on the newly added
                // item.
                case "afterAddDevice":
                    IVPItem itemOfSubItem = null;
                    if (VPBindingManager.Instance.ModelViewManager.DataStack.Count != 0)
                    {
                        itemOfSubItem = AddItem(VPBindingManager.Instance.ModelViewManager.DataStack[0],
                            VPBindingManager.Instance.ModelViewManager.DataTag as string);

                        UpdateUserInterface();
                        VPBindingManager.Instance.ModelViewManager.RemoveFromDataStack(VPBindingManager.Instance.ModelViewManager.DataStack[0]);
                        VPBindingManager.Instance.ModelViewManager.DataTag = null;//delete data tag information
                    }

                    if (VPBindingManager.Instance.ModelViewManager.CommandStack.Count != 0)//detect command
                    {
                        //Execute command
                        VPBindingManager.Instance.ModelViewManager.CommandStack[0].Execute(null);
                        VPBindingManager.Instance.ModelViewManager.RemoveFromCommandStack(VPBindingManager.Instance.ModelViewManager.CommandStack[0]);
                    }
                    else if (!string.IsNullOrEmpty(VPBindingManager.Instance.ModelViewManager.CommandTag as string)) // Extra command after add some device
                    {
                        var commands = itemOfSubItem as IVPCommandExecuter;
                        var object2Cmd = commands?.Commands.FirstOrDefault(cmd => cmd.Identifier.Name == VPBindingManager.Instance.ModelViewManager.CommandTag as string);

                        if (object2Cmd != null)
                        {
                            VPBindingManager.Instance.ModelViewManager.EventManager.OnItemAction(itemOfSubItem as VPItem, object2Cmd);
                        }
                    }
                    break;

                // Does nothing when no connection manager is set; a node is removed only after its
                // own confirmation succeeds.
                case DeleteConnectionCmd:
                    if (ConnectionManager == null)
                        break;

                    var connectionNode = command.ActivParameters as IVPConnectionNode;

                    if (connectionNode != null && connectionNode.ConfirmRemoveConnection())
                    {
                        ConnectionManager.RemoveConnection(connectionNode);
                    }

                   break;
                default:
                    // Give it to the model owner manager
                    if (VPBindingManager.Instance.ModelViewManager.EventManager != null)
                        VPBindingManager.Instance.ModelViewManager.EventManager.OnItemAction(this, command);
                    break;
            }

            VPBindingManager.Instance.ModelViewManager?.ApplicationManager?.OnChangeProjectContext();

        }

        #endregion Implementation of IVPCommandManagerProvider & IVPCommandManagerDelegator

        #region Implementation of IVPTreeItemRename

        public bool CanRename
        {
            get { return true; }
        }

        /// <summary>
        /// Renames the project and, when it belongs to a VPProjectSolution and has a UI, also the
        /// solution's name and data fields. A rejected name is reported through
        /// SetObjectSaveFailed. Equal names change nothing, and the method returns false only when
        /// ItemData is missing.
        /// </summary>
        public bool Rename(string oldName, string newName)
        {
            if (ItemData == null)
                return false;

            if (!string.Equals(oldName, newName))
            {
                var solution = ItemOwner as VPProjectSolution;

                if (solution != null && ItemUI != null)
                {
                    if (!solution.TestName(this, newName))
                    {
                        VPItemUiHelperExtension.SetObjectSaveFailed(this,
                            new VPSystemException(this, "::Rename", VPSystemLanguageManager.Instance.GetText(5000071)));
                    }

                    solution.ItemData.Configurations.Name = newName;
                    solution.ItemData.Data.SetValue("description", newName);
                    solution.ItemData.Data.SetValue("name", newName);
                }

                ItemData.Configurations.Name = newName;
                OnPropertyChanged("TreeCaption");

                VPBindingManager.Instance.ModelViewManager?.ModelOwner.RefreshUiTitle();
            }

            return true;
        }

        #endregion Implementation of IVPTreeItemRename



        /// <summary>
        /// Unregisters dynamic events and commands before the base class disposes the item.
        /// </summary>
        protected override void OnDispose()
        {
            VPDynamicEventManager.Instance.UnregisterAll(this);
            VPBindingManager.Instance.ModelViewManager.CommandManager.UnregisterCommands(this);

            base.OnDispose();
        }

        #region IVPExchangeable

        bool IVPExchangeable.Exchange()
        {
            return ExchangeData();
        }

        #endregion

        #region IVPProject

        /// <summary>
        /// Explicit implementation that maps the project-level suspension onto the object-change
        /// suspension, including the force override in its getter.
        /// </summary>
        bool IVPProject.IsProjectChangeNotificationSuspended
        {
            get { return IsObjectChangeNotificationSuspended; }
            set { IsObjectChangeNotificationSuspended = value; }
        }

        #endregion

        #region IVPReportable

        /// <summary>
        /// Generates communication documentation into the node of the cloned report data whose id
        /// matches this project's DataGuid. If generation fails, false is returned without running
        /// the base preparation.
        /// </summary>
        public override bool PrepareReportData(IVPItemDataObject clonedReportData)
        {
            var gbDoc = new VPCommunicationDocumentation(this);
            if (gbDoc.Generate(clonedReportData.FindObjectDataById(ItemData.DataGuid)) == false)
                return false;

            return base.PrepareReportData(clonedReportData);
        }
        #endregion

        #region Class VPProjectCreator

        /// <summary>
        /// Builds a VPProject only for data with item class "item" and item type "project"; it
        /// returns null for null data or any other class and type.
        /// </summary>
        internal class VPProjectCreator : VPItemFactoryCreator
        {
            public override VPItem Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data == null)
                    return null;
                if (data.ItemClass.Value == "item" && data.ItemType.Value == "project")
                {
                    return new VPProject(owner, data, ownerProject);
                }

                return null;
            }
        }

        #endregion Class VPProjectCreator
    }
}
