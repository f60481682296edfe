/*
 * Hosts the EtherCAT configuration dialog inside the plugin framework. The plugin has two entry
 * points: Initialize, for the hardware configuration or the ESI import command, and
 * InitializeEthercatManager, for the stand-alone program. Both create the static output controller
 * on first use. For a master, both then pass through InitializeEthercatSystem. That method wires
 * the master's model to view-mediator handlers for dialog enabling, the wait cursor and slave
 * address changes, and sets the plugin's Content to the model's dialog. Once the dialog loads,
 * OnLoaded sets its menus, language and logging according to whether the master belongs to a
 * project. The output controller and cursor flag are static, so all plugin instances share them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Pelnolia.Fieldbus.VPEtherCAT.Model;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Masters;
using Pelnolia.Fieldbus.VPEtherCAT.UI.Languages;
using Pelnolia.Fieldbus.VPEtherCAT.UI.Model;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPPlugins;
using Pelnolia.VPSystem.VPTypes;

namespace Pelnolia.Fieldbus.VPEtherCAT.UI.Plugin
{
  using Pelnolia.VPSystem.VPManagement.Catalogmanagement.CatalogFilters;

  public sealed class VPEthercatPlugin : VPPlugin
  {
    #region Member variables

    /// <summary>
    /// Shared by all plugin instances and created at most once, by whichever entry point runs
    /// first.
    /// </summary>
    private static VPEtherCatOutputController _ethercatOuputController;
    private VPEthercatModel _ethercatModelInstance;
    private static bool _isWaitCursorActive;

    #endregion

    #region Properties

    /// <summary>
    /// Gets the catalog filter options.
    /// EtherCAT does currently not supply this filter.
    /// </summary>
    /// <value>
    /// The catalog filter options.
    /// </value>
    public override VPCatalogFilterOptionContainer CatalogFilterOptions
    {
      // Returning null supplies no catalog filter options for EtherCAT.
      get { return null; }
    }

    #endregion

    #region Methods (public api)

    /// <summary>
    /// Mark the elements that should be displayed in the catalog.
    /// </summary>
    public override void RegisterItemsForFactories()
    {
      base.RegisterItemsForFactories();
      // Default settings are set before the master creator is registered below.
      EcCore.EcDefaultSettings.ProductName = VPEtherCATLanguageManager.Instance.GetText(100000037);
      EcCore.EcDefaultSettings.SkipUpdateProcessData = true;

      VPEthercatMasterElement.RegisterCreator();
    }

    /// <summary>
    /// The stand-alone flag is set only when this call creates the output controller. If Initialize
    /// created it earlier, the flag keeps its current value.
    /// </summary>
    public void InitializeEthercatManager(IVPEcmEthercatMasterElement masterElement)
    {
      if (_ethercatOuputController == null)
      {
        EcPluginMain.IsStandAloneVersion = true;
        InitializeOutputManagement();
      }

      InitializeEthercatSystem(masterElement);
    }

    public override void Initialize(IVPItem item, IVPCommand cmd)
    {
      base.Initialize(item, cmd);

      if (_ethercatOuputController == null)
      {
        InitializeOutputManagement();
      }

      // A master item means the hardware configuration context. The flag must be false before
      // InitializeEthercatSystem copies it into the dialog view model.
      if (item is VPEthercatMasterElement)
      {
        // If we display the dialog for a FieldbusMaster,
        // this would mean we are no more a standalone version
        // and we would do the wrong settings
        EcPluginMain.IsStandAloneVersion = false;

        // we are in the context of the hwconfig
        // initialize the ethercat plugin to work with it
        InitializeEthercatSystem((IVPEthercatMasterElement)item);
      }
      else if (cmd?.Parameter == "installNewEsiFile")
      {
        // For the ESI import command, the import dialog becomes the plugin content instead of the
        // EtherCAT dialog.
        var esiImport = new VPEsiImportModel();
        Content = esiImport.OpenDialog();
      }

      //Initialize Data Management
      if (!VPEthercatInitializer.IsInitialize)
      {
        // Runs only while the initializer reports not initialized. On the master path,
        // InitializeEthercatSystem has already run this same check.
        VPEthercatInitializer.InitializeEtherCatConfiguration();
      }

      if (!VPEthercatInitializer.IsDataInitialize)
      {
        VPEthercatInitializer.InitializeDataManagement();
      }

      var esiVendor = new Pelnolia.Fieldbus.VPEtherCAT.Model.EsiManagement.VPEsiVendor();
      esiVendor.GetFirstOrDefaultEsiSlaveForModule(45054, 87157760);
    }

    #endregion

    #region Methods

    private void InitializeEthercatSystem(IVPEthercatMasterElement item)
    {
      var ethercatMasterElement = item;

      // Load Data Management Files.
      if (!VPEthercatInitializer.IsInitialize)
      {
        VPEthercatInitializer.InitializeEtherCatConfiguration();
      }

      // The model instance is kept in a field because UpdateMainDialog reaches the main dialog
      // view through it later.
      _ethercatModelInstance = ethercatMasterElement.EthercatConfiguration.EthercatModelInstance;
      _ethercatModelInstance.EcMainDialogViewModel.IsStandaloneApplication = EcPluginMain.IsStandAloneVersion;

      _ethercatModelInstance.RegisterLoadedEventHandling(OnLoaded);

      // A mediator is created only if the model has none; an existing one is reused with its
      // handlers.
      if (_ethercatModelInstance.ViewMediator == null)
      {
        _ethercatModelInstance.ViewMediator = new VPViewMediator<object>();
      }

      _ethercatModelInstance.ViewMediator.RegisterHandler(EVPEventType.UpdateMainDialog, UpdateMainDialog);
      _ethercatModelInstance.ViewMediator.RegisterHandler(EVPEventType.ShowWaitCursor, UpdateCursorState);

      // The model view and the variables view model are built only once per model instance. Each
      // registers its own address-change handler on the mediator.
      if (_ethercatModelInstance.EthercatModelView == null)
      {
        var ethercatModelView = new VPEthercatModelView
        {
          OwnerModel = _ethercatModelInstance
        };

        _ethercatModelInstance.ViewMediator.RegisterHandler(EVPEventType.SlaveAddressChanged, ethercatModelView.OnAddressChanged);
        _ethercatModelInstance.EthercatModelView = ethercatModelView;
      }

      //initialize new variable editor view model
      if (_ethercatModelInstance.HardwareVariablesView == null)
      {
        var hwVariablesCatModelView = new VPHwVariablesViewModel(_ethercatModelInstance);
        // The slave argument is discarded; the variables view model reloads on any address change.
        _ethercatModelInstance.ViewMediator.RegisterHandler(EVPEventType.SlaveAddressChanged, slave => hwVariablesCatModelView.OnAddressChanged());
        _ethercatModelInstance.HardwareVariablesView = hwVariablesCatModelView;
      }

      // The dialog content comes from the model of the master passed in, after all handlers are in
      // place.
      Content = item.EthercatConfiguration.EthercatModelInstance.GetDialogContent();
    }

    private void InitializeOutputManagement()
    {
      // Language and texts are loaded before the controller is created and registered.
      EcResources.Language.EcLanguageManager.Instance.Init();
      EcResources.EcTextManager.Instance.Load();
      _ethercatOuputController = new VPEtherCatOutputController();
      RegisterOutputController();
    }

    public override IVPOutputController GetOutputController()
    {
      // Returns null until InitializeOutputManagement has run.
      return _ethercatOuputController;
    }

    /// <summary>
    /// cursorState must be a boxed bool, or the cast throws. A true value sets the wait cursor
    /// unless the flag is already set; a false value always clears the cursor. Both changes run
    /// through the application dispatcher.
    /// </summary>
    private void UpdateCursorState(object cursorState)
    {
      if ((bool)cursorState)
      {
        if (!_isWaitCursorActive)
        {
          VPApplicationDispatcherContainer.BackgroundAction(
            () =>
            {
              Mouse.OverrideCursor = Cursors.Wait;
              _isWaitCursorActive = true;
            });
        }
      }
      else
      {
        VPApplicationDispatcherContainer.BackgroundAction(
          () =>
          {
            Mouse.OverrideCursor = null;
            _isWaitCursorActive = false;
          });
      }
    }

    /// <summary>
    /// Updates the MainDialogView
    /// Is called on Changing of the DialogActivation in the ViewMediator
    /// </summary>
    /// <param name="enabledState">should the main dialog be enabled.</param>
    private void UpdateMainDialog(object enabledState)
    {
      // enabledState must be a boxed bool; the enable change runs on the dispatcher.
      VPApplicationDispatcherContainer.BackgroundAction(() => _ethercatModelInstance.EcMainDialogView.IsEnabled = (bool)enabledState);
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      // Only a master item gets load-time setup; any other item returns at once.
      var master = Item as VPEthercatMasterElement;

      if (master == null)
      {
        return;
      }

      try
      {
        // if we are within a project, read the flags from the hwconfig
        if (master.OwnerProject != null)
        {
          master.EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.IsMenuVisible = false;
          master.EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.IsShortInfoWinVisible = false;
          master.EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.IsStatusBarVisible = true;


          // Expert mode is on only for the "fieldbusConfigurationExpert" command parameter and off
          // for any other command or none.
          if (Command != null && Command.Parameter == "fieldbusConfigurationExpert")
          {
            master.EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.IsExpertModeOn = true;
          }
          else
          {
            master.EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.IsExpertModeOn = false;
          }

          // The dialog language is matched to the active application language by key. With no
          // match, null is passed to SetLanguage.
          var languageItem = EcResources.Language.EcLanguageManager.Instance.Languages.FirstOrDefault(langItem => langItem.Key == VPLanguageManager.Instance.ActiveLanguageKey.Key);

          master.EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.SetLanguage(languageItem, false);

          // For stand-alone, use the virtual logger. VPWorkspace will take care of outputting fieldbus logs.
          if (!master.EthercatConfiguration.IsStandAlone)
          {
            // Outside stand-alone, the model logs through the plugin's shared controller at info
            // level. Each received message is added as an entry tagged with this master, and any
            // failure while adding it is shown as a system error.
            master.EthercatConfiguration.EthercatModelInstance.OutputController = _ethercatOuputController;


            var memoryLogger = master.EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.MemoryLogger;
            memoryLogger.SetLogLevel(EcResources.Logger.LogLevel.EInfo);
            _ethercatOuputController.SetLogLevel(EcResources.Logger.LogLevel.EInfo);
            master.EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.Logger.RegisterLogger(_ethercatOuputController);

            _ethercatOuputController.LogMessageReceived += (logLevel, logMessage) =>
            {
              try
              {
                _ethercatOuputController.AddEntries(master, logLevel, logMessage);
              }
              catch (Exception ex)
              {
                var languageManager = VPEtherCATLanguageManager.Instance;
                new VPSystemException(this, "VPEthercatPlugIn::Initialize", languageManager.GetText(61500032),
                  ex).ShowError();
              }
            };
          }
        }
        // otherwise, we are within the context of the device catalog..
        else
        {
          // .. read the flags from the user setting (aka device configurator)
          var cfg = (IVPEcmEthercatConfiguration)master.EthercatConfiguration;

          master.EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.SetLanguage(cfg.CurrentLanguage, false);
          master.EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.SetTheme(EcViewResources.Theme.White);

          master.EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.IsLogWinVisible = true;
          master.EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.IsMenuVisible = true;
          master.EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.IsShortInfoWinVisible = true;
          master.EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.IsStatusBarVisible = true;
        }
      }
      catch (Exception ex)
      {
        // Any failure during load-time setup is written to the global EtherCAT logger as an error
        // instead of being thrown to the caller.
        EcResources.Logger.LogManager.GlobalLogger.LogMsg(EcResources.Logger.LogLevel.EError, ex.Message);
      }
    }

    #endregion
  }
}
