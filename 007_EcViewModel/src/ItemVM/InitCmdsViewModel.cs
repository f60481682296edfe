using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EcCore;
using EcEniEngine;
using EcResources.Language;
using EcViewModel.DialogService;
using EcViewModel.TreeVM;
using EcViewModel.DialogsVM;
using EcViewModel.ItemVM;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// ViewModel class for initialisation Command
    /// </summary>
    public class InitCmdsViewModel : ViewModelBase
    {
        #region Backing Fields

        /// <summary>
        /// Backing fields; the commands are created lazily by their property getters.
        /// </summary>
        private ObservableCollection<InitCmdsViewModelItem> _items; private InitCmdsViewModelItem _selectedItem; private RelayCommand _newCommand;
        /// <summary>
        /// Set when the list must be rebuilt the next time this view is activated instead of at
        /// once.
        /// </summary>
        private bool _isRefreshPending;

        #endregion

        #region Public Properties

        /// <summary>
        /// Parent object
        /// </summary>
        public MainDialogViewModel MainVm { get; set; }

        /// <summary>
        /// Device for which initialisation commands are shown.
        /// </summary>
        public DeviceViewModel DeviceVm { get; set; }

        /// <summary>
        /// Slave for which initialisation commands are shown.
        /// </summary>
        public EcSlave Slave { get; set; }

        /// <summary>
        /// The ListSelectionHelper to support storing the previously selected item in the Items collection.
        /// </summary>
        public ListSelectionHelper ListSelectionHelper { get; private set; }

        /// <summary>
        /// Collection of initialisation commands.
        /// </summary>
        public ObservableCollection<InitCmdsViewModelItem> Items
        {
            get
            {
                return _items;
            }

            set
            {
                // Assigning the same collection again raises no change notification and keeps the
                // current selection.
                if (_items != value)
                {
                    _items = value;
                    OnPropertyChanged("Items");

                    // A new non-empty collection always selects its first entry. Update overrides
                    // this afterwards with the selection restored by ListSelectionHelper.
                    if (_items != null && _items.Count > 0)
                    {
                        SelectedItem = _items[0];
                    }
                }
            }
        }

        /// <summary>
        /// Initialisation command that is selected in the Items collection.
        /// </summary>
        public InitCmdsViewModelItem SelectedItem
        {
            get
            {
                return _selectedItem;
            }

            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    OnPropertyChanged("SelectedItem");
                }
            }
        }

        /// <summary>
        /// Indicates whether it is allowed to create an initialisation command of a specific protocol for the slave.
        /// </summary>
        public bool CanNew
        {
            get
            {
                // IsDisposing is checked first, so Slave is not read once disposal has begun.
                // OnDispose sets Slave to null.
                return !IsDisposing && (Slave.IsSupportedByEniSlave(EcEniSlave.EFeature.ECoe) || Slave.IsSupportedByEniSlave(EcEniSlave.EFeature.ESoe));
            }
        }

        /// <summary>
        /// Last modified init command index
        /// </summary>
        public uint LastModifiedIndex { get; set; }

        /// <summary>
        /// Last modified init command subindex
        /// </summary>
        public uint LastModifiedSubIndex { get; set; }

        /// <summary>
        /// List containing all boolean values used by SDO InitCmds with enum
        /// </summary>
        public List<string> BoolEnumValues { get; set; }

        /// <summary>
        /// Provides access to the list of selected object with OD Upload access rights.
        /// </summary>
        public CoeOdViewModel DictionaryUpload { get; set; }

        /// <summary>
        /// Provides access to the list of selected object with OD Download access rights.
        /// </summary>
        public CoeOdViewModel DictionaryDownload { get; set; }

        /// <summary>
        /// Provides access to the list of selected SOE IDN's
        /// </summary>
        public SoeOdViewModel DictionarySoe { get; set; }

        /// <summary>
        /// List of all channels available for the slave.
        /// </summary>
        public List<char> Channels { get; set; }

        #endregion

        #region Commands

        /// <summary>
        /// Command for creating a new initialisation command.
        /// </summary>
        public ICommand NewCommand
        {
            get
            {
                // The command is created on first access and reused. OnDispose drops it, so a
                // later access creates a new one.
                return _newCommand ?? (_newCommand = new RelayCommand(
                    param =>
                    {
                        New();
                    },
                    param => CanNew));
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceVm">Device for which initialisation commands are shown.</param>
        /// <param name="slave">Slave for which initialisation commands are shown.</param>
        /// <param name="mainVm">The parent object</param>
        public InitCmdsViewModel(DeviceViewModel deviceVm, EcSlave slave, MainDialogViewModel mainVm)
        {
            // SupportUpdateListSelection is enabled so that Update can keep the selection when the
            // list is rebuilt.
            ListSelectionHelper = new ListSelectionHelper() { SupportUpdateListSelection = true };

            // Index 0 is the "false" text and index 1 the "true" text, so a boolean value maps
            // directly to its position.
            BoolEnumValues = new List<string> { LangMan[EcLanguageManager.Instance.LangParIndex.ParBooleanFalse].Text,
                                                        LangMan[EcLanguageManager.Instance.LangParIndex.ParBooleanTrue].Text };

            DeviceVm = deviceVm;
            Slave = slave;
            MainVm = mainVm;

            // The constructor does not build the list. The first OnActivation runs Update, so
            // loading is deferred until the view is shown.
            _isRefreshPending = true;
        }

        #endregion

        #region Disposing

        /// <summary>
        ///  Disposes this view model
        /// </summary>
        protected override void OnDispose()
        {
            base.OnDispose();

            // References are released so the view model does not keep the slave or the parent
            // alive. Members that read Slave must not run after this.
            Slave = null;
            MainVm = null;
            _newCommand = null;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Is called when this view model gets the active view.
        /// </summary>
        public override void OnActivation()
        {
            // The flag is cleared before Update runs, so a notification raised during the update
            // can set it again.
            if (_isRefreshPending)
            {
                // Update is pending, do it now
                _isRefreshPending = false;

                Update();
            }
        }

        /// <summary>
        /// Handler for the OnNotifyDevice event of the Device class.
        /// Handles device notifications for all sub views managed by this view model.
        /// </summary>
        /// <param name="code">Notification code.</param>
        /// <param name="data">Associated notification data.</param>
        /// <param name="msg">Associated notification message string.</param>
        public override void OnGenericDeviceNotification(NotificationCode code, Object data, String msg)
        {
            // Only device-change notifications matter here. An inactive view just marks itself
            // stale, so hidden tabs are never rebuilt.
            if (code == NotificationCode.EOnUpdateTree || code == NotificationCode.EOnInitCmdTabChanged)
            {
                // Device data has been changed
                if (MainVm.IsActiveView(this))
                {
                    // Update the tab content
                    Update();
                }
                else
                {
                    // Tab content has to be recreated the next time this view is activated.
                    _isRefreshPending = true;
                }
            }
        }

        /// <summary>
        /// Creates the collection of initialisation commands that shall be shown.
        /// </summary>
        public void Update()
        {
            // A fresh collection is built on every call. It only replaces Items when
            // ListSelectionHelper reports a change, as checked at the end.
            var items = new ObservableCollection<InitCmdsViewModelItem>();

            // The dictionary view models are created once and reused. UpdateOds(true) refreshes
            // their contents on every Update.
            if (DictionaryUpload == null)
            {
                DictionaryUpload = new CoeOdViewModel(null, null, Slave, null, CoeOdViewModel.CoeOdFilter.EReadOnly);
            }
            DictionaryUpload.UpdateOds(true);

            if (DictionaryDownload == null)
            {
                DictionaryDownload = new CoeOdViewModel(null, null, Slave, null, CoeOdViewModel.CoeOdFilter.EWriteOnly);
            }
            DictionaryDownload.UpdateOds(true);

            if (DictionarySoe == null)
            {
                DictionarySoe = new SoeOdViewModel(null, null, Slave, null);
            }
            DictionarySoe.UpdateOds(true);

            // CoE commands are always listed without a feature check, while SoE, EoE and AoE are
            // gated on ENI support.
            foreach (var initCmd in Slave.CoeData.InitCmds)
            {
                // CoE commands are not editable when they are fixed or were generated by the
                // CiA402 logic for this index and subindex.
                var item = new InitCmdsViewModelCoeItem()
                {
                    Parent = this,
                    Transition = TransitionListToString(initCmd.Transition),
                    Protocol = "CoE",
                    Index = initCmd.GenerateName(),
                    Data = EcTypeConverter.ConvertByteArrayToString(initCmd.Data),
                    Comment = initCmd.Comment,
                    IsEditable = !initCmd.Fixed && !EcEniSlaveCoe.IsGeneratedByCia402(Slave.EniSlave, initCmd.Index, initCmd.SubIndex),
                    InitCmdObject = initCmd,
                    InfoCommands = Slave.CoeData.InitCmds.AsReadOnly(),
                    InitCmdToWrite = new InitCmdEditDialogViewModel(
                        this,
                        initCmd,
                        (initCmd.Ccs == 2))
                    {
                        Index = initCmd.Index,
                        SubIndex = initCmd.SubIndex,
                        Comment = initCmd.Comment,
                        CompleteAccess = initCmd.CompleteAccess,
                        InitCmdValueAsString = EcTypeConverter.ConvertByteArrayToString(initCmd.Data),
                        TransitionItoP = initCmd.Transition.Any(transitionType => transitionType == EcSlaveCfgInitCmd.ETransition.EIp),
                        TransitionPtoS = initCmd.Transition.Any(transitionType => transitionType == EcSlaveCfgInitCmd.ETransition.EPs),
                        TransitionStoO = initCmd.Transition.Any(transitionType => transitionType == EcSlaveCfgInitCmd.ETransition.ESo),
                        TransitionStoP = initCmd.Transition.Any(transitionType => transitionType == EcSlaveCfgInitCmd.ETransition.ESp),
                        TransitionOtoS = initCmd.Transition.Any(transitionType => transitionType == EcSlaveCfgInitCmd.ETransition.EOs),
                        EditMode = true
                        
                    }
                };

                // The displayed value is taken from the edit dialog's parsed value. The base
                // setter turns a non-string value into an empty Data, but subclasses may override
                // it.
                item.ValueToWrite = item.InitCmdToWrite.InitCmdValue;

                items.Add(item);
            }

            // Channels is only rebuilt when SoE is supported. Otherwise it keeps its previous
            // value, which is null until first set.
            if (Slave.IsSupportedByEniSlave(EcEniSlave.EFeature.ESoe))
            {
                Channels = new List<char>();
                foreach (var initCmd in Slave.SoeData.InitCmds)
                {
                    var item = new InitCmdsViewModelSoeItem()
                    {
                        Parent = this,
                        Transition = TransitionListToString(initCmd.Transition),
                        Protocol = "SoE",
                        Index = initCmd.GenerateName(),
                        Data = EcTypeConverter.ConvertByteArrayToString(initCmd.Data),
                        Comment = initCmd.Comment,
                        IsEditable = !initCmd.Fixed,
                        InitCmdObject = initCmd,
                        InfoCommands = Slave.SoeData.InitCmds.AsReadOnly(),
                        InitCmdToWrite = new SoEInitCmdEditDialogViewModel(
                            this,
                            initCmd)
                        {
                            Idn = initCmd.Idn,
                            Chn = initCmd.Chn,
                            Comment = initCmd.Comment,
                            InitCmdValueAsString = EcTypeConverter.ConvertByteArrayToString(initCmd.Data),
                            TransitionItoP = initCmd.Transition.Any(transitionType => transitionType == EcSlaveCfgInitCmd.ETransition.EIp),
                            TransitionPtoS = initCmd.Transition.Any(transitionType => transitionType == EcSlaveCfgInitCmd.ETransition.EPs),
                            TransitionStoO = initCmd.Transition.Any(transitionType => transitionType == EcSlaveCfgInitCmd.ETransition.ESo),
                            EditMode = true
                        }
                    };
                    // The channel number becomes a letter: Chn 0 gives 'A', Chn 1 gives 'B', Chn 2
                    // gives 'C'.
                    char channel = (char)((uint)'A' + initCmd.Chn);

                    // Each channel letter is listed once, in the order it first appears among the
                    // SoE commands.
                    if (!Channels.Contains(channel))
                    {
                        Channels.Add(channel);
                    }

                    item.ValueToWrite = item.InitCmdToWrite.InitCmdValue;

                    items.Add(item);
                }
            }

            // EoE and AoE items get no edit dialog and no ValueToWrite; CanEdit and CanCopy are
            // false for them.
            if (Slave.IsSupportedByEniSlave(EcEniSlave.EFeature.EEoe))
            {
                foreach (var initCmd in Slave.EoeData.InitCmds)
                {
                    items.Add(new InitCmdsViewModelEoeItem()
                    {
                        Parent = this,
                        Transition = TransitionListToString(initCmd.Transition),
                        Protocol = "Eoe",
                        Index = initCmd.GenerateName(),
                        Data = EcTypeConverter.ConvertByteArrayToString(initCmd.Data),
                        Comment = initCmd.Comment,
                        IsEditable = !initCmd.Fixed,
                        InitCmdObject = initCmd,
                        InfoCommands = Slave.EoeData.InitCmds.AsReadOnly()
                    });
                }
            }

            if (Slave.IsSupportedByEniSlave(EcEniSlave.EFeature.EAoe))
            {
                foreach (var initCmd in Slave.AoeData.InitCmds)
                {
                    items.Add(new InitCmdsViewModelAoeItem()
                    {
                        Parent = this,
                        Transition = TransitionListToString(initCmd.Transition),
                        Protocol = "AoE",
                        Index = initCmd.GenerateName(),
                        Data = EcTypeConverter.ConvertByteArrayToString(initCmd.Data),
                        Comment = initCmd.Comment,
                        IsEditable = !initCmd.Fixed,
                        InitCmdObject = initCmd,
                        InfoCommands = Slave.AoeData.InitCmds.AsReadOnly()
                    });
                }
            }

            // The helper compares the old and new lists using ToListSelectionItem keys together
            // with LastAction. Items and the selection change only when it returns true.
            if (ListSelectionHelper.Update(Items, items, SelectedItem))
            {
                Items = items;
                // This runs after the Items setter has selected the first entry, so the selection
                // from the helper wins.
                SelectedItem = ListSelectionHelper.SelectedItem as InitCmdsViewModelItem;
            }
        }

        #endregion

        /// <summary>
        /// Converts the transition of an initialisation command into its string representation.
        /// </summary>
        /// <param name="transition">List of transition types of an initialisation command.</param>
        /// <returns>String representation of an initialisation transition.</returns>
        private static string TransitionListToString(IEnumerable<EcSlaveCfgInitCmd.ETransition> transition)
        {
            // An empty or all-None transition list gives an empty string. Entries are joined with
            // ", ".
            string transitionList = "";

            foreach (var transitionType in transition)
            {
                // None has no text entry and is skipped.
                if (transitionType != EcSlaveCfgInitCmd.ETransition.EUndef)
                {
                    if (transitionList.Length > 0)
                    {
                        transitionList += ", ";
                    }

                    // The text is found by offset from the I-to-P entry, so enum value 1 maps to
                    // that entry and each further value to the next one. This relies on the enum
                    // order matching the resource order.
                    transitionList += EcLanguageManager.Instance[(int)EcLanguageManager.EcProductResLangItemIndex.EcProductResLangParTransitionIp + (int)transitionType - 1].Text;
                }
            }

            return transitionList;
        }

        /// <summary>
        /// Creates a new initialisation command.
        /// </summary>
        private void New()
        {
            // When both protocols are supported, CoE takes precedence. CanNew guarantees that at
            // least one of them is supported.
            if (Slave.IsSupportedByEniSlave(EcEniSlave.EFeature.ECoe))
            {
                CreateNewCoe(null);
            }
            else if (Slave.IsSupportedByEniSlave(EcEniSlave.EFeature.ESoe))
            {
                CreateNewSoe(null);
            }
        }

        /// <summary>
        /// Creates a new CoE initialisation command.
        /// </summary>
        /// <param name="itemToCopy">Source object for a copy create operation.</param>
        public void CreateNewCoe(object itemToCopy)
        {
            var item = new InitCmdsViewModelCoeItem();

            item.Parent = this;

            // The action is recorded before item.New runs, so it is already in place for any list
            // update that follows the creation.
            ListSelectionHelper.LastAction = ListSelectionHelper.ELastAction.EAddedItem;

            item.New(itemToCopy);
        }

        /// <summary>
        /// Creates a new SoE initialisation command.
        /// </summary>
        /// <param name="itemToCopy">Source object for a copy create operation.</param>
        public void CreateNewSoe(object itemToCopy)
        {
            var item = new InitCmdsViewModelSoeItem();

            item.Parent = this;

            // Same ordering as in CreateNewCoe: the add action is recorded before the new item is
            // created.
            ListSelectionHelper.LastAction = ListSelectionHelper.ELastAction.EAddedItem;

            item.New(itemToCopy);
        }
    }
}
