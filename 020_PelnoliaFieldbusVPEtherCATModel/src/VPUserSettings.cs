/*
 * Copies user settings between a persisted EcUserConfiguration and three targets: the static
 * EcDefaultSettings and EcEniEngineDefaults values, the main dialog window's placement, and the
 * main view model. It accepts only a model whose bus configuration is stand-alone. Load starts
 * from the built-in defaults, calls Load on them, applies the values and keeps the result as a
 * baseline. Save builds a fresh configuration from the current values and writes it only when it
 * differs from that baseline. UpdateSpecificSettings reads expert mode and the network adapter
 * from the baseline, so Load must succeed before it runs and before Save can write anything.
 */
using System;
using System.Linq;
using System.Windows;
using EcCore;
using EcEniEngine;
using EcResources.Language;
using EcView;
using EcViewModel;
using EcViewModel.TreeVM;
using Pelnolia.VPSystem.VPObjects.VPModuls;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model
{
  public class VPUserSettings
  {
    /// <summary>
    /// The model whose main dialog view, view model and EtherCAT device are read and changed by
    /// Load, Save and UpdateSpecificSettings.
    /// </summary>
    private VPEthercatModel _ethercatModel;

    /// <summary>
    /// Baseline that Load keeps once every value is applied; Save compares against it and
    /// UpdateSpecificSettings reads from it, so it is null until Load has run. Save never replaces
    /// it, so saving twice with unchanged values writes twice whenever both differ from the loaded
    /// state.
    /// </summary>
    private EcUserConfiguration _currentUserConfiguration;

    public VPUserSettings(VPEthercatModel ethercatModel)
    {
      // The check runs before the model is stored, so a model that is not stand-alone produces no
      // instance at all.
      if (!ethercatModel.EcBusconfiguration.IsStandAlone)
      {
        throw new System.NotSupportedException("UserConfiguration only in EthercatManager");
      }
      
      _ethercatModel = ethercatModel;
    }

    public bool Load()
    {
      // Every key this class reads has a default entry before Load is called on it, so each GetAs
      // call below finds an entry to parse.
      var currentUserConfiguration = CreateDefaultUserConfiguration();
      currentUserConfiguration.Load();

      // master unit settings
      EcDefaultSettings.MasterUnitLocalCycleTime = currentUserConfiguration.GetAsInt("MasterUnitLocalCycleTime");
      EcDefaultSettings.MasterUnitLocalWorkerSleepTimeMs = currentUserConfiguration.GetAsInt("MasterUnitLocalWorkerSleepTimeMs");
      EcDefaultSettings.MasterUnitRemoteWorkerSleepTimeMs = currentUserConfiguration.GetAsInt("MasterUnitRemoteWorkerSleepTimeMs");
      EcDefaultSettings.MasterUnitTimerNormalCount = currentUserConfiguration.GetAsInt("MasterUnitTimerNormalCount");
      EcDefaultSettings.MasterUnitTimerSlowerCount = currentUserConfiguration.GetAsInt("MasterUnitTimerSlowerCount");
      EcDefaultSettings.MasterUnitTimerSlowestCount = currentUserConfiguration.GetAsInt("MasterUnitTimerSlowestCount");

      EcDefaultSettings.MasterUnitScanBusTimeout = currentUserConfiguration.GetAsUint("MasterUnitScanBusTimeout");
      EcDefaultSettings.MasterUnitMailboxTimeout = currentUserConfiguration.GetAsUint("MasterUnitMailboxTimeout");
      EcDefaultSettings.MasterUnitStateChangeTimeout = currentUserConfiguration.GetAsUint("MasterUnitStateChangeTimeout");
      EcDefaultSettings.MasterUnitRegisterTimeout = currentUserConfiguration.GetAsUint("MasterUnitRegisterTimeout");
      EcDefaultSettings.MasterUnitProcessDataTimeout = currentUserConfiguration.GetAsUint("MasterUnitProcessDataTimeout");
      EcDefaultSettings.MasterUnitEepromTimeout = currentUserConfiguration.GetAsUint("MasterUnitEepromTimeout");

      // diagnosis settings
      EcDefaultSettings.SkipUpdateProcessData = currentUserConfiguration.GetAsBool("SkipUpdateProcessData");
      EcDefaultSettings.DiagGeneralErrorLvlLostLink = currentUserConfiguration.GetAsUint("DiagGeneralErrorLvlLostLink");
      EcDefaultSettings.DiagGeneralWarningLvlLostLink = currentUserConfiguration.GetAsUint("DiagGeneralWarningLvlLostLink");
      EcDefaultSettings.DiagGeneralErrLvlRxError = currentUserConfiguration.GetAsDouble("DiagGeneralErrLvlRxError");
      EcDefaultSettings.DiagGeneralWarnLvlRxError = currentUserConfiguration.GetAsDouble("DiagGeneralWarnLvlRxError");
      EcDefaultSettings.DiagGeneralErrLvlInvalidFrame = currentUserConfiguration.GetAsDouble("DiagGeneralErrLvlInvalidFrame");
      EcDefaultSettings.DiagGeneralWarnLvlInvalidFrame = currentUserConfiguration.GetAsDouble("DiagGeneralWarnLvlInvalidFrame");
      EcDefaultSettings.DiagGeneralErrLvlProcUnitErr = currentUserConfiguration.GetAsDouble("DiagGeneralErrLvlProcUnitErr");
      EcDefaultSettings.DiagGeneralWarnLvlProcUnitErr = currentUserConfiguration.GetAsDouble("DiagGeneralWarnLvlProcUnitErr");

      // log messages level
      EcDefaultSettings.GuiDebugMessageLevel = (ELogLevel)currentUserConfiguration.GetAsUint("GuiDebugMessageLevel");

      // eni file settings
      EcEniEngineDefaults.IndentXmlFiles = currentUserConfiguration.GetAsBool("IndentXmlFiles");

      // screen layout
      var windowPosX = currentUserConfiguration.GetAsInt("WindowPosX");
      var windowPosY = currentUserConfiguration.GetAsInt("WindowPosY");

      // A -1 in either coordinate means no saved position: -1 is the default, and Save leaves it
      // in place when the main dialog view is null. A real position of -1 on either axis is
      // treated the same way, so the window then opens centered at 800 by 600.
      if (windowPosX != -1 && windowPosY != -1)
      { // non maximized window
        _ethercatModel.EcMainDialogView.WindowStartupLocation = WindowStartupLocation.Manual;
        _ethercatModel.EcMainDialogView.Left = windowPosX;
        _ethercatModel.EcMainDialogView.Top = windowPosY;

        var windowWidth = currentUserConfiguration.GetAsInt("WindowWidth");
        var windowHeight = currentUserConfiguration.GetAsInt("WindowHeight");
        if (windowWidth != -1 && windowHeight != -1)
        { // window with non default size
          _ethercatModel.EcMainDialogView.Width = windowWidth;
          _ethercatModel.EcMainDialogView.Height = windowHeight;
        }
        else
        { // window with default size
          // A position with a -1 size comes from a window saved as maximized or minimized, because
          // Save writes sizes only for Normal state. For example, Left 10, Top 20 and Width -1
          // reopen at that position, maximized.
          _ethercatModel.EcMainDialogView.WindowState = WindowState.Maximized;
        }

      }
      else
      { // maximized or minimized window

        _ethercatModel.EcMainDialogView.Width = 800;
        _ethercatModel.EcMainDialogView.Height = 600;
        _ethercatModel.EcMainDialogView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
      }

      // log level
      if (_ethercatModel.EcMainDialogViewModel.CurrentLogLevel != (EcResources.Logger.LogLevel) currentUserConfiguration.GetAsUint("LogLevel"))
      {
        _ethercatModel.EcMainDialogViewModel.CurrentLogLevel =
            (EcResources.Logger.LogLevel) currentUserConfiguration.GetAsUint("LogLevel");
      }

      // Assigned last, so an exception thrown while applying values leaves the previous baseline
      // in place.
      _currentUserConfiguration = currentUserConfiguration;

      return true;
    }

    public bool Save()
    {
      // Starts from the defaults, so any key that a branch below skips is written with its default
      // value. For example, without a main dialog view WindowPosX stays -1, ExpertMode stays
      // False, Theme stays 0, LogLevel stays 2 and RecentFiles stays empty.
      var currentUserConfiguration = CreateDefaultUserConfiguration();

      // master unit settings
      currentUserConfiguration.SetAsInt("MasterUnitLocalCycleTime", EcDefaultSettings.MasterUnitLocalCycleTime);
      currentUserConfiguration.SetAsInt("MasterUnitLocalWorkerSleepTimeMs", EcDefaultSettings.MasterUnitLocalWorkerSleepTimeMs);
      currentUserConfiguration.SetAsInt("MasterUnitRemoteWorkerSleepTimeMs", EcDefaultSettings.MasterUnitRemoteWorkerSleepTimeMs);
      currentUserConfiguration.SetAsInt("MasterUnitTimerNormalCount", EcDefaultSettings.MasterUnitTimerNormalCount);
      currentUserConfiguration.SetAsInt("MasterUnitTimerSlowerCount", EcDefaultSettings.MasterUnitTimerSlowerCount);
      currentUserConfiguration.SetAsInt("MasterUnitTimerSlowestCount", EcDefaultSettings.MasterUnitTimerSlowestCount);

      currentUserConfiguration.SetAsUint("MasterUnitScanBusTimeout", EcDefaultSettings.MasterUnitScanBusTimeout);
      currentUserConfiguration.SetAsUint("MasterUnitMailboxTimeout", EcDefaultSettings.MasterUnitMailboxTimeout);
      currentUserConfiguration.SetAsUint("MasterUnitStateChangeTimeout", EcDefaultSettings.MasterUnitStateChangeTimeout);
      currentUserConfiguration.SetAsUint("MasterUnitRegisterTimeout", EcDefaultSettings.MasterUnitRegisterTimeout);
      currentUserConfiguration.SetAsUint("MasterUnitProcessDataTimeout", EcDefaultSettings.MasterUnitProcessDataTimeout);
      currentUserConfiguration.SetAsUint("MasterUnitEepromTimeout", EcDefaultSettings.MasterUnitEepromTimeout);

      // diagnosis settings
      currentUserConfiguration.SetAsUint("DiagGeneralErrorLvlLostLink", EcDefaultSettings.DiagGeneralErrorLvlLostLink);
      currentUserConfiguration.SetAsUint("DiagGeneralWarningLvlLostLink", EcDefaultSettings.DiagGeneralWarningLvlLostLink);
      currentUserConfiguration.SetAsDouble("DiagGeneralErrLvlRxError", EcDefaultSettings.DiagGeneralErrLvlRxError);
      currentUserConfiguration.SetAsDouble("DiagGeneralWarnLvlRxError", EcDefaultSettings.DiagGeneralWarnLvlRxError);
      currentUserConfiguration.SetAsDouble("DiagGeneralErrLvlInvalidFrame", EcDefaultSettings.DiagGeneralErrLvlInvalidFrame);
      currentUserConfiguration.SetAsDouble("DiagGeneralWarnLvlInvalidFrame", EcDefaultSettings.DiagGeneralWarnLvlInvalidFrame);
      currentUserConfiguration.SetAsDouble("DiagGeneralErrLvlProcUnitErr", EcDefaultSettings.DiagGeneralErrLvlProcUnitErr);
      currentUserConfiguration.SetAsDouble("DiagGeneralWarnLvlProcUnitErr", EcDefaultSettings.DiagGeneralWarnLvlProcUnitErr);

      // log messages level
      currentUserConfiguration.SetAsUint("GuiDebugMessageLevel", (uint)EcDefaultSettings.GuiDebugMessageLevel);

      // eni file settings
      currentUserConfiguration.SetAsBool("IndentXmlFiles", EcEniEngineDefaults.IndentXmlFiles);
      currentUserConfiguration.SetAsBool("SkipUpdateProcessData", EcDefaultSettings.SkipUpdateProcessData);

      if (_ethercatModel.EcMainDialogView != null)
      {
        // window pos
        currentUserConfiguration.SetAsInt("WindowPosX", (int)_ethercatModel.EcMainDialogView.Left);
        currentUserConfiguration.SetAsInt("WindowPosY", (int)_ethercatModel.EcMainDialogView.Top);

        // A minimized window writes no size, which leaves -1, and Load turns that into a maximized
        // window.
        if (_ethercatModel.EcMainDialogView.WindowState == WindowState.Normal)
        {
          currentUserConfiguration.SetAsInt("WindowWidth", (int)_ethercatModel.EcMainDialogView.Width);
          currentUserConfiguration.SetAsInt("WindowHeight", (int)_ethercatModel.EcMainDialogView.Height);
        }
        else if (_ethercatModel.EcMainDialogView.WindowState == WindowState.Maximized)
        {
          currentUserConfiguration.SetAsInt("WindowWidth", -1);
          currentUserConfiguration.SetAsInt("WindowHeight", -1);
        }
      }

      // language
      currentUserConfiguration.SetAsUint("Language", EcLanguageManager.Instance.ActiveLanguageKey.Key);
      
      if (_ethercatModel.EcMainDialogView != null)
      {
        var mainDialogVm = _ethercatModel.EcMainDialogView.DataContext as MainDialogViewModel;
        if (mainDialogVm != null)
        {
          currentUserConfiguration.SetAsBool("ExpertMode", mainDialogVm.IsExpertModeOn);
          currentUserConfiguration.SetAsUint("Theme", (UInt32)mainDialogVm.CurrentThemeId);
          currentUserConfiguration.SetAsUint("LogLevel", (UInt32)mainDialogVm.CurrentLogLevel);

          // Files are joined with ';' between entries and none at either end: a.xml and b.xml give
          // "a.xml;b.xml", and a null or empty list gives an empty string.
          string recentFileString = "";
          if (mainDialogVm.RecentFiles != null)
          {
            foreach (string file in mainDialogVm.RecentFiles)
            {
              if (recentFileString.Length > 0)
              {
                recentFileString += ";";
              }
              recentFileString += file;
            }
          }
          currentUserConfiguration.SetAsString("RecentFiles", recentFileString);
        }
      }

      // network adapter
      if (_ethercatModel.EcMainDialogViewModel.IoDevicesVm.Children.Count != 0)
      {
        // The index is the count of adapters before the first one equal to the selected adapter.
        // With three adapters and the second one selected it is 1. If none matches it is 3, which
        // UpdateSpecificSettings later skips because it is not below the count.
        int networkAdapterIndex = 0;
        // Only the first I/O device view model is used, and only when it is a DeviceViewModel.
        var deviceVm = _ethercatModel.EcMainDialogViewModel.IoDevicesVm.Children[0] as DeviceViewModel;
        if (deviceVm != null)
        {
          networkAdapterIndex += _ethercatModel.EthercatDevice.NetworkAdapters.TakeWhile(t => t != deviceVm.MasterGeneralViewModel.SelectedNetworkAdapter.NetworkAdapter).Count();

          currentUserConfiguration.SetAsInt("NetworkAdapterIndex", networkAdapterIndex);
        }
      }

      // save configuration only if has some changes
      if (_currentUserConfiguration != null && !_currentUserConfiguration.Equals(currentUserConfiguration))
      {
        currentUserConfiguration.Save();
      }

      return true;
    }

    /// <summary>
    /// Holds every value as a string that the GetAs methods parse on reading; the -1 window entries
    /// mark that no position or size was saved.
    /// </summary>
    static EcUserConfiguration CreateDefaultUserConfiguration()
    {
      var userConfiguration = new EcUserConfiguration();

      userConfiguration.Add("WindowPosX", "-1");
      userConfiguration.Add("WindowPosY", "-1");
      userConfiguration.Add("WindowWidth", "-1");
      userConfiguration.Add("WindowHeight", "-1");
      userConfiguration.Add("Language", "0");
      userConfiguration.Add("ExpertMode", "False");
      userConfiguration.Add("Theme", "0");
      userConfiguration.Add("RecentFiles", "");
      userConfiguration.Add("LogLevel", "2");

      userConfiguration.Add("MasterUnitLocalCycleTime", "1");
      userConfiguration.Add("MasterUnitLocalWorkerSleepTimeMs", "100");
      userConfiguration.Add("MasterUnitRemoteWorkerSleepTimeMs", "300");
      userConfiguration.Add("MasterUnitScanBusTimeout", "10000");
      userConfiguration.Add("MasterUnitMailboxTimeout", "5000");
      userConfiguration.Add("MasterUnitStateChangeTimeout", "5000");
      userConfiguration.Add("MasterUnitRegisterTimeout", "3000");
      userConfiguration.Add("MasterUnitProcessDataTimeout", "1000");
      userConfiguration.Add("MasterUnitEepromTimeout", "3000");

      userConfiguration.Add("MasterUnitTimerNormalCount", "4");
      userConfiguration.Add("MasterUnitTimerSlowerCount", "20");
      userConfiguration.Add("MasterUnitTimerSlowestCount", "120");

      userConfiguration.Add("DiagGeneralErrorLvlLostLink", "10");
      userConfiguration.Add("DiagGeneralWarningLvlLostLink", "1");
      userConfiguration.Add("DiagGeneralErrLvlRxError", "10");
      userConfiguration.Add("DiagGeneralWarnLvlRxError", "0.001");
      userConfiguration.Add("DiagGeneralErrLvlInvalidFrame", "10");
      userConfiguration.Add("DiagGeneralWarnLvlInvalidFrame", "0.001");
      userConfiguration.Add("DiagGeneralErrLvlProcUnitErr", "1000");
      userConfiguration.Add("DiagGeneralWarnLvlProcUnitErr", "200");

      userConfiguration.Add("EnableMasterDebugMessages", "False");
      userConfiguration.Add("GuiDebugMessageLevel", "0");

      userConfiguration.Add("IndentXmlFiles", "False");

      userConfiguration.Add("NetworkAdapterIndex", "0");

      userConfiguration.Add("SkipUpdateProcessData", "True");

      return userConfiguration;
    }

    /// <summary>
    /// Applies the two baseline settings that need the view models. It reads
    /// _currentUserConfiguration directly, so Load must have run first.
    /// </summary>
    public void UpdateSpecificSettings()
    {
        _ethercatModel.EcMainDialogViewModel.IsExpertModeOn = _currentUserConfiguration.GetAsBool("ExpertMode");

        // update network adapter
        if (_ethercatModel.EcMainDialogViewModel.IoDevicesVm.Children.Count != 0)
        {
            int networkAdapterIndex = _currentUserConfiguration.GetAsInt("NetworkAdapterIndex");
            // A negative stored index is raised to 0, while an index at or above the adapter count
            // leaves the current selection unchanged. For example, -2 selects adapter 0, and 3
            // with three adapters changes nothing.
            networkAdapterIndex = (0 > networkAdapterIndex) ? (0) : (networkAdapterIndex);
            var deviceVm = _ethercatModel.EcMainDialogViewModel.IoDevicesVm.Children[0] as DeviceViewModel;
            if (deviceVm != null && _ethercatModel.EthercatDevice.NetworkAdapters.Count > networkAdapterIndex)
            {
                // The selection is replaced by a new NetworkAdapterProperties that wraps the
                // adapter at that index.
                deviceVm.MasterGeneralViewModel.SelectedNetworkAdapter = new EcViewModel.ItemVM.CfgMasterGeneralViewModel.NetworkAdapterProperties(_ethercatModel.EthercatDevice.NetworkAdapters[networkAdapterIndex]);
            }
        }
    }
  }
}
