/*
 * Formats a CPU device as its tree caption followed by the localized state of its first Ethernet
 * PG/OP element in brackets. For example, a device captioned "CPU1" whose element has any
 * connected device yields "CPU1 (" plus text 5_000_038 plus ")", and text 5_000_037 is used
 * otherwise. Non-device values and devices without such an element give null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects.VPModuls;

namespace Pelnolia.Controls.Converters
{
    public class VPPlcToEthernetConnectionStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var cpuDevice = value as IVPCpuDevice;

            var ethernetElement = cpuDevice?.GetFirstEthernetPgOpElementFromCpuDevice();
            if (ethernetElement == null) return null;

            bool connectionOfElementIsUsed = ethernetElement.ConnectedDevices.Any();

            return cpuDevice.TreeCaption + " (" +
                       (connectionOfElementIsUsed
                           ? VPSystemLanguageManager.Instance.GetText(5_000_038 /*belegt*/, "@belegt")
                           : VPSystemLanguageManager.Instance.GetText(5_000_037 /*frei*/, "@frei")) +
                       ")";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
