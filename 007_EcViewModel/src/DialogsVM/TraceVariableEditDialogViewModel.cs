/*
 * Collects the name, data type and element count of a trace variable, in a dialog that also serves
 * as a filter-variable dialog. The data types come from the default CoE data type list, the first
 * one is preselected and the count starts at 1. EditMode and Filter only choose the caption, and
 * DialogResult becomes EOk only through ApplyChanges.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

using EcResources;
using EcViewModel.DialogService;
using EcEniEngine;


namespace EcViewModel.DialogsVM
{
    public class TraceVariableEditDialogViewModel : ViewModelBase
    {
        string _name;
        List<EcEniSlaveCoe.OdDataType> _datatypes;
        /// <summary>
        /// Refers to an entry of the current list, so SelectDataTypeByName picks from the same
        /// instances.
        /// </summary>
        EcEniSlaveCoe.OdDataType _selectedDatatype;
        uint _count;

        ICommand _applyChangesCommand;
        ICommand _cancelCommand;

        public TraceVariableEditDialogViewModel()
            : base()
        {
            this.DialogResult = DialogResult.ECancel;
            _count = 1;
            _datatypes = EcEniSlaveCoe.OdDataType.BuildListWithDefaultDataTypes();
            // An empty default list leaves SelectedDatatype null.
            if (_datatypes.Count > 0)
                _selectedDatatype = _datatypes[0];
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

        public bool Filter
        {
            get;
            set;
        }

        /// <summary>
        /// Filter takes precedence: with Filter set, the filter title is shown whatever EditMode
        /// is.
        /// </summary>
        public String DialogCaption
        {
            get
            {
                if (Filter)
                {
                    return LangMan[LangId.FilterVariableTitle].Text;
                }
                if (!this.EditMode)
                {
                    return LangMan[LangId.TraceVariableAddTitle].Text;
                }
                return LangMan[LangId.TraceVariableEditTitle].Text;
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
        /// Constant true, so applying is never blocked; neither the name nor the count is checked
        /// here.
        /// </summary>
        bool CanApplyChanges
        {
            get
            {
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
        /// Selects the first data type whose name equals the given text exactly, with case counted.
        /// No match leaves the current selection unchanged.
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
