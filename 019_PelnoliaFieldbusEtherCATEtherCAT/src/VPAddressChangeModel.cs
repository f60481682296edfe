/*
 * Presents the input and output address ranges of a data object for editing, then writes the edits
 * back. Assigning IoInfoData copies each stored range into an editable row and replaces both row
 * collections. The add commands append blank rows. Apply clears the stored lists and rebuilds them
 * from each row's start and length. Nothing reaches the data object until Apply runs, and
 * IoInfoData must be set before the commands or Apply are used.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Pelnolia.Fieldbus.EtherCAT.Addon;
using Pelnolia.Fieldbus.VPEtherCAT.Data;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.Fieldbus.EtherCAT.EtherCATManager
{
    public class VPAddressChangeModel : VPObject
    {
        private VPSimaticData _ioInfoData;

        private ICommand _addInputAddressCommand;
        private ICommand _addOutputAddressCommand;

        public VPSimaticData IoInfoData
        {
            get { return _ioInfoData; }
            // The setter rebuilds both row collections at once, so any rows edited before
            // reassignment are discarded. A null value fails inside Init when it reads the range
            // lists.
            set { _ioInfoData = value; Init(); }
        }

        public ObservableCollection<VPAddressRangeVM> S7OutputAddressRanges { get; private set; }
        public ObservableCollection<VPAddressRangeVM> S7InputAddressRanges { get; private set; }

        public ICommand AddInputAddressCommand
        {
            get
            {
                // Created on first read and reused afterwards. The lambda reads
                // S7InputAddressRanges only when executed, so it appends to the collection built
                // by the latest Init, not the one present when the command was created.
                if (_addInputAddressCommand == null)
                {
                    _addInputAddressCommand = new VPDelegateCommand((parameter =>
                    {
                        S7InputAddressRanges.Add(new VPAddressRangeVM());
                    }));
                }
                return _addInputAddressCommand;
            }
        }

        public ICommand AddOutputAddressCommand
        {
            get
            {
                if (_addOutputAddressCommand == null)
                {
                    // Same lazy pattern as the input command; a new row starts with start, end and
                    // length all zero.
                    _addOutputAddressCommand = new VPDelegateCommand((parameter =>
                     {
                         S7OutputAddressRanges.Add(new VPAddressRangeVM());
                     }));
                }
                return _addOutputAddressCommand;
            }
        }

        private void Init()
        {
            // Fresh collection instances replace the old ones, so bound views learn of them
            // through the property change notifications below rather than through collection
            // events.
            S7InputAddressRanges = new ObservableCollection<VPAddressRangeVM>();
            foreach (var vpAddressRange in _ioInfoData.S7InputAddressRanges)
            {
                S7InputAddressRanges.Add(new VPAddressRangeVM(vpAddressRange));
            }

            S7OutputAddressRanges = new ObservableCollection<VPAddressRangeVM>();
            foreach (var vpAddressRange in _ioInfoData.S7OutputAddressRanges)
            {
                S7OutputAddressRanges.Add(new VPAddressRangeVM(vpAddressRange));
            }

            OnPropertyChanged("S7InputAddressRanges");
            OnPropertyChanged("S7OutputAddressRanges");
        }

        public void Apply()
        {
            // Stored ranges are replaced wholesale: clearing first means rows removed from the
            // editable collection also disappear from the data. Only start and length are handed
            // to each new range.
            this._ioInfoData.S7InputAddressRanges.Clear();
            foreach (var vpAddressRangeVm in S7InputAddressRanges)
            {
                _ioInfoData.S7InputAddressRanges.Add(new VPAddressRange(vpAddressRangeVm.StartAddress, vpAddressRangeVm.Length));
            }

            _ioInfoData.S7OutputAddressRanges.Clear();
            foreach (var vpAddressRangeVm in S7OutputAddressRanges)
            {
                _ioInfoData.S7OutputAddressRanges.Add(new VPAddressRange(vpAddressRangeVm.StartAddress, vpAddressRangeVm.Length));
            }
        }

        /// <summary>
        /// Editable row that keeps start, end and length linked by end = start + length - 1; for
        /// example, start 100 and length 10 give end 109.
        /// </summary>
        public class VPAddressRangeVM : INotifyPropertyChanged
        {
            private long _startAddress;
            private long _endAddress;
            private long _length;

            public VPAddressRangeVM(VPAddressRange addressRange)
            {
                _startAddress = addressRange.StartAddress;
                _endAddress = addressRange.EndAddress;
                _length = addressRange.Length;
            }

            public VPAddressRangeVM()
            {
            }

            public long StartAddress
            {
                get { return _startAddress; }
                // Reassigning the current length through the Length setter recomputes the end, so
                // moving a range keeps its size: with length 10, setting start to 200 gives end
                // 209.
                set { _startAddress = value;
                    long temp = this.Length;
                    Length = temp;
                }
            }

            public long EndAddress
            {
                get { return _endAddress; }
                set { _endAddress = value;
                    // Length is derived from the new end: start 100 and end 119 give length 20.
                    _length = (_endAddress - _startAddress) + 1;
                    OnPropertyChanged("Length");
                }
            }

            public long Length
            {
                get { return _length; }
                set { _length = value;
                    // The end is derived from the start and the new length; only EndAddress is
                    // announced here.
                    _endAddress = _startAddress + _length - 1;
                    OnPropertyChanged("EndAddress");
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
            private void OnPropertyChanged(string name)
            {
                var evt = PropertyChanged;
                if (evt != null)
                {
                    evt(this, new PropertyChangedEventArgs(name));
                }
            }
        }
    }
}
