/*
 * Connects PLC project data with an EtherCAT configurator. Init reads the project information,
 * InitializeEtherCatConfiguration builds the plugin, master and configuration from it, and Compile
 * turns the address configuration into system data blocks. Initialization runs lazily from
 * LoadConfig or OpenEtherCatConfigurator, and a flag keeps it from running twice; later steps rely
 * on EthercatMaster and SimInfo being set. Compiled blocks reach the project through InsertSdbs,
 * which deletes the old ones first. SaveConfig and LoadConfig move the configuration to and from
 * the file named in the project data.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using System.Reflection;
using System.IO;
using System.Windows;
using Pelnolia.Fieldbus.EtherCAT.Addon;
using Pelnolia.Fieldbus.VPEtherCAT.Model.AddressManager;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Masters;
using Pelnolia.Fieldbus.VPEtherCAT.UI.Plugin;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPPlugins;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using EcView;
using EcResources.Language;
using EcViewModel.DialogService;
using EcEniEngine;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBox = System.Windows.MessageBox;
using Pelnolia.Fieldbus.VPEtherCAT.Model;
using static EcCore.EcErrorStates;
using System.ComponentModel;
using EcViewModel;
using System.Security.Principal;

namespace Pelnolia.Fieldbus.EtherCAT.EtherCATManager
{
    public class VPModelView : VPObject
    {
        /// <summary>
        /// Set once InitializeEtherCatConfiguration finishes. Init clears it, so after Init the
        /// next load or open rebuilds the plugin and master.
        /// </summary>
        private bool _isEtherCatConfigurationInitialized;
        

        public MainDialog ConfigurationDialog { get; set; }

        
        public VPBusImageVM BusImage { get; set; }

        public VPSimaticInfo SimInfo { get; set; }

        public IVPEcmEthercatMasterElement EthercatMaster { get; set; }

        public IVPEcmEthercatConfiguration EthercatConfiguration
        {
            // Null until InitializeEtherCatConfiguration creates the master, and also null if the
            // master's configuration does not implement this interface.
            get { return EthercatMaster?.EthercatConfiguration as IVPEcmEthercatConfiguration; }
        }
        
        public VPEthercatPlugin EthercatPlugin { get; set; }

        public IEnumerable<IVPS7SystemDataBlock> SystemDataBlocks
        {
            get
            {
                // Yields nothing rather than failing while no configuration exists or its block
                // list is null. The sequence is lazy and rereads the current block list on each
                // enumeration.
                if ((EthercatConfiguration != null) &&
                    (EthercatConfiguration.SdbManager.SystemDataBlocks != null))
                {
                    foreach (var sdb in EthercatConfiguration.SdbManager.SystemDataBlocks)
                    {
                        yield return sdb;
                    }
                }
            }
        }     

        public string VersionInfoEtherCatManager
        {
            get
            {
                // Default name used when the assembly cannot be found. If reading the product
                // attribute throws, the assembly's full name is appended in brackets instead.
                var productName = "SPEED7 EtherCAT Manager";
                
                var assembly = Assembly.GetAssembly(typeof(VPModelView));
                if (assembly != null)
                {
                    try
                    {
                        productName = GetProductVersionInfo(productName, assembly);
                    }
                    catch
                    {
                        productName += string.Format(" [ {0} ]", assembly.FullName);
                    }
                }

                return productName;
            }
        }

        public string VersionInfoAcontisLibrary
        {
            get
            {
                // Same fallback scheme as the manager version, applied to the assembly that
                // defines EcConfigDevice.
                var productName = "Acontis";

                var assembly = Assembly.GetAssembly(typeof(EcConfigDevice));
                if (assembly != null)
                {
                    try
                    {
                        productName = GetProductVersionInfo(productName, assembly);
                    }
                    catch
                    {
                        productName += string.Format(" [ {0} ]", assembly.FullName);
                    }
                }

                return productName;
            }
        }

        public string VersionInfoAcontisDelivery
        {
            get { return "EtherCAT SDK - Version = 2.9.9"; }
        }

        public bool IsS7ProjectValid
        {
            get { return SimInfo.Status; }
        }

        /// <summary>
        /// Set false by Init. When true, an unsupported classic PLC type is replaced instead of
        /// stopping initialization.
        /// </summary>
        public bool IsDeveloperModeActive { get; set; }

        public static string Simatic317PlcTypeIdentifier
        {
            // Matched with Contains against the PLC type text, so a type such as "317-2 PN/DP"
            // selects this identifier.
            get { return "317"; }
        }

        public static string Simatic315PlcTypeIdentifier
        {
            get { return "315"; }
        }

        public static string SlioNetPlcTypeName
        {
            get { return "CPU 015-CEFNR00"; }
        }

        public void Init()
        {
            // Resets the lazy-initialization flag and developer mode, then reloads all project
            // information; the project data read here feeds every later step.
            _isEtherCatConfigurationInitialized = false;
            IsDeveloperModeActive = false;
            SimInfo = new VPSimaticInfo();
            SimInfo.GetAllSimaticInfo();
        }

        internal void InitializeEtherCatConfiguration()
        {
            // The plugin is initialized and its factories registered before the master is created.
            // The configuration reached through EthercatConfiguration only exists once the master
            // is assigned.
            EthercatPlugin = new VPEthercatPlugin();
            EthercatPlugin.Initialize(null, null);
            EthercatPlugin.RegisterItemsForFactories();

            EthercatMaster = new VPEcmEthercatMasterElement();
            // Without a PLC type, the configuration's type, bus name and bus number are left as
            // they are and initialization continues.
            if (!string.IsNullOrEmpty(SimInfo.Data.PlcType))
            {
                if (SimInfo.Status)
                {
                    switch (SimInfo.Data.PlcSystemFamilyType)
                    {
                        case VPSimaticData.EVPPlcSystemFamily.Classic:
                            {
                                // Only two classic types pass. For any other, developer mode
                                // overwrites the stored type; otherwise initialization stops with
                                // an unsupported-PLC error.
                                if (!SimInfo.Data.PlcType.Contains("315-2 PN/DP") &&
                                    !SimInfo.Data.PlcType.Contains("317-2 PN/DP"))
                                {
                                    //Only for debugging purposes
                                    if (!IsDeveloperModeActive)
                                    {
                                        throw new VPInitializationException(
                                            EcLanguageManager.Instance.GetText((long) LanguageConst.ErrorList.ErrorTxt
                                                .Error_ECCFG_UnsupportedPlc));
                                    }
                                    else
                                    {
                                        SimInfo.Data.PlcType = "317-2 PN/DP";
                                    }
                                }
                                else
                                {
                                    // Any type containing the first identifier maps to it; every
                                    // other accepted type maps to the second.
                                    EthercatConfiguration.PlcType = SimInfo.Data.PlcType.Contains(Simatic317PlcTypeIdentifier)
                                        ? Simatic317PlcTypeIdentifier
                                        : Simatic315PlcTypeIdentifier;
                                }
                            }
                            break;
                        case VPSimaticData.EVPPlcSystemFamily.Slio:
                            EthercatConfiguration.PlcType = SlioNetPlcTypeName;
                            break;
                        default:
                            throw new
                                VPInitializationException(
                                    EcLanguageManager.Instance.GetText((long)LanguageConst.ErrorList.ErrorTxt.Error_ECCFG_UnsupportedPlc));
                    }
                }
                else
                {
                    // When the project status is not valid, the type falls back to the same fixed
                    // name used for the Slio family, whatever family was reported.
                    EthercatConfiguration.PlcType = SlioNetPlcTypeName;
                }

                EthercatConfiguration.NameOfBussystem = SimInfo.Data.PlcName;
                EthercatConfiguration.NumberOfBussystem = (int)SimInfo.Data.IoSystemNumber;
            }

            // A failed configuration Init aborts with an error and leaves the initialized flag
            // false, so the next load or open retries from the start.
            if (!EthercatMaster.EcmEthercatConfiguration.Init())
            {
                throw new
                    VPInitializationException(
                        EcLanguageManager.Instance.GetText((long) LanguageConst.ErrorList.ErrorTxt
                            .Error_ECCFG_NoValidMasterConfig));
            }

            // Address areas default to 2048; a model description containing the first identifier
            // raises both to 4096.
            EthercatMaster.MaxInputAddressArea = 2048;
            EthercatMaster.MaxOutputAddressArea = 2048;
            if (EthercatConfiguration.EthercatModelInstance.EcEmiProperties.Description.Contains(Simatic317PlcTypeIdentifier))
            {
                //317 2 PN/DP has a process image size of 4096 at minimum
                EthercatMaster.MaxInputAddressArea = 4096;
                EthercatMaster.MaxOutputAddressArea = 4096;
            }

            // Image sizes are copied here once, while the bus image reads slaves through its
            // parent on every access.
            BusImage = new VPBusImageVM
            {
                ParentVm = this,
                InputImageSize = SimInfo.Data.InputProcessImageSize,
                OutputImageSize = SimInfo.Data.OutputProcessImageSize
            };

            // The address manager receives the project's range lists and image sizes before the
            // manager is started with the master.
            EthercatConfiguration.AdressManager.S7BussystemInputAddressRanges =
                SimInfo.Data.S7InputAddressRanges;
            EthercatConfiguration.AdressManager.S7BussystemOutputAddressRanges =
                SimInfo.Data.S7OutputAddressRanges;
            EthercatConfiguration.AdressManager.InputProcessImageSize = SimInfo.Data.InputProcessImageSize;
            EthercatConfiguration.AdressManager.OutputProcessImageSize = SimInfo.Data.OutputProcessImageSize;
            EthercatPlugin.InitializeEthercatManager(EthercatMaster);

            // Null if the plugin content is of another type.
            ConfigurationDialog = EthercatPlugin.Content as MainDialog;
            _isEtherCatConfigurationInitialized = true;
        }

        /// <summary>
        /// compiles the address configuration; not possible when the configuration is missing, not initialized or in error state
        /// </summary>
        public bool Compile()
        {
            // Compiling also needs the configuration's own initialization flag and no error state
            // set on the main dialog view model. Failing any of these checks returns false without
            // compiling.
            if (EthercatConfiguration == null ||
               !EthercatConfiguration.IsInitialize ||
               EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.ErrorStates.IsErrorStateSet(
                   EErrorState.Set))
            {
                return false;
            }
            //Set real s7 configuration to acontis library
            EthercatConfiguration.AdressManager.S7BussystemInputAddressRanges = SimInfo.Data.S7InputAddressRanges;
            EthercatConfiguration.AdressManager.S7BussystemOutputAddressRanges = SimInfo.Data.S7OutputAddressRanges;
            EthercatConfiguration.Compile();

            //Update binaries, if configuration could be compiled have to read in s7 config again (sdb stream), process 
            //image size may have changed, sizes of input and output offsets may have changed
            if (EthercatConfiguration.AdressManager.IsAdressConfigurationValid)
            {
                // Each block's stream is regenerated only after a valid result. Dependent
                // properties, including Binaries, are then announced so bound views refresh.
                foreach (IVPS7SystemDataBlock sdb in SystemDataBlocks)
                {
                    sdb.PgFormat.CreateStream();
                }
                OnPropertyChanged("EthercatConfiguration");
                OnPropertyChanged("SystemDataBlocks");
                OnPropertyChanged("Binaries");
                OnPropertyChanged("BusImage");
                OnPropertyChanged("SimInfo");
            }

            // Read again after the compile, so it reports the result of this compile.
            return EthercatConfiguration.AdressManager.IsAdressConfigurationValid;
        }

        internal void DeleteAllAddresseAndCompile()
        {
            if (EthercatConfiguration == null)
            {
                return;
            }
            // The flag is raised only for this one compile, and Compile's result is not used.
            // Nothing happens while no configuration exists.
            EthercatConfiguration.AdressManager.DeleteAllAddressFlag = true;
            Compile();
            EthercatConfiguration.AdressManager.DeleteAllAddressFlag = false;
        }

        internal byte[] GetWldBytes()
        {
            // Builds one binary stream from the configuration's current system data blocks; a
            // configuration must exist.
            VPS7WldDataBlock wld = new VPS7WldDataBlock();
            return wld.CreateBinaryStream(EthercatConfiguration.SdbManager.SystemDataBlocks);
        }

        #region Interaction with Environment
        public void SaveConfiguration(string fileName)
        {
            // Saves directly to the given path, without the backup step used by SaveConfig.
            EthercatConfiguration.SaveConfiguratorProjectAs(fileName);
        }

        /// <summary>
        /// before call compiled address configuration
        /// </summary>
        public bool InsertSdbs()
        {
            // The project data receives the block sequence even when insertion is refused below.
            // The sequence is lazy, so it is enumerated from the configuration when consumed.
            SimInfo.Data.Sdbs = SystemDataBlocks;

            if (SimInfo.Status &&
                EthercatConfiguration.AdressManager.IsAdressConfigurationValid)
            {
                // Old blocks must be deleted successfully before new ones are inserted. A failed
                // delete has already shown an error box and makes this return false.
                if (DeleteSdbs())
                {
                    SimInfo.InsertSdbs();
                    return true;
                }
            }
            return false;
        }

        public bool DeleteSdbs()
        {
            bool ok = true;

            if (!SimInfo.DeleteSdBs())
            {
                EcLanguageManager langManager = EcLanguageManager.Instance;
                // Blocks until the user closes the error box; the caller only sees false.
                MessageBox.Show(langManager.GetText((long)LanguageConst.ErrorList.ErrorTxt.Error_CopyWldToCpu), langManager.GetText((long)LanguageConst.ErrorList.ErrorTxt.Error_Message), MessageBoxButton.OK, MessageBoxImage.Error);
                ok = false;
            }

            return ok;
        }

        public void SaveConfig()
        {
            string filePath = SimInfo.Data.ConfigFile;
            // An existing file is copied aside and deleted before saving; if the save fails the
            // copy is put back.
            if (File.Exists(filePath))
            {
                // GetTempFileName creates an empty file, so the copy needs overwrite set to true.
                string backupPath = Path.GetTempFileName();
                File.Copy(filePath, backupPath, true);
                try
                {
                    File.Delete(filePath);
                    EthercatConfiguration.SaveConfiguratorProjectAs(filePath);
                }
                catch
                {
                    // Restores the original file, then rethrows with the original stack; the
                    // finally block removes the temporary copy on both paths.
                    File.Copy(backupPath, filePath, true);
                    throw;
                }
                finally
                {
                    File.Delete(backupPath);
                }
            }
            else
            {
                EthercatConfiguration.SaveConfiguratorProjectAs(filePath);
            }
        }

        public void LoadConfig(bool asyncLoad = true)
        {
            string filePath = SimInfo.Data.ConfigFile;
            // A missing file is ignored without a message.
            if (File.Exists(filePath))
            {
                Stream fileStream=null;
                try
                {
                    // The first load triggers full initialization. Its failures end up in the same
                    // message box as file errors instead of propagating.
                    if (!_isEtherCatConfigurationInitialized)
                    {
                        InitializeEtherCatConfiguration();
                    }

                    fileStream=File.Open(filePath, FileMode.Open, FileAccess.Read);                    
                    // The stream, path and async flag are passed on, and the stream is closed in
                    // finally once this call returns.
                    EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.LoadConfigurationWithBackup(fileStream, filePath, asyncLoad);  
                }
                catch (Exception ex)
                { 
                    // Shows the path and exception text in a formatted error box; the exception is
                    // not rethrown.
                    MessageBox.Show(string.Format(EcLanguageManager.Instance.GetText((long)LanguageConst.ErrorList.ErrorTxt.Error_ECCFG_InvalidProjectFile), filePath, ex.Message), EcLanguageManager.Instance.GetText((long)LanguageConst.ErrorList.ErrorTxt.Error_Message), MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    if (fileStream != null)
                    {
                        fileStream.Close();
                    }
                }
            }
        }

        internal void OnClose()
        {
            // Releases all model instances and both registered dialog singletons before shutting
            // down the WPF application.
            VPEthercatModelManager.Instance.KillAllInstances();
            EcViewModel.DialogService.ServiceLocator.UnRegisterSingleton<EcViewModel.DialogService.IWindowViewModelMappings, EcView.WindowViewModelMappings>();
            EcViewModel.DialogService.ServiceLocator.UnRegisterSingleton<EcViewModel.DialogService.IDialogService, EcViewModel.DialogService.DialogService>();
            System.Windows.Application.Current.Shutdown();
        }

        internal void OpenEtherCatConfigurator()
        {
            if (!_isEtherCatConfigurationInitialized)
            {
                InitializeEtherCatConfiguration();
            }
            // Modal. The configuration is compiled after the dialog closes, and the compile result
            // is ignored.
            ConfigurationDialog.ShowDialog();
            Compile();
        }

        public void SetupIpConfiguration()
        {
            // With a CP address, this selects the PG/OP option and clears the other two. If any
            // assignment throws, the PG/OP address is only kept non-null.
            if (SimInfo.Data.IpAddressCp != null)
            {
                try
                {
                    EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.DevicePropertiesTabViewModel.PgOpEthernetIpAddress = SimInfo.Data.IpAddressCp.ToString();
                    EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.DevicePropertiesTabViewModel.CustomIpAddress = SimInfo.Data.IpAddressCp.ToString();
                    EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.DevicePropertiesTabViewModel.IsEcMasterSystemSelected = false;
                    EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.DevicePropertiesTabViewModel.IsCustomIpAddressSelected = false;
                    EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.DevicePropertiesTabViewModel.IsPgOpSelected = true;
                }
                catch (Exception)
                {
                    if (EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.DevicePropertiesTabViewModel.PgOpEthernetIpAddress == null)
                    {
                        EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.DevicePropertiesTabViewModel.PgOpEthernetIpAddress = string.Empty;
                    }
                }
            }

            // Applied independently of the CP address; it sets the master-system address but also
            // clears the master-system selection.
            if (SimInfo.Data.IpAddressProfinetController != null)
            {
                EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.DevicePropertiesTabViewModel.EcMastersystemIpAddress = SimInfo.Data.IpAddressProfinetController.ToString();
                EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.DevicePropertiesTabViewModel.IsEcMasterSystemSelected = false;
            }
        }
        #endregion

        #region Helper Functions

        /// <summary>
        /// get product version info
        /// </summary>
        private static string GetProductVersionInfo(string productName, Assembly assembly)
        {
            // Both arguments must be present; the callers catch the exception and fall back to the
            // assembly name.
            if ((null == assembly) ||
                (string.IsNullOrEmpty(productName)))
            {
                throw new ArgumentNullException();
            }
            
            var value = string.Empty;

            var attribs = assembly.GetCustomAttributesData();
            foreach (var attrib in attribs)
            {
                // Matches the attribute by its text and takes the first argument of the first
                // product attribute as the name; without one, the passed name stays.
                if (attrib.ToString().IndexOf("AssemblyProductAttribute", StringComparison.Ordinal) != -1)
                {
                    productName = attrib.ConstructorArguments[0].Value.ToString();
                    break;
                }
            }
            // A standard full name has the form name, version, culture, key token, so part one is
            // the " Version=…" entry. With three or fewer parts the result is an empty string.
            var temp = assembly.FullName.Split(',');
            if (temp.Length > 3)
            {
                value = string.Format("{0} - {1}", productName, temp[1]);
            }

            return value;
        }
        #endregion
    }
}
