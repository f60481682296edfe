using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using EcCore;
using EcEniEngine;
using EcViewResources;

namespace EcViewModel
{
    /// <summary>
    /// Settings of the view models that the program and its plug-ins set at start (through
    /// PluginManager) and the dialogs keep for the session, and the shared status icons.
    /// </summary>
    public static class ViewModelSettings
    {
        static ViewModelSettings()
        {
            CaptureFileSettings = new CaptureFileSettingsData();
            CaptureFileCollectSettings = new EcCaptureFile.CollectSettings();
            ProjectTemplate = new ProjectTemplateSettings();
            HiddenCoreCodes = new List<EcCoreCode>();
            HiddenEniEngineCodes = new List<EcEniEngineCode>();
            PluginSearchMask = "*Plugin*.dll";
            // Text ids: titles 7401-7403, file filters 7411-7413.
            VariablesExportFormats = new List<VariablesExportFormat>
            {
                new VariablesExportFormat { Type = "CSV", Name = 7401, Filter = 7411, FileName = "Variables.csv" },
                new VariablesExportFormat { Type = "PLC", Name = 7402, Filter = 7412, FileName = "Variables.h" },
                new VariablesExportFormat { Type = "PDLAYOUT", Name = 7403, Filter = 7413, FileName = "PdLayout.h" }
            };
        }

        public static BitmapImage ConfigDeviceIcon => EcIconManager.Instance["device.png"];

        public static BitmapImage StatusIconConfig => EcIconManager.Instance["config.png"];

        public static BitmapImage DiagDeviceInitIcon => EcIconManager.Instance["init.png"];

        public static BitmapImage DiagDevicePreOpIcon => EcIconManager.Instance["preop.png"];

        public static BitmapImage DiagDeviceSafeOpIcon => EcIconManager.Instance["safeop.png"];

        public static BitmapImage DiagDeviceOpIcon => EcIconManager.Instance["op.png"];

        /// <summary>
        /// Index of the vendor last chosen in the slave select dialog; 0 or less means none.
        /// </summary>
        public static int LastSelectedVendorOfSlaveSelectDialog { get; set; }

        public static List<VariablesExportFormat> VariablesExportFormats { get; private set; }

        /// <summary>
        /// Analyzer mode: the program shows recorded (captured) data and never drives a master.
        /// </summary>
        public static bool UseEcLyserMode { get; set; }

        public static bool UseSingleInstanceMode { get; set; }

        public static bool UseTopologyView { get; set; }

        public static bool UseWutMode { get; set; }

        public static bool AutoSaveConfig { get; set; }

        public static string WorkingDirectory { get; set; }

        /// <summary>
        /// File pattern of the plug-in assemblies in the install folder; empty loads none.
        /// </summary>
        public static string PluginSearchMask { get; set; }

        public static List<EcCoreCode> HiddenCoreCodes { get; private set; }

        public static List<EcEniEngineCode> HiddenEniEngineCodes { get; private set; }

        public static CaptureFileSettingsData CaptureFileSettings { get; private set; }

        public static EcCaptureFile.CollectSettings CaptureFileCollectSettings { get; private set; }

        public static ProjectTemplateSettings ProjectTemplate { get; private set; }

        public class CaptureFileSettingsData
        {
            public string Folder { get; set; }

            public bool AddIpAddressToFileName { get; set; }

            public string IpAddress { get; set; }

            /// <summary>
            /// A new file name in Folder from the current time, with the IP address when
            /// AddIpAddressToFileName is set.
            /// </summary>
            public string GenerateFileName()
            {
                string name = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                if (AddIpAddressToFileName && !string.IsNullOrEmpty(IpAddress))
                    name += "_" + IpAddress.Replace('.', '_').Replace("(", "").Replace(")", "");
                return Path.Combine(Folder ?? "", name + "." + (EcDefaultSettings.CaptureFileExtension ?? "").TrimStart('.'));
            }
        }

        public class ProjectTemplateSettings
        {
            public bool Activate { get; set; }

            public bool IgnoreRevision { get; set; }

            public string Path { get; set; }
        }
    }
}
