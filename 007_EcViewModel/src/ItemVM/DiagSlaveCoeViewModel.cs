/*
 * Backs a view for reading and writing a single CoE entry of a slave, addressed by index and
 * subindex with a size and a complete-access flag. Each command creates a fresh EcSlaveDiagCoe
 * from the slave and calls it with the bound values. It then shows the result in ValueToRead or
 * reports a master error. Writing is enabled only outside capture-file mode and while the view
 * model is not disposing.
 */
using System.Windows.Input;
using EcViewModel.TreeVM;
using EcCore;
using EcEniEngine;
using EcResources;

namespace EcViewModel.ItemVM
{
    public class DiagSlaveCoeViewModel : ViewModelBase
    {
        #region Fields

        // MEMBERS

        private readonly DeviceViewModel _deviceVm;
        private readonly EcSlave _slave;

        /// <summary>
        /// Read and Write use these backing fields directly, so whatever the bound properties last
        /// set is what gets sent.
        /// </summary>
        private uint _index;
        private uint _subIndex;
        private uint _size;
        private bool _completeAccess;
        private string _valueToWrite;
        private string _valueToRead;

        private RelayCommand _readCommand;
        private RelayCommand _writeCommand;

        #endregion

        #region Properties

        // PROPERTIES

        public uint Index
        {
            get
            {
                return _index;
            }
            set
            {
                if (value != _index)
                {
                    _index = value;
                    OnPropertyChanged("Index");
                }
            }
        }

        public uint SubIndex
        {
            get
            {
                return _subIndex;
            }
            set
            {
                if (value != _subIndex)
                {
                    _subIndex = value;
                    OnPropertyChanged("SubIndex");
                }
            }
        }

        public uint Size
        {
            get
            {
                return _size;
            }
            set
            {
                if (_size != value)
                {
                    _size = value;
                    OnPropertyChanged("Size");
                }
            }
        }

        public bool CompleteAccess
        {
            get
            {
                return _completeAccess;
            }
            set
            {
                if (_completeAccess != value)
                {
                    _completeAccess = value;
                    OnPropertyChanged("CompleteAccess");
                }
            }
        }

        public string ValueToWrite
        {
            get
            {
                return _valueToWrite;
            }
            set
            {
                if (_valueToWrite != value)
                {
                    _valueToWrite = value;
                    OnPropertyChanged("ValueToWrite");
                }
            }
        }

        public string ValueToRead
        {
            get
            {
                return _valueToRead;
            }
            set
            {
                if (_valueToRead != value)
                {
                    _valueToRead = value;
                    OnPropertyChanged("ValueToRead");
                }
            }
        }

        private bool CanRead
        {
            get
            {
                // Reading is always allowed, including in capture-file mode.
                return true;
            }
        }

        private bool CanWrite
        {
            get
            {
                // Blocked while disposing and whenever the device runs from a capture file.
                return !IsDisposing && _deviceVm.IsNotCaptureFileMode;
            }
        }

        #endregion

        #region Lifecycle

        // CONSTRUCTOR & DESTRUCTOR

        public DiagSlaveCoeViewModel(DeviceViewModel deviceVm, EcSlave slave)
        {
            _deviceVm = deviceVm;
            _slave = slave;

            // Starting values are placed in the fields without notifications; bindings pick them
            // up on their first read.
            _index = 0x1018;
            _subIndex = 0x0;
            _size = 0x1;
            _completeAccess = false;
        }

        public ICommand ReadCommand
        {
            get
            {
                // Created lazily and cached, so every binding receives the same command object.
                return this._readCommand ?? (this._readCommand = new RelayCommand(
                    param =>
                    {
                        this.Read();
                    },
                    param => this.CanRead));
            }
        }

        public ICommand WriteCommand
        {
            get
            {
                return this._writeCommand ?? (this._writeCommand = new RelayCommand(
                    param =>
                    {
                        this.Write();
                    },
                    param => this.CanWrite));
            }
        }
        #endregion

        #region Methods

        // METHODS

        private void Read()
        {
            byte[] data;
            // No diag object is kept between calls: each read creates one and then discards it, so
            // nothing is shared with the write path.
            if (EcSlaveDiagCoe.Create(_slave).Read(_index, _subIndex, _size, _completeAccess, out data))
            {
                // Returned bytes become display text through the shared converter.
                ValueToRead = EcEniEngine.EcTypeConverter.ConvertByteArrayToString(data);
            }
            else
            {
                _deviceVm.ShowMasterError(3671);
            }
        }

        private void Write()
        {
            byte[] data = EcEniEngine.EcTypeConverter.ConvertStringToByteArray(ValueToWrite);
            // A null conversion ends the write without a request going out and without using the
            // error display.
            if (data == null)
            {
                return;
            }
            // Size and the complete-access flag are sent along with the converted data bytes.
            if (EcSlaveDiagCoe.Create(_slave).Write(_index, _subIndex, _size, _completeAccess, data))
            {
                // The input box is emptied only after a successful write, so a failed value stays
                // for correction.
                ValueToWrite = string.Empty;
            }
            else
            {
                _deviceVm.ShowMasterError(3670);
            }
        }
        #endregion
    }
}
