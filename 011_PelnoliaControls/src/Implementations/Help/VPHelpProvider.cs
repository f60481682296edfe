/*
 * Opens a compiled HTML help file for WPF elements through the Windows Forms help viewer. The
 * static constructor binds the Help command on the FrameworkElement class, so any element whose
 * HelpTopic attached value is set can run it, and running it hands that topic to ShowHelpTopic.
 * The help file name is chosen from the device tool being started and the active language key,
 * then combined with the base help folder.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Controls.Implementations.Help {
    public class VPHelpProvider {
        public static VPHelpProvider Instance = new VPHelpProvider();

        public static readonly DependencyProperty HelpTopicProperty = DependencyProperty.RegisterAttached(
            "HelpTopic", typeof(string), typeof(VPHelpProvider));

        /// <summary>
        /// A class-level binding covers every FrameworkElement, so no element needs its own Help
        /// binding.
        /// </summary>
        static VPHelpProvider() {
            CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement),
                new CommandBinding(ApplicationCommands.Help, ShowHelpExecuted, ShowHelpCanExecute));
        }

        public static string GetHelpTopic(DependencyObject obj) => (string)obj.GetValue(HelpTopicProperty);

        public static void SetHelpTopic(DependencyObject obj, string value) => obj.SetValue(HelpTopicProperty, value);

        public string HelpFileName {
            get {
                // The OPC server configuration tool gets the OPC_ prefix and every other tool gets
                // VH_; for example, language key en gives VH_en.chm.
                switch (VPBindingManager.Instance.StartupArgumentManager.DeviceToolToStart) {
                    case EVPDeviceTools.OPCServerConfiguration:
                        return $"OPC_{VPLanguageManager.Instance.ActiveLanguageKey.Key}.chm";
                    default:
                        return $"VH_{VPLanguageManager.Instance.ActiveLanguageKey.Key}.chm";
                }
            }
        }

        public string HelpSourceFilePath => Path.Combine(VPFileManager.Instance.BasePathToHelpFiles, HelpFileName);

        public static bool ExistsHelpFile => File.Exists(Instance.HelpSourceFilePath);

        private VPHelpProvider() {
        }

        public static void ShowHelpTableOfContents() =>
            System.Windows.Forms.Help.ShowHelp(null, Instance.HelpSourceFilePath, HelpNavigator.TableOfContents);

        public static void ShowHelpTopic(string helpTopic) {
            if (!File.Exists(Instance.HelpSourceFilePath)) return;
            if (string.IsNullOrEmpty(helpTopic)) {
                ShowHelpTableOfContents();
                return;
            }
            // IndexOf finds the first period, so the last character is cut only when that first
            // period is also the last character: "Motor." becomes "Motor", but "a.b." is left
            // unchanged.
            if (helpTopic.IndexOf(".", StringComparison.Ordinal) == helpTopic.Length - 1) {
                helpTopic = helpTopic.Substring(0, helpTopic.Length - 1);
            }
            if (Equals("s7s.Main", helpTopic)) {
                ShowHelpTableOfContents();
                return;
            }
            // The topic is addressed inside the chm as file::/topic, and .htm is appended when it
            // is absent; for example, Motor with VH_en.chm gives VH_en.chm::/Motor.htm.
            helpTopic = Instance.HelpFileName + "::/" + helpTopic + (helpTopic.IndexOf(".htm", StringComparison.Ordinal) == -1 ? ".htm" : "");
            System.Windows.Forms.Help.ShowHelp(null, Instance.HelpSourceFilePath, HelpNavigator.Topic, helpTopic);
        }

        private static void ShowHelpCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            // An empty topic still enables the command, and running it then opens the table of
            // contents.
            if (GetHelpTopic(sender as FrameworkElement) != null) e.CanExecute = true;
        }

        private static void ShowHelpExecuted(object sender, ExecutedRoutedEventArgs e) => 
            ShowHelpTopic(GetHelpTopic(sender as FrameworkElement));
    }
}
