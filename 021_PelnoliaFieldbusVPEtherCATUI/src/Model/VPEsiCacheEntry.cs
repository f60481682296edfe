/*
 * Holds the text fields of one ESI catalogue entry for display; all values are set by the caller,
 * and Path is derived from the attached ESI file.
 */
using System.IO;
using EcViewModel.DialogsVM;

namespace Pelnolia.Fieldbus.VPEtherCAT.UI.Model
{
    public class VPEsiCacheEntry
    {
        public string Name { get; set; }

        public string Order { get; set; }

        public string Vendor { get; set; }

        public string Type { get; set; }

        public string Family { get; set; }

        public string EsiVersion { get; set; }

        public string File { get; set; }

        public string Language { get; set; }

        public string LanguageId { get; set; }

        public string CountOfDevices { get; set; }

        public EditEsiFilesDialogFile EsiFile { get; set; }

        public string Path
        {
            get
            {
                // Empty when no file is attached; otherwise the file's directory, e.g.
                // "esi/vendor.xml" gives "esi".
                if (EsiFile != null)
                {
                    return System.IO.Path.GetDirectoryName(EsiFile.Path);    
                }

                return string.Empty;
            }
        }
    }
}
