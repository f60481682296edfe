/*
 * Collects a slave variable's name, data type, group, element count, array flag and comment for
 * adding or editing it. The constructor picks the data type list from the slave. When XML slave
 * support is enabled and the slave supports it, it uses the XML slave types and hides the
 * create-as-array option; otherwise it uses the CoE data types generated from the slave's ENI
 * data. Groups start empty and SelectedGroup falls back to the first group. CanApplyChanges
 * rejects array layouts that do not fill whole bytes, and DialogResult becomes EOk only through
 * ApplyChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using EcResources;
using EcViewModel.DialogService;
using EcEniEngine;

namespace EcViewModel.DialogsVM
{
    public class VariableEditDialogViewModel : ViewModelBase
    {
        string _name;
        List<EcEniSlaveCoe.OdDataType> _datatypes;
        EcEniSlaveCoe.OdDataType _selectedDatatype;
        List<string> _groups;
        string _selectedGroup;
        uint _count;
        /// <summary>
        /// Read only by CanApplyChanges, where it switches on the byte-alignment checks.
        /// </summary>
        bool _handleAsArray;
        string _comment;
        
        ICommand _applyChangesCommand;
        ICommand _cancelCommand;

        public VariableEditDialogViewModel(EcCore.EcSlave slave)
            : base()
        {
            // If AssertArgument returns true, the constructor stops early and leaves the data type
            // and group lists null.
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "VariableEditDialogViewModel: slave is null"))
            {
                return;
            }
            DialogResult = DialogResult.ECancel;
            // Shown by default; only the XML slave branch turns it off.
            ShowCreateAsArray = true;
            _count = 1;
            if (EcEniEngine.EcEniEngineDefaults.EnableXmlSlaveSupport && slave.XmlSlaveData.IsSupported)
            {
                _datatypes = slave.XmlSlaveData.GetDataTypes();
                ShowCreateAsArray = false;
            }
            else
            {
                _datatypes = EcEniSlaveCoe.CoeGenOdDataTypes(slave.EniSlave);
            }
            // An empty type list leaves SelectedDatatype null.
            if (_datatypes.Count > 0)
                _selectedDatatype = _datatypes[0];
            _groups = new List<string>();
        }

        public DialogResult DialogResult
        {
            get;
            private set;
        }

        public bool EditMode
        {
            get;
            set;
        }

        public String DialogCaption
        {
            get
            {
                if (!this.EditMode)
                {
                    return LangMan[LangId.VariableAddTitle].Text;
                }
                return LangMan[LangId.VariableEditTitle].Text;
            }
        }
       
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        // Data type handling

        public List<EcEniSlaveCoe.OdDataType> Datatypes
        {
            get
            {
                return _datatypes;
            }
            set
            {
                if (_datatypes != value)
                {
                    _datatypes = value;
                    OnPropertyChanged("Datatypes");
                }
            }
        }

        public EcEniSlaveCoe.OdDataType SelectedDatatype
        {
            get
            {
                return _selectedDatatype;
            }
            set
            {
                if (_selectedDatatype != value)
                {
                    _selectedDatatype = value;
                    OnPropertyChanged("SelectedDatatype");
                }
            }
        }

        public List<String> Groups
        {
            get
            {
                return _groups;
            }
            set
            {
                if (_groups != value)
                {
                    _groups = value;
                    OnPropertyChanged("Groups");
                }
            }
        }

        public string SelectedGroup
        {
            get
            {
                // Until a group is chosen, the first group is reported without being stored, and
                // with no groups the getter returns null. Groups must not be null here, since its
                // Count is read.
                if (_selectedGroup == null && Groups.Count > 0)
                {
                    return Groups[0];
                }
                return _selectedGroup;
            }
            set
            {
                if (_selectedGroup != value)
                {
                    _selectedGroup = value;
                    OnPropertyChanged("SelectedGroup");
                }
            }
        }

        public uint Count
        {
            get
            {
                return _count;
            }
            set
            {
                if (_count != value)
                {
                    _count = value;
                    OnPropertyChanged("Count");
                }
            }
        }

        public bool HandleAsArray
        {
            get
            {
                return _handleAsArray;
            }
            set
            {
                if (_handleAsArray != value)
                {
                    _handleAsArray = value;
                    OnPropertyChanged("HandleAsArray");
                }
            }
        }

        public string Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                if (_comment != value)
                {
                    _comment = value;
                    OnPropertyChanged("Comment");
                }
            }
        }


        /// <summary>
        /// Plain flag with no change notification; nothing in this class sets it.
        /// </summary>
        public bool ShowComments
        {
            get;
            set;
        }

        public bool ShowCreateAsArray
        {
            get; set;
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            _applyChangesCommand = null;
            _cancelCommand = null;
        }

        #region ICommands

        // ApplyChanges
        public ICommand ApplyChangesCommand
        {
            get
            {
                return _applyChangesCommand ?? (_applyChangesCommand = new RelayCommand(param => ApplyChanges(),
                                                                       param => this.CanApplyChanges));
            }
        }

        // Cancel
        public ICommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(param => Cancel(),
                                                                           param => this.CanClose));
            }
        }

        #endregion

        #region ICommand Methods

        /// <summary>
        /// Arrays need types of at least eight bits and a total size that is a whole number of
        /// bytes. Example: BitSize 1 fails at once. BitSize 12 with Count 3 gives 36 bits, and 36 %
        /// 8 = 4, so the result is false; with Count 2 it gives 24 bits and true. Without
        /// HandleAsArray, anything is accepted.
        /// </summary>
        bool CanApplyChanges
        {
            get
            {
                if (this.HandleAsArray)
                {
                    if (this.SelectedDatatype.BitSize < 8)
                        return false;
                    if ((this.SelectedDatatype.BitSize * this.Count) % 8 > 0)
                        return false;
                }
                return true;
            }
        }

        void ApplyChanges()
        {
            this.DialogResult = DialogResult.EOk;
            this.OnRequestClose();
        }

        void Cancel()
        {
            this.DialogResult = DialogResult.ECancel;
            this.OnRequestClose();
        }

        #endregion

        /// <summary>
        /// Matches group names exactly, with case counted, and the first match wins. No match keeps
        /// the current selection, including the first-group fallback.
        /// </summary>
        public void SelectGroupByName(string name)
        {
            foreach (string sGroup in Groups)
            {
                if (sGroup.Equals(name))
                {
                    SelectedGroup = sGroup;
                    break;
                }
            }
        }

        /// <summary>
        /// Same lookup for data types: the first type whose Name equals the text becomes selected,
        /// and otherwise nothing changes.
        /// </summary>
        public void SelectDataTypeByName(string name)
        {
            foreach (EcEniSlaveCoe.OdDataType odDT in Datatypes)
            {
                if (odDT.Name.Equals(name))
                {
                    SelectedDatatype = odDT;
                    break;
                }
            }
        }
    }
}
