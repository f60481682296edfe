/*
 * Offers the descriptions of the application's master units for selection and maps the chosen
 * description back to its unit. The list is built once in the constructor and its first entry is
 * preselected. OkPressed tells the caller whether OK closed the dialog, and GetSelectedEmi then
 * resolves the selection by walking the units again and comparing descriptions.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

using EcViewModel.DialogService;
using EcCore;

namespace EcViewModel.DialogsVM
{
    public class SelectMasterUnitDialogViewModel : ViewModelBase
    {
        ICommand _okCommand;            // Ok
        ICommand _cancelCommand;        // Cancel

        readonly MainDialogViewModel _mainDialogVm;

        List<string> _masterUnits;
        /// <summary>
        /// Typed as object for binding; GetSelectedEmi compares it through ToString against unit
        /// descriptions.
        /// </summary>
        object _selectedMasterUnit;

        public List<string> MasterUnits
        {
            get
            {
                return _masterUnits;
            }
            set
            {
                if (_masterUnits != value)
                {
                    _masterUnits = value;
                    OnPropertyChanged("MasterUnits");
                }
            }
        }

        public object SelectedMasterUnit
        {
            get
            {
                return _selectedMasterUnit;
            }
            set
            {
                if (_selectedMasterUnit != value)
                {
                    _selectedMasterUnit = value;
                    OnPropertyChanged("SelectedMasterUnit");
                }
            }
        }

        protected bool CanOk
        {
            get 
            {
                return true;
            }
        }

        /// <summary>
        /// Stays false unless Ok runs, so closing by any other way leaves it false.
        /// </summary>
        public bool OkPressed
        {
            get;
            set;
        }

        // ctor
        public SelectMasterUnitDialogViewModel(MainDialogViewModel mainDialogVm)
            : base()
        {
            _mainDialogVm = mainDialogVm;

            // Needs at least one unit: with an empty list, reading the first element throws
            // ArgumentOutOfRangeException.
            _masterUnits = new List<string>();
            foreach (EcEmi emiObject in _mainDialogVm.AppInstance.EmiManager.Emis)
            {
                _masterUnits.Add(emiObject.Description);
            }
            _selectedMasterUnit = _masterUnits[0];

        }
        
        #region ICommands

        // Ok
        public ICommand OkCommand
        {
            get
            {
                return _okCommand ?? (_okCommand = new RelayCommand(param => Ok(),
                                                                       param => this.CanOk));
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

        protected override void OnDispose()
        {
            base.OnDispose();
            _okCommand = null;
            _cancelCommand = null;
        }

        #region ICommand Methods

        void Ok()
        {
            this.OkPressed = true;
            this.OnRequestClose();
        }

        void Cancel()
        {
            this.OnRequestClose();
        }

        /// <summary>
        /// Returns the first unit whose description equals the selected text, so units sharing a
        /// description resolve to the earliest one. A null selection or no match falls back to the
        /// first unit, which again needs a non-empty unit list.
        /// </summary>
        public EcEmi GetSelectedEmi()
        {
            if (SelectedMasterUnit != null)
            {
                foreach (EcEmi emiObject in _mainDialogVm.AppInstance.EmiManager.Emis)
                {
                    if (SelectedMasterUnit.ToString().Equals(emiObject.Description))
                    {
                        return emiObject;
                    }
                }
            }
            return _mainDialogVm.AppInstance.EmiManager.Emis[0];
        }

        #endregion
    }
}
