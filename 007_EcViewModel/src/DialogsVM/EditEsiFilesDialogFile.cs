using System.Collections.Generic;
using EcEniEngine;

namespace EcViewModel.DialogsVM
{
    /// <summary>
    /// One ESI file of a vendor in the ESI file dialog, with the devices that it describes.
    /// </summary>
    public class EditEsiFilesDialogFile
    {
        public EditEsiFilesDialogFile(EcEsiManager.EsiFile file, List<EcEsiManager.Device> devices)
        {
            Path = file.Path;
            FileName = file.FileName;
            Version = file.Version;
            Devices = devices;
        }

        public string Path { get; private set; }

        public string FileName { get; private set; }

        public int? Version { get; private set; }

        public List<EcEsiManager.Device> Devices { get; private set; }
    }
}
