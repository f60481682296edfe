/*
 * Represents one vendor in the ESI file dialog. The first read of Files builds the vendor's file
 * list from the manager, puts each device under the file whose Id equals its FileId, and keeps
 * that list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using EcEniEngine;

namespace EcViewModel.DialogsVM
{
    /// <summary>
    /// One vendor in the ESI file dialog. Its files and their devices are read from the ESI
    /// cache on first access.
    /// </summary>
    public class EditEsiFilesDialogVendor
    {
        private readonly EcEsiManager _esiManager;
        private readonly uint _vendorId;
        /// <summary>
        /// Null until Files is first read; the same list is returned afterwards, so later manager
        /// changes do not show.
        /// </summary>
        private List<EditEsiFilesDialogFile> _files;

        public EditEsiFilesDialogVendor(EcEsiManager esiManager, uint vendorId)
        {
            _esiManager = esiManager;
            _vendorId = vendorId;
        }

        public BitmapImage Icon { get; set; }

        public string Name { get; set; }

        public List<EditEsiFilesDialogFile> Files
        {
            get
            {
                if (_files == null)
                {
                    // Read once for the vendor and filtered per file; a device matching none of
                    // the vendor's files appears under none.
                    var devices = _esiManager.GetDevicesByVendorId(_vendorId);
                    _files = _esiManager.GetEsiFilesByVendorId(_vendorId)
                        .Select(file => new EditEsiFilesDialogFile(file, devices.Where(device => device.FileId == file.Id).ToList()))
                        .ToList();
                }
                return _files;
            }
        }
    }
}
