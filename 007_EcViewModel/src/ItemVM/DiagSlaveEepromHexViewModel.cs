/*
 * Lets the user view a slave's EEPROM as a hex dump and move its image between the slave, a binary
 * file and an image generated from an ESI entry. Upload, Load and Create each produce bytes and
 * pass them through ConvertByteArrayToHexView, which sets FileContent for display and keeps the
 * raw bytes in _lastBytes. Download and Save then use those stored bytes, not the displayed text,
 * so they act on the image converted last. Slave accesses run inside progress dialogs and are
 * refused while the slave is assigned to PDI and not in Init.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using EcViewModel.TreeVM;
using EcViewModel.DialogsVM;
using EcCore;
using EcEniEngine;
using EcResources;

using static System.Windows.MessageBoxButton;
using static System.Windows.MessageBoxImage;

namespace EcViewModel.ItemVM
{
    public class DiagSlaveEepromHexViewModel : ViewModelBase
    {
        #region Fields

        // MEMBERS

        private readonly DeviceViewModel _deviceVm;
        private readonly EcSlave _slave;

        /// <summary>
        /// Display text only: Download and Save are enabled by it being non-empty but take their
        /// data from _lastBytes.
        /// </summary>
        private string _fileContent;
        /// <summary>
        /// Passed as the timeout to the complete EEPROM read and write.
        /// </summary>
        private uint _timeout;
        /// <summary>
        /// Number of bytes Upload asks for; it starts as the slave's configured EEPROM size.
        /// </summary>
        private uint _dataSize;
        /// <summary>
        /// Raw bytes of the image currently shown, set at the end of each completed conversion.
        /// </summary>
        private byte[] _lastBytes;

        private RelayCommand _uploadCommand;
        private RelayCommand _downloadCommand;
        private RelayCommand _loadCommand;
        private RelayCommand _saveCommand;
        private RelayCommand _createCommand;

        #endregion

        #region Properties

        // PROPERTIES

        public string FileContent
        {
            get
            {
                return _fileContent;
            }
            set
            {
                if (_fileContent != value)
                {
                    _fileContent = value;
                    OnPropertyChanged("FileContent");
                }
            }
        }

        public uint Timeout
        {
            get
            {
                return _timeout;
            }
            set
            {
                if (_timeout != value)
                {
                    _timeout = value;
                    OnPropertyChanged("Timeout");
                }
            }
        }

        public uint DataSize
        {
            get
            {
                return _dataSize;
            }
            set
            {
                if (_dataSize != value)
                {
                    _dataSize = value;
                    OnPropertyChanged("DataSize");
                }
            }
        }

        private bool CanUpload
        {
            get
            {
                return true;
            }
        }

        private bool CanDownload
        {
            get
            {
                // Tied to the text rather than to _lastBytes; an empty image gives empty text and
                // disables both Download and Save.
                return !string.IsNullOrEmpty(FileContent);
            }
        }

        private bool CanLoad
        {
            get
            {
                return true;
            }
        }

        private bool CanSave
        {
            get
            {
                return !string.IsNullOrEmpty(FileContent);
            }
        }

        private bool CanCreate
        {
            get
            {
                return true;
            }
        }

        public bool ShowCreateButton
        {
            get
            {
                // The create button is hidden in EcLyser mode, while the command itself stays
                // executable.
                return !ViewModelSettings.UseEcLyserMode;
            }
        }

        #endregion

        #region Lifecycle

        // CONSTRUCTOR & DESTRUCTOR

        public DiagSlaveEepromHexViewModel(DeviceViewModel deviceVm, EcSlave slave)
        {
            _deviceVm = deviceVm;
            _slave = slave;
            const uint timeout = 10000;
            // Set through the properties, so change notifications fire during construction.
            Timeout = timeout;
            DataSize = _slave.SettingsData.Settings.EepromSize;
        }

        public ICommand UploadCommand
        {
            get
            {
                return this._uploadCommand ?? (this._uploadCommand = new RelayCommand(
                    param =>
                    {
                        this.Upload();
                    },
                    param => this.CanUpload));
            }
        }

        public ICommand DownloadCommand
        {
            get
            {
                return this._downloadCommand ?? (this._downloadCommand = new RelayCommand(
                    param =>
                    {
                        this.Download();
                    },
                    param => this.CanDownload));
            }
        }

        public ICommand LoadCommand
        {
            get
            {
                return this._loadCommand ?? (this._loadCommand = new RelayCommand(
                    param =>
                    {
                        this.Load();
                    },
                    param => this.CanLoad));
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return this._saveCommand ?? (this._saveCommand = new RelayCommand(
                    param =>
                    {
                        this.Save();
                    },
                    param => this.CanSave));
            }
        }

        public ICommand CreateCommand
        {
            get
            {
                return this._createCommand ?? (this._createCommand = new RelayCommand(
                    param =>
                    {
                        this.Create();
                    },
                    param => this.CanCreate));
            }
        }
        #endregion

        #region Methods

        // METHODS
        
        private bool CheckAssignToPdi()
        {
            // True means the caller must stop. It is returned when the slave is set to be assigned
            // to PDI and its cached state is anything other than Init, after a warning box has
            // been shown.
            if (_slave.SettingsData.Settings.AssignToPdi && (_slave.GetSlaveStateByAddressFromCache() != EcEtherCatState.EInit))
            {
                DialogService.ServiceLocator.Resolve<DialogService.IDialogService>().ShowMessageBox(_deviceVm.MainDialogVm,
                    LangMan[3839].Text,
                    EcDefaultSettings.ProductName,
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                return true;
            }
            else
            {
                return false;
            }
        }

        private void Upload()
        {
            if (CheckAssignToPdi())
            {
                return;
            }
            // data stays null unless the progress action assigned it, and a null here is treated
            // as a failed upload.
            byte[] data = null;
            ProgressDialogViewModelHelper.Show(_deviceVm.MainDialogVm, LangMan[3837].Text, () =>
                {
                    data = DoUpload();
                }, false);

            if (data != null)
            {
                // On success both FileContent and _lastBytes are replaced by the uploaded image.
                FileContent = ConvertByteArrayToHexView(data);
            }
            else
            {
                _deviceVm.ShowMasterError(3830);
            }
        }

        private byte[] DoUpload()
        {
            byte[] data;

            // Reads DataSize bytes from EEPROM offset 0 in one call; a failed read yields null
            // rather than a partial buffer.
            if (EcSlaveDiagEeprom.Create(_slave).ReadCompleteEeprom(0x0, DataSize, out data, Timeout))
            {
                return data;
            }
            else
            {
                return null;
            }
        }

        private void Download()
        {
            if (CheckAssignToPdi())
            {
                return;
            }
            // The image written is the one last converted for display; text edited in FileContent
            // is never parsed back.
            var data = _lastBytes;
            if (data == null)
            {
                // Should never happen, just to be sure
                return;
            }

            var dlgService = DialogService.ServiceLocator.Resolve<DialogService.IDialogService>();

            var userPressedYes = dlgService.ShowMessageBox(_deviceVm.MainDialogVm,
                LangMan[3834].Text,
                EcDefaultSettings.ProductName,
                MessageBoxButton.YesNoCancel,
                MessageBoxImage.Question);

            // Only an explicit Yes continues; No, Cancel and closing the box all leave the EEPROM
            // untouched.
            if (userPressedYes != MessageBoxResult.Yes)
            {
                return;
            }

            bool result = false;
            // result stays false unless the progress action set it to true, so an action that did
            // not complete counts as a failed download.
            ProgressDialogViewModelHelper.Show(_deviceVm.MainDialogVm, LangMan[3838].Text, () =>
                {
                    result = DoDownload(data);
                }, false);

            if (result)
            {
                dlgService.ShowMessageBox(_deviceVm.MainDialogVm,
                    LangMan[3836].Text,
                    EcDefaultSettings.ProductName,
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);
            }
            else
            {
                _deviceVm.ShowMasterError(3835);
            }
        }

        private bool DoDownload(byte[] data)
        {
            var diagEeprom = EcSlaveDiagEeprom.Create(_slave);

            ushort stationAlias;
            // The station alias is read before the overwrite and written back afterwards, so it
            // survives an image that carries a different alias. If this first read fails, nothing
            // is written.
            if (!diagEeprom.ReadStationAliasAddress(out stationAlias))
            {
                return false;
            }

            // A failed complete write returns before the alias is restored.
            if (!diagEeprom.WriteCompleteEeprom(0x0, data, Timeout))
            {
                return false;
            }

            // Overall success is that of restoring the alias, the last of the three steps.
            return diagEeprom.WriteStationAliasAddress(stationAlias);
        }

        private void Load()
        {
            DialogService.IOpenFileDialog fileDlg = new DialogService.OpenFileDialogViewModel();
            fileDlg.FileName = "";
            fileDlg.Title = LangMan[3833].Text;
            fileDlg.Filter = LangMan[3832].Text;
            DialogService.IDialogService ds = DialogService.ServiceLocator.Resolve<DialogService.IDialogService>();
            // A cancelled dialog or an empty file name ends the load with no message.
            if (!ds.ShowOpenFileDialog(_deviceVm.MainDialogVm, fileDlg) || string.IsNullOrEmpty(fileDlg.FileName))
            {
                return;
            }

            string buffer = null;
            ProgressDialogViewModelHelper.Show(_deviceVm.MainDialogVm, LangMan[3827].Text, () =>
                {
                    // The file name is taken from the dialog object inside the progress action.
                    buffer = DoLoad(fileDlg.FileName);
                }, false);

            if (buffer != null)
            {
                // A loaded file replaces the display and _lastBytes just as an upload does.
                FileContent = buffer;
            }
            else
            {
                ds.ShowMessageBox(_deviceVm.MainDialogVm,
                    LangMan[3824].Text,
                    EcDefaultSettings.ProductName,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        private string DoLoad(string fileName)
        {
            try
            {
                // Any exception from reading the file, such as a missing path or denied access,
                // turns into null, which Load reports with an error box.
                var buffer = File.ReadAllBytes(fileName);
                return ConvertByteArrayToHexView(buffer);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void Save()
        {
            DialogService.ISaveFileDialog fileDlg = new DialogService.SaveFileDialogViewModel();
            // The suggested name is the slave's name with .bin appended.
            fileDlg.FileName = _slave.Name + ".bin";
            fileDlg.Title = LangMan[3831].Text;
            fileDlg.Filter = LangMan[3832].Text;
            DialogService.IDialogService ds = DialogService.ServiceLocator.Resolve<DialogService.IDialogService>();
            if(!ds.ShowSaveFileDialog(_deviceVm.MainDialogVm, fileDlg) || string.IsNullOrEmpty(fileDlg.FileName))
            {
                return;
            }

            bool saved = false;
            ProgressDialogViewModelHelper.Show(_deviceVm.MainDialogVm, LangMan[3828].Text, () =>
                {
                    // saved stays false unless the action ran and the write succeeded.
                    saved = DoSave(fileDlg.FileName);
                }, false);

            if (saved)
            {
                ds.ShowMessageBox(_deviceVm.MainDialogVm,
                    LangMan[3826].Text,
                    EcDefaultSettings.ProductName,
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);
            }
            else
            {
                ds.ShowMessageBox(_deviceVm.MainDialogVm,
                    LangMan[3825].Text,
                    EcDefaultSettings.ProductName,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        private bool DoSave(string fileName)
        {
            try
            {
                // Writes the stored raw bytes, not the hex text, so a saved file loads back to the
                // same image; any I/O exception is reported as false.
                File.WriteAllBytes(fileName, _lastBytes);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void Create()
        {
            // A separate application instance is built only for the selection dialog and is
            // disposed at the end of the using block. The temporary device and slaves belong to
            // it, not to the slave's own device.
            using (var appInstance = new EcAppInstance(null, null))
            {
                // The first EMI of the temporary instance is used to create the device the dialog
                // works on.
                var emi = appInstance.EmiManager.Emis[0];
                var device = EcDevice.CreateDevice(appInstance.Configuration, emi);
                appInstance.Configuration.AddDevice(device);

                var dialog = new SlaveSelectDialogViewModel(appInstance.EsiManager)
                {
                    Mode = SlaveSelectDialogViewModel.EMode.EEeprom
                };

                // Port C of the real slave decides which virtual layout is built: one for an EBus
                // port, one for a HotConnect port, and a default for anything else.
                var port = _slave.Ports.FirstOrDefault(p => p.Name == EcSlave.SlavePort.PortName.EPortC);
                if (port != null && port.Type == EcSlave.SlavePort.PortType.EEbus)
                {
                    // Create virtual 1100 -> select Terminal

                    var virtualBuscoupler = device.CreateSlave(2, 0x044c2c52, 0x00110000);
                    // If the coupler can't be created or has no valid ESI data, the ESI cache
                    // error is raised through the real slave's engine and no dialog is shown.
                    if (virtualBuscoupler == null
                        || !virtualBuscoupler.EniSlave.IsEsiInfoValid)
                    {
                        _slave.Device.AppInstance.EniEngine.Notify(EcEniEngineCode.EErrNoEsiEntryFoundInCache,
                                                                  "EK1100", 2, 0x044c2c52, 0x00110000);
                        return;
                    }

                    device.AppendSlave(virtualBuscoupler, false);

                    dialog.Slave = virtualBuscoupler;

                    dialog.Init();

                    // The dialog starts on the coupler's first EBus output port; FirstOrDefault
                    // leaves the selection null when there is none.
                    dialog.SelectedOutputPort =
                        dialog.OutputPorts.FirstOrDefault(o => o.Port.Type == EcSlave.SlavePort.PortType.EEbus);
                }
                else if (port != null && port.Type == EcSlave.SlavePort.PortType.EHotConnect)
                {
                    // Create virtual 1100 including child 1122-0080 -> select lichtbusbox054

                    var virtualBuscoupler = device.CreateSlave(2, 0x044c2c52, 0x00110000);
                    if (virtualBuscoupler == null
                        || !virtualBuscoupler.EniSlave.IsEsiInfoValid)
                    {
                        _slave.Device.AppInstance.EniEngine.Notify(EcEniEngineCode.EErrNoEsiEntryFoundInCache,
                                                                  "EK1100", 2, 0x044c2c52, 0x00110000);
                        return;
                    }

                    device.AppendSlave(virtualBuscoupler, false);

                    // The terminal uses a second set of identifiers and is checked the same way
                    // before it is attached.
                    var terminal = device.CreateSlave(2, 0x04622c52, 0x00110050);
                    if (terminal == null
                        || !terminal.EniSlave.IsEsiInfoValid)
                    {
                        _slave.Device.AppInstance.EniEngine.Notify(EcEniEngineCode.EErrNoEsiEntryFoundInCache,
                                                                  "EK1122-0080", 2, 0x04622c52, 0x00110050);
                        return;
                    }

                    // The terminal is attached to port D of the virtual coupler, and the dialog
                    // then works from the terminal's HotConnect output.
                    virtualBuscoupler.AppendSlave3(terminal, EcSlave.SlavePort.PortName.EPortD, false);

                    dialog.Slave = terminal;

                    dialog.Init();

                    dialog.SelectedOutputPort =
                        dialog.OutputPorts.FirstOrDefault(
                            o => o.Port.Type == EcSlave.SlavePort.PortType.EHotConnect);
                }
                else
                {
                    // Without an EBus or HotConnect port C, the dialog starts from the temporary
                    // device's root slave and its port D.
                    dialog.Slave = device.ProcessImage.GetSlave(device.RootSlave);

                    dialog.Init();

                    dialog.SelectedOutputPort =
                        dialog.OutputPorts.FirstOrDefault(o => o.Port.Name == EcSlave.SlavePort.PortName.EPortD);
                }

                // preset vendor
                var vendor = dialog.Vendors.FirstOrDefault(v => v.VendorId == _slave.VendorId);
                // The vendor list is preset to the real slave's vendor when the dialog offers it;
                // otherwise the dialog's own default stays.
                if (vendor != null)
                {
                    dialog.SelectedVendor = vendor;
                }

                DialogService.IDialogService ds = DialogService.ServiceLocator.Resolve<DialogService.IDialogService>();
                ds.ShowDialog(_deviceVm.MainDialogVm, dialog);

                // Any result other than 0 ends creation without touching the current image.
                if (dialog.DialogResult != 0)
                {
                    return;
                }

                List<EcEniSlave> selectedSlaves = dialog.GetSelectedEsiSlaves();
                // Only the first selected ESI slave is turned into an image; an empty selection
                // leaves everything unchanged and shows no message.
                if (selectedSlaves.Count > 0)
                {
                    var bytes = EcEsiToEeprom.CreateFromSlave(selectedSlaves[0]);
                    if (bytes != null)
                    {
                        // A generated image is displayed and becomes the bytes used by Download
                        // and Save.
                        FileContent = ConvertByteArrayToHexView(bytes);
                    }
                    else
                    {
                        ds.ShowMessageBox(_deviceVm.MainDialogVm,
                            LangMan[3841].Text,
                            EcDefaultSettings.ProductName,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a dump of 16 bytes per line: a four-digit hex offset and a colon, then each byte
        /// as two hex digits followed by a space, with an extra space before bytes 0 and 8, then
        /// the ASCII column. For the two bytes 0x41 0x42 the output is "0000: 41 42 ", then 43
        /// padding spaces, then " AB".
        /// </summary>
        private string ConvertByteArrayToHexView(byte[] data)
        {
            // Cleared first and set again only after the dump is built, so it never holds an
            // earlier image's bytes while a new one is being built.
            _lastBytes = null;

            List<string> sList = new List<string>();

            string strRight = ""; 

            uint counter = 0;
            foreach (byte b in data)
            {
                // At every 16th byte after the first, the finished line's ASCII column and a line
                // break are emitted before the next offset.
                if (counter % 16 == 0 && counter != 0)
                {
                    sList.Add(strRight); 
                    strRight = "";
                    sList.Add(Environment.NewLine);
                }
                if (counter % 16 == 0)
                {
                    // Offsets count bytes and print as four hex digits, so the second line starts
                    // with 0010:.
                    sList.Add(counter.ToString("X04") + ":");
                }
                // A space before byte 0 and byte 8 of each line separates the two 8-byte halves in
                // both the hex part and the ASCII column.
                if (counter % 8 == 0)
                {
                    sList.Add(" ");
                    strRight += " ";
                }
                sList.Add(b.ToString("X2"));
                // Only 0x21 through 0x7E are shown as characters; everything else, including the
                // space 0x20, shows as a dot.
                if (b < 0x21 || b > 0x7E)
                    strRight += ".";
                else
                    strRight += ((char)b).ToString();
                sList.Add(" ");
                counter++;
            }

            // The last line's ASCII column is never added inside the loop, so it is appended here.
            // strRight is empty only for an empty array, which yields an empty string.
            if (strRight.Length > 0)
            {
                // The last line is padded so that its ASCII column lines up with full lines: 3
                // characters for each missing byte, plus 1 for the half separator if byte 8 was
                // never reached. With 5 bytes the fill is 11 * 3 + 1 = 34 spaces, with 10 bytes it
                // is 6 * 3 = 18, and a full last line with remainder 0 gets none.
                int anz = data.Length % 16;
                if (anz > 0)
                {
                    if (anz <= 8)
                    {
                        anz = ((16 - anz) * 3) + 1;
                    }
                    else
                    {
                        anz = (16 - anz) * 3;
                    }
                }
                string strFill = "";
                for (int x = 0; x < anz; x++)
                    strFill += " ";
                sList.Add(strFill + strRight);    
            }

            _lastBytes = data;
            // The pieces are joined with no separator, since spaces and line breaks are already
            // entries of their own.
            return string.Join("", sList);
        }
        #endregion
    }
}
