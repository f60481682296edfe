/*
 * Controls the application start through a shared Instance whose steps depend on each other's
 * state. PreInitializeModel creates and initializes Model and picks the language, and
 * CheckAppInstance, InitializeModel, LoadConfiguration and StartProductModus all rely on that.
 * CheckLicence and CheckCommandLine gate the start with message boxes. CheckAppInstance uses a
 * machine-wide named mutex per PLC ID so that a project runs in only one instance.
 * StartProductModus shows the main window and attaches a closing flow: it saves user settings and,
 * if the user agrees, runs Compile, InsertSdbs and SaveConfig under a progress dialog.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using EcCore;
using EcEniEngine;
using EcResources;
using EcResources.Language;
using EcResources.Logger;
using EcView;
using EcViewModel.DialogsVM;
using Pelnolia.Fieldbus.EtherCAT.EtherCATManager.Model;
using Pelnolia.Fieldbus.EtherCAT.EtherCATManager.Properties;
using Pelnolia.Fieldbus.VPEtherCAT.Model;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration;
using Pelnolia.Fieldbus.VPEtherCAT.UI;
using Pelnolia.Framework.LicenceManagement.BusinessLogic;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPManagement.Language;
using MessageBox = System.Windows.MessageBox;

namespace Pelnolia.Fieldbus.EtherCAT.EtherCATManager.Model
{
    /// <summary>
    /// Klasse zur Steuerung des Applikationsstarts.
    /// </summary>
    internal class VPStartupMachine
    {
        /// <summary>
        /// Matched as a substring of the lowercased current language, so "de-de" selects German.
        /// </summary>
        private const string LanguageIdGerman = "de";

        private string _currentLanguage = string.Empty;

        public static VPStartupMachine Instance = new VPStartupMachine();

        /// <summary>
        /// Created in StartProductModus and null before that, so LoadConfiguration skips the
        /// specific settings update until then.
        /// </summary>
        private VPUserSettings _ethercatManagerUserSettins;

        /// <summary>
        /// Kept in a field so the mutex object stays alive for the process, and later starts for
        /// the same PLC ID find the name taken.
        /// </summary>
        private Mutex _projectLock;

        /// <summary>
        /// English (1033) by default, or German (1031) when the current language contains "de".
        /// InitializeModel hands this value on to the configuration.
        /// </summary>
        private EcLanguageItem _simaticManagerLanguage;

        private System.Windows.SplashScreen _splashScreen;

        /// <summary>
        /// Überschreibung des Szenarios.
        /// </summary>
        public VPModelView Model { get; set; }

        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string className, string windowTitle);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr windowHandle);

        /// <summary>
        /// Überprüfung der Lizenz für die EtherCAT-Applikation.
        /// </summary>
        /// <returns></returns>
        internal bool CheckLicence()
        {
            var licenceManager = new VPLicenceManagerEtherCAT();
            // Filled by the licence check and used to choose a branch below: int.MaxValue on
            // success logs the developer greeting, 5 or more leads to the trial check, and 1 to 4
            // show an error text.
            var levelKey = 0;

            if (licenceManager.CheckLicenceEtherCat(ref levelKey))
            {
                if (levelKey == int.MaxValue)
                    LogManager.GlobalLogger.LogMsg(LogLevel.EInfo,
                        string.Format("Welcome {0} - Developer ...", EcDefaultSettings.ProductName));
                else
                    LogManager.GlobalLogger.LogMsg(LogLevel.EInfo,
                        string.Format(EcLanguageManager.Instance.GetText(29100), EcDefaultSettings.ProductName));
                return true;
            }

            // Levels 5 and above go to the trial check; lower values, including 0, go to the error
            // messages.
            if (levelKey >= 5)
            {
                var trial = new VPTrialManagerEtherCAT();

                // For Trial, No continues the start under the trial and Yes goes on to activation.
                // Any other trial state falls through to activation directly.
                switch (trial.CheckTrial())
                {
                    case VPTrialManagerBase.EVPTrialState.Trial:
                        if (
                            MessageBox.Show(
                                string.Format("{0}{1}{2}",
                                    string.Format(EcLanguageManager.Instance.GetText(29110),
                                        trial.ActualTrialTime), Environment.NewLine,
                                    EcLanguageManager.Instance.GetText(29103)),
                                EcDefaultSettings.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Information) ==
                            MessageBoxResult.No)
                            return true;
                        break;
                    case VPTrialManagerBase.EVPTrialState.Currupt:
                    // With a corrupt or expired trial, No ends the start and Yes leads to
                    // activation.
                    case VPTrialManagerBase.EVPTrialState.Expired:
                        if (
                            MessageBox.Show(
                                string.Format("{0}{1}{2}",
                                    EcLanguageManager.Instance.GetText(29111),
                                    Environment.NewLine, EcLanguageManager.Instance.GetText(29103)),
                                EcDefaultSettings.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Information) ==
                            MessageBoxResult.No)
                            return false;
                        break;
                }
            }
            else
            {
                var lang = EcLanguageManager.Instance;

                // Levels 1 to 3 show their message and continue to activation, and level 4 ends
                // the start with false. Values such as 0 or negatives show nothing and go straight
                // to activation.
                switch (levelKey)
                {
                    case 1:
                        MessageBox.Show(lang.GetText(29106), EcDefaultSettings.ProductName,
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                    case 2:
                        MessageBox.Show(lang.GetText(29107), EcDefaultSettings.ProductName,
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                    case 3:
                        MessageBox.Show(lang.GetText(29108), EcDefaultSettings.ProductName,
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                    case 4:
                        MessageBox.Show(lang.GetText(29109), EcDefaultSettings.ProductName,
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                }
            }
            // After the activation window, the whole check runs again as a nested call. This
            // repeats until the licence passes or a branch returns.
            licenceManager.StartActivationWindow();
            return CheckLicence();
        }

        /// <summary>
        /// Überprüfung der Kommandozeilenaufrufs.
        /// Wenn nicht mindestens eine tpf.xml vorhanden ist, dann wird eine Fehlermeldung ausgegeben.
        /// </summary>
        internal bool CheckCommandLine(string[] args)
        {
            // Initializes the language manager before the GetText calls below.
            EcLanguageManager.Instance.Init();
            if (args.Length != 0 && args[0] != null)
            {
                // Only the lowercased file name of the first argument is tested. The pattern is
                // unanchored and needs at least one word character between "tpf" and ".xml", so
                // "projtpf_a.xml" matches while "tpf.xml" does not.
                var fn = Path.GetFileName(args[0].ToLower());
                if (!string.IsNullOrEmpty(fn) && Regex.Match(fn, @"tpf\w+\.xml").Success)
                {
                    // Arguments are evaluated and handed to the binding manager only for an
                    // accepted file. An empty array or a non-matching name shows the error and
                    // returns false.
                    var startupArguments = new VPStartupArgumentManager();
                    startupArguments.EvaluateStartupArguments(args);
                    VPBindingManager.Instance.StartupArgumentManager = startupArguments;
                    return true;
                }
            }
            MessageBox.Show(EcLanguageManager.Instance.GetText(29031),
                EcLanguageManager.Instance.GetText(3201), MessageBoxButton.OK,
                MessageBoxImage.Error);
            return false;
        }

        /// <summary>
        /// Überprüfung des Startmodus.
        /// </summary>
        /// <returns></returns>
        internal bool CheckTestmodus()
        {
            // The standalone menu is the default, and only a confirmed test mode turns it off
            // again.
            EcPluginMain.ReduceMenuToStandaloneVersion = true;

            // The && short-circuits, so the mode question appears only when the marker file exists
            // in the install directory. Choosing Cancel selects test mode.
            var isTestMode = File.Exists(Path.Combine(EcDefaultFileIo.GetInstallDir(), "PelnoliaTest.txt")) &&
                             MessageBox.Show("Produkt(Ok) oder Testanwendung(Abbrechen)", "Modus",
                                 MessageBoxButton.OKCancel) == MessageBoxResult.Cancel;
            if (!isTestMode)
                return false;

            EcPluginMain.ReduceMenuToStandaloneVersion = false;
            return true;
        }

        /// <summary>
        /// Zeigt den Splash Screen.
        /// </summary>
        internal void ShowSplashScreen()
        {
            _splashScreen = new System.Windows.SplashScreen(@"SplashScreen/SplashScreen100.jpg");
            // Shown with auto-close on and not topmost.
            _splashScreen.Show(true, false);
        }

        /// <summary>
        /// Schliesst den Splash Screen.
        /// </summary>
        internal void CloseSplashScreen()
        {
            // Does nothing if ShowSplashScreen never ran; otherwise it closes the screen at once
            // with a zero fade time.
            if (_splashScreen != null)
                _splashScreen.Close(new TimeSpan(0));
        }

        /// <summary>
        /// Initialisierung Model vor dem Laden der Konfiguration.
        /// </summary>
        internal bool PreInitializeModel()
        {
            global::Pelnolia.VPSystem.VPManagement.VPBindingManager.Instance.ConfigurationManager =
                global::Pelnolia.VPSystem.VPConfiguration.VPConfigurationManager.Instance;
            global::Pelnolia.VPSystem.VPManagement.VPBindingManager.Instance.LogManager =
                global::Pelnolia.VPSystem.VPLogging.VPLogReportingManager.Instance;
            // The framework's questions and system messages are answered in message boxes.
            new VPMessageBoxDialogProvider().RegisterHandler();

            Model = new VPModelView();
            Model.Init();

            // First and Single throw if no language with key 1033 or 1031 exists. English is set
            // first and replaced by German only for a language string containing "de".
            _simaticManagerLanguage = EcLanguageManager.Instance.Languages.First(item => item.Key == 1033);
            _currentLanguage = Model.SimInfo.Data.CurrentLanguage.ToLower();
            VPLanguageManager.Instance.ActiveLanguageKey =
                VPLanguageManager.Instance.Languages.Single(l => l.Key == 1033);


            if (_currentLanguage.Contains(LanguageIdGerman))
            {
                _simaticManagerLanguage = EcLanguageManager.Instance.Languages.First(item => item.Key == 1031);
                VPLanguageManager.Instance.ActiveLanguageKey =
                    VPLanguageManager.Instance.Languages.Single(l => l.Key == 1031);
            }
            EcLanguageManager.Instance.ActiveLanguageKey = _simaticManagerLanguage;

            // When the status is false, an empty PlcType selects one error text and any other
            // value selects another. The same status is returned either way.
            if (!Model.SimInfo.Status)
            {
                MessageBox.Show(
                    string.IsNullOrEmpty(Model.SimInfo.Data.PlcType)
                        ? EcLanguageManager.Instance.GetText(29139)
                        : EcLanguageManager.Instance.GetText(29030),
                    EcLanguageManager.Instance.GetText(3201), MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
            return Model.SimInfo.Status;
        }

        /// <summary>
        /// Überprüfung ob der EtherCAT-Configurator für das angegebene Projekt schon geöffnet ist.
        /// </summary>
        internal bool CheckAppInstance()
        {
            // Returns false only when CheckIfProjectIsOpen returns true and the model status is
            // true. A start with a false status passes this check.
            if (CheckIfProjectIsOpen() && Model.SimInfo.Status)
                return false;
            return true;
        }

        /// <summary>
        /// Prüft ob das jeweilige Projekt an einer anderen Instanz offen ist.
        /// </summary>
        /// <returns>True falls das Projekt bereits o.k. ist, false wenn das Projekt an einer anderen Instanz offen ist.</returns>
        private bool CheckIfProjectIsOpen()
        {
            //Check if debugging is enabled
            var isMultiInstanceTest = File.Exists(Path.Combine(EcDefaultFileIo.GetInstallDir(), "PelnoliaECM-StartMultI.txt"));
            // When the marker file is present the project counts as not open, so several instances
            // can run for the same project.
            if (isMultiInstanceTest)
                return false;

            // Without a PLC ID no mutex is created and the method returns true, so
            // CheckAppInstance reports a conflict whenever the status is true.
            if (!string.IsNullOrEmpty(Model.SimInfo.Data.PlcID))
            {
                var uniqueMutexName = Model.SimInfo.Data.PlcID;
                // The Global\ prefix makes the name visible across sessions. WaitOne(0) tries to
                // take the mutex without waiting and fails when another process owns it.
                _projectLock = new Mutex(false, string.Format("Global\\{0}", uniqueMutexName));
                if (!_projectLock.WaitOne(0, false))
                {
                    // The other instance's window is found by the same formatted title that
                    // StartProductModus assigns, and is brought to the front if found.
                    var unique = string.Format(EcOemDataManager.Instance["WindowTitle-EtherCATManager"],
                        Model.SimInfo.Data.StationName);

                    var windowHandle = FindWindow(null, unique);

                    if (!windowHandle.Equals(IntPtr.Zero)) SetForegroundWindow(windowHandle);
                    return true;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Initialisiert das Model nachdem die Konfiguration aufgrund von Fehlern schon korrigiert wurde.
        /// </summary>
        internal void InitializeModel()
        {
            // Must follow PreInitializeModel, which creates Model and chooses the language passed
            // on here.
            Model.InitializeEtherCatConfiguration();
            Model.EthercatConfiguration.CurrentLanguage = _simaticManagerLanguage;
            Model.EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.CurrentLogLevel = LogLevel.EInfo;
        }

        /// <summary>
        /// Lade Model Konfiguration.
        /// </summary>
        internal void LoadConfiguration(bool loadAsync = true)
        {
            // After loading, the open file shown is the station name. User-specific settings are
            // applied only if StartProductModus has already created them.
            Model.LoadConfig(loadAsync);

            Model.EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.CurrentOpenFile =
                Model.SimInfo.Data.StationName;

            if (_ethercatManagerUserSettins != null)
                _ethercatManagerUserSettins.UpdateSpecificSettings(); //Speziellen Usereinstellungen hinterlegen

            Model.SetupIpConfiguration();

            // The warning appears only when the device name contains neither the full master name
            // nor its part before the first underscore. For example, with master "A_B", a device
            // named "A-X" passes the second test and logs nothing.
            if (!Model.EthercatConfiguration.EthercatModelInstance.EthercatDevice.Emi.Name.Contains(Model.EthercatConfiguration.MasterEmiName))
            {
                var list = Model.EthercatConfiguration.MasterEmiName.Split('_');
                if (!Model.EthercatConfiguration.EthercatModelInstance.EthercatDevice.Emi.Name.Contains(list.FirstOrDefault() ?? ""))
                {
                    Model.EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.Logger.LogWarn(
                        EcLanguageManager.Instance.GetText(29171));
                }
            }
        }

        /// <summary>
        /// Startet EtherCATManager im Produkt Modus oder Test Modus.
        /// </summary>
        /// <param name="isTestMode">Soll der EtherCATManager im Test Modus gestartet werden?</param>
        internal void StartProductModus(bool isTestMode)
        {
            // Everything below runs only if the plugin content is a MainDialog; otherwise nothing
            // is shown.
            var mainDialog = Model.EthercatPlugin.Content as MainDialog;

            if (mainDialog != null)
            {
                // Each activation calls OnStartEnd, which stops the startup timer on the first
                // call only.
                mainDialog.Activated += OnActivated;
                // CheckIfProjectIsOpen of a second start finds this window by its title.
                mainDialog.Title = string.Format(EcOemDataManager.Instance["WindowTitle-EtherCATManager"],
                    Model.SimInfo.Data.StationName);

                // Nur bei Produkt Test Version in Toolbar anzeigen
                Model.EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.ToolBar.ExportEniBtn.Show =
                    isTestMode;
                Model.EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.ToolBar.CaptureFileBtn.Show =
                    isTestMode;
                Model.EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.ToolBar.CaptureFileCbo.Show =
                    isTestMode;
                Model.EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.ToolBar.CaptureFileCboNext.Show =
                    isTestMode;
                Model.EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.ToolBar.CaptureFileCboPrev.Show =
                    isTestMode;
                Model.EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.EnableCapturingFeature =
                    isTestMode;

                // The settings are created and loaded after the toolbar is set. The closing
                // handler saves them before asking anything, even if the close is then cancelled.
                _ethercatManagerUserSettins =
                    new VPUserSettings(Model.EthercatConfiguration.EthercatModelInstance);
                _ethercatManagerUserSettins.Load();

                mainDialog.Closing += (sender, args) =>
                {
                    _ethercatManagerUserSettins.Save();
                    var result =
                        MessageBox.Show(EcLanguageManager.Instance.GetText(317),
                            EcLanguageManager.Instance.GetText(341),
                            MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                    // OnExit(false) runs for every answer, including Cancel.
                    Model.EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.OnExit(false);

                    // Yes runs OnCloseApplication under a progress dialog and cancels the close if
                    // it returns false. No closes without saving the configuration, and Cancel
                    // keeps the window open.
                    if (MessageBoxResult.Cancel != result)
                    {
                        if (MessageBoxResult.Yes == result)
                            ProgressDialogViewModelHelper.Show(
                                Model.EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel,
                                EcLanguageManager.Instance.GetText(29028),
                                () => { args.Cancel = !OnCloseApplication(); }, true);
                    }
                    else
                        args.Cancel = true;
                };
                // Once the window is closed, the model instances and dialog services are released
                // and the application ends.
                mainDialog.Closed += (sender, args) => Model.OnClose();

                mainDialog.Show();
            }
        }

        /// <summary>
        /// Runs the close steps in the order Compile, InsertSdbs, SaveConfig, with progress marks
        /// at 25, 50, 75 and 100. Returning false keeps the window open.
        /// </summary>
        private bool OnCloseApplication()
        {
            var progress = EcProgress.Current;
            EcProgress.Current.UseProgress(0, 100);

            try
            {
                progress.SetProgress(25);
                // A failed compile asks the user: No stops the close, and Yes continues with
                // insertion and saving.
                if (!Model.Compile())
                    if (MessageBoxResult.No ==
                        MessageBox.Show(EcLanguageManager.Instance.GetText(29034),
                            EcLanguageManager.Instance.GetText(3201), MessageBoxButton.YesNo,
                            MessageBoxImage.Error))
                        return false;


                // Each later step runs only when SetProgress returns true. If it returns false,
                // the remaining steps are skipped and the method still returns true.
                if (progress.SetProgress(50))
                {
                    Model.InsertSdbs();

                    if (progress.SetProgress(75))
                    {
                        Model.SaveConfig();
                        progress.SetProgress(100);

                        // Pauses 300 ms after the 100 mark before returning.
                        Thread.Sleep(300);
                    }
                }
            }
            catch
            {
                // An exception shows an error and returns false, so the window stays open.
                MessageBox.Show(EcLanguageManager.Instance.GetText(29035),
                    EcLanguageManager.Instance.GetText(3201), MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handles every activation of the main dialog; OnStartEnd itself ignores all calls after
        /// the first.
        /// </summary>
        private void OnActivated(object sender, EventArgs e)
        {
            VPAppPerformanceManager.Instance.OnStartEnd();
        }
    }
}
