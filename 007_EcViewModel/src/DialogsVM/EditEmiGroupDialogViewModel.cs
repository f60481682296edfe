/*
 * View model for a dialog that edits a group's name, description and data type, whose state is
 * exposed as change-notifying properties for binding. The caller can supply Names and Descriptions
 * lists that the entered values must not repeat. The apply command is enabled only when both
 * fields are filled in and unique. Each command stores a DialogResult and then requests closing,
 * so the caller reads DialogResult and the edited properties after the dialog closes.
 */
using EcCore;
using static EcCore.EcEmiProperty;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using EcViewModel.DialogService;

namespace EcViewModel.DialogsVM
{
    public class EditEmiGroupDialogViewModel : ViewModelBase
    {
        #region Properties
        private string _name;
        private string _description;
        private List<string> _dataTypes;
        private string _selectedDataType;
        private bool _visible;
        public string DialogCaption { get; set; }

        public bool PropertyMode { get; set; }

        /// <summary>
        /// Existing names the entered Name must not equal; when null, the uniqueness check is
        /// skipped.
        /// </summary>
        public List<string> Names { get; set; }
        /// <summary>
        /// Existing descriptions the entered Description must not equal; when null, that check is
        /// skipped.
        /// </summary>
        public List<string> Descriptions { get; set; }
        /// <summary>
        /// Starts as ECancel and changes only through the apply and cancel commands.
        /// </summary>
        public DialogResult DialogResult { get; private set; }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        public List<string> DataTypes
        {
            get
            {
                return _dataTypes;
            }

            set
            {
                if (_dataTypes != value)
                {
                    _dataTypes = value;
                    OnPropertyChanged("DataTypes");
                }
            }
        }

        public string SelectedDataType
        {
            get { return _selectedDataType; }
            set
            {
                if (_selectedDataType != value)
                {
                    _selectedDataType = value;
                    OnPropertyChanged("SelectedDataType");
                }
            }
        }

        /// <summary>
        /// The getter passes ECategory and the selected display string to EcEmiManagerHelper.Parse,
        /// and returns ECategory when nothing is selected. The setter rebuilds the DataTypes list
        /// on every assignment and writes the selection's backing field directly, so it raises
        /// notifications for DataTypes and DataType but not for SelectedDataType.
        /// </summary>
        public EDataType DataType
        {
            get
            {
                if (_selectedDataType != null)
                    return EcEmiManagerHelper.Parse(EDataType.ECategory, _selectedDataType);
                return EDataType.ECategory;
            }
            set
            {
                DataTypes = new List<string>();
                DataTypes.Add(EcEmiManagerHelper.GetName(EDataType.ECategory));
                DataTypes.Add(EcEmiManagerHelper.GetName(EDataType.EFamily));
                DataTypes.Add(EcEmiManagerHelper.GetName(EDataType.EProperty));

                // Picks by list position. For example, EFamily selects index 1, the family name.
                // Any value other than EProperty or EFamily falls back to index 0, the category
                // name.
                if (value == EDataType.EProperty)
                    _selectedDataType = DataTypes[2];
                else if (value == EDataType.EFamily)
                    _selectedDataType = DataTypes[1];
                else
                    _selectedDataType = DataTypes[0];

                OnPropertyChanged("DataType");
                
            }
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible != value)
                {
                    _visible = value;
                    OnPropertyChanged("Visible");
                }
            }
        }
        #endregion

        /// <summary>
        /// Assigning DataType here fills the DataTypes list. Starting DialogResult at ECancel means
        /// a dialog closed without either command reads as cancelled.
        /// </summary>
        public EditEmiGroupDialogViewModel()
        {
            Name = "";
            Description = "";
            DataType = EDataType.ECategory;
            Visible = true;
            DialogResult = DialogService.DialogResult.ECancel;
        }

        /// <summary>
        /// Clearing the cached commands means a later read of either command property builds a new
        /// one.
        /// </summary>
        protected override void OnDispose()
        {
            base.OnDispose();
            _applyChangesCommand = null;
            _cancelCommand = null;
        }

        #region Commands
        private ICommand _applyChangesCommand;
        private ICommand _cancelCommand;
        public ICommand ApplyChangesCommand
        {
            get
            {
                // Created on first read and then reused, with CanApplyChanges supplied as the
                // enabling check.
                return _applyChangesCommand ?? (_applyChangesCommand = new RelayCommand(param => ApplyChanges(), param => CanApplyChanges));
            }
        }
        public ICommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(param => Cancel(), param => CanClose));
            }
        }

        private bool CanApplyChanges
        {
            get
            {
                // Example: with Names set to {"A", "B"}, a Name of "B" disables apply. A Name of
                // "b" is allowed, because string.Equals compares case-sensitively.
                if (string.IsNullOrEmpty(Name))
                    return false;
                if (string.IsNullOrEmpty(Description))
                    return false;
                if (Names != null && !Names.All(name => !Name.Equals(name)))
                    return false;
                // Once the name checks pass, the description uniqueness result alone decides the
                // outcome.
                if (Descriptions != null)
                    return Descriptions.All(desc => !Description.Equals(desc));

                return true;
            }
        }

        private void ApplyChanges()
        {
            // The result is set before the close request, so whatever handles the close already
            // sees EOk.
            DialogResult = DialogService.DialogResult.EOk;
            OnRequestClose();
        }

        private void Cancel()
        {
            DialogResult = DialogService.DialogResult.ECancel;
            OnRequestClose();
        }
        #endregion

    }
}
