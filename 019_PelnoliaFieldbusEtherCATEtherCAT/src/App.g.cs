#pragma warning disable 1591

using System;
using System.Windows;
using EcResources.Language;
using Pelnolia.Fieldbus.VPEtherCAT.Model;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration;

namespace Pelnolia.Fieldbus.EtherCAT.EtherCATManager {
    
    
    /// <summary>
    /// App
    /// </summary>
    public class App : System.Windows.Application {
        protected override void OnActivated(System.EventArgs e)
        {
            Model.VPAppPerformanceManager.Instance.OnStart();
            base.OnActivated(e);
        }

        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            System.IO.TextWriter strartupLogFile = null;
            try
            {
                //Write all unhandled Exceptions to Crash-File
                AppDomain.CurrentDomain.UnhandledException+=WriteExceptionToFile;

                this.DispatcherUnhandledException += (sender, exceptionargs) =>
                                                     {
                                                         try
                                                         {
                                                             if (exceptionargs.Exception.Source.IndexOf(".v17.2") >= 0)
                                                             {
                                                                 return;
                                                             }

                                                             if (exceptionargs.Exception.InnerException != null &&
                                                                 exceptionargs.Exception.InnerException.Source.IndexOf(".v17.2") >= 0)
                                                             {
                                                                 return;
                                                             }

                                                             WriteExceptionToFile(sender, exceptionargs.Exception);
                                                         }
                                                         catch
                                                         {
                                                         }
                                                         finally
                                                         {
                                                             exceptionargs.Handled = true;
                                                         }
                                                     };

                if(EnableStartupLog())
                    strartupLogFile = CreateStartupLogFile();

                var isDebugMode = false;
                if(!Model.VPStartupMachine.Instance.CheckCommandLine(e.Args))
                {
                    const string invalidCommandLineError = "Invalid commandline parameter. If you see this error, SimaticManager does not pass the expected arguments";
                    this.WriteToLog(strartupLogFile, invalidCommandLineError);
                    MessageBox.Show(invalidCommandLineError, "Startup Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    Current.Shutdown(-1);
                    return;
                }

                isDebugMode = Model.VPStartupMachine.Instance.CheckTestmodus();
                WriteToLog(strartupLogFile, "Checked Testmode");
                VPEthercatModel.ForceEnableProcessImageConfiguration = isDebugMode;

                if (!Model.VPStartupMachine.Instance.PreInitializeModel())
                {
                    Current.Shutdown(-1);
                    return; 
                }

                WriteToLog(strartupLogFile, "PreInit successful");

                Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;

                if (!Model.VPStartupMachine.Instance.CheckLicence())
                {
                    Current.Shutdown(-1);
                    return; 
                }
                WriteToLog(strartupLogFile, "License checked");

                Current.ShutdownMode = ShutdownMode.OnLastWindowClose;

                if (!Model.VPStartupMachine.Instance.CheckAppInstance())
                {
                    WriteToLog(strartupLogFile, "App instance checked failed, Application is already executed");
                    Current.Shutdown(-1);
                    return; // Allready running an instance
                }
                WriteToLog(strartupLogFile, "App instance checked");

                Model.VPStartupMachine.Instance.ShowSplashScreen();
                WriteToLog(strartupLogFile, "SplashScreen displayed");

                Model.VPStartupMachine.Instance.Model.IsDeveloperModeActive = isDebugMode;
                Model.VPStartupMachine.Instance.InitializeModel();
                WriteToLog(strartupLogFile, "Model initialized");

                if (isDebugMode)
                {
                    WriteToLog(strartupLogFile, "Start DebugMode");
                }

                Model.VPStartupMachine.Instance.StartProductModus(isDebugMode);
                WriteToLog(strartupLogFile, "Application started in Product Mode");

                Model.VPStartupMachine.Instance.LoadConfiguration(true);

                if (isDebugMode)
                    ((IVPEthercatConfiguration)Model.VPStartupMachine.Instance.Model.EthercatConfiguration).EthercatModelInstance.EcMainDialogViewModel.Logger.LogInfo(Model.VPStartupMachine.Instance.Model.VersionInfoAcontisDelivery);

                WriteToLog(strartupLogFile, Model.VPStartupMachine.Instance.Model.VersionInfoAcontisDelivery);
                WriteToLog(strartupLogFile, "Configuration loaded,startup finished");
            }
            catch (VPInitializationException initException)
            {
                Model.VPStartupMachine.Instance.CloseSplashScreen();
                MessageBox.Show(initException.Message, EcLanguageManager.Instance.GetText(29127), MessageBoxButton.OK, MessageBoxImage.Error);
                WriteExceptionToFile(null, new UnhandledExceptionEventArgs(initException, false));
                WriteToLog(strartupLogFile, initException.Message);
                if (Current != null) Current.Shutdown(-1);
            }
            catch (Exception ex)
            {
                Model.VPStartupMachine.Instance.CloseSplashScreen();
                MessageBox.Show(ex.Message, EcLanguageManager.Instance.GetText(3201), MessageBoxButton.OK, MessageBoxImage.Error);
                WriteExceptionToFile(null, new UnhandledExceptionEventArgs(ex, false));
                WriteToLog(strartupLogFile, ex.Message);
                if (Current != null) Current.Shutdown(-1);
            }
            finally
            {
                if (strartupLogFile != null) strartupLogFile.Close();
            }
        }

        private static void WriteExceptionToFile(object sender, UnhandledExceptionEventArgs args)
        {
            WriteExceptionToFile(sender, args.ExceptionObject as Exception); // ExceptionObject can be System.__ComObject, so not cast all the time
        }

        private static void WriteExceptionToFile(object sender, Exception exception)
        {
            if (exception != null)
            {
                var fileDest = System.IO.File.CreateText(string.Format(@"{0}\crashLog.txt", AppDomain.CurrentDomain.BaseDirectory));
                var fileMessage = exception.Message + "\n\n" + exception.StackTrace;
                fileDest.Write(fileMessage);

                if (exception.InnerException != null)
                {
                    exception = exception.InnerException;
                    fileMessage = string.Format("{0}\n\n{1}", exception.Message, exception.StackTrace);
                    fileDest.Write(fileMessage);
                }

                fileDest.Close();
            }
        }

        /// <summary>
        /// Enable startup log.
        /// </summary>
        internal Boolean EnableStartupLog()
        {
            if (System.IO.File.Exists(System.IO.Path.Combine(EcEniEngine.EcDefaultFileIo.GetInstallDir(), "EnableStartupLog")))
            {
                return true;
            }
            return false;
        }
        private System.IO.TextWriter CreateStartupLogFile()
        {
            return System.IO.File.CreateText(string.Format(@"{0}\StartupLog.txt", AppDomain.CurrentDomain.BaseDirectory));
        }

        private void WriteToLog(System.IO.TextWriter logFile, string text, params object[] parameter)
        {
            if (logFile != null) logFile.Write(string.Format("{0}:\t{1}\r\n",DateTime.Now,text), parameter);
            if (logFile != null) logFile.Flush();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
        }

        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Pelnolia.Fieldbus.EtherCAT.EtherCATManager;component/app.xaml", System.UriKind.Relative);
            
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}

#pragma warning restore 1591
