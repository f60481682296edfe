/*
 * Holds the editable fields of a master sync unit dialog: name, numeric id, task id, fixed input
 * and output offsets, and flags that enable parts of the view. The caller fills IdList with ids
 * already in use. Apply is offered only while Id is not in that list, and DialogResult stays
 * ECancel unless apply ran. Turning fixed offsets on resets the task id to "0".
 */
namespace EcViewModel.DialogsVM
{
    using System.Linq;
    using System.Windows.Input;

    using EcViewModel.DialogService;

    public class MasterSyncUnitEditDialogViewModel : ViewModelBase
    {
        public DialogResult DialogResult { get; private set; }

        private string _name;
        public string Name
        {
            get { return this._name; }
            set
            {
                if (this._name != value)
                {
                    this._name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        private ushort _id;

        public ushort Id
        {
            get { return this._id; }
            set
            {
                if (value == this._id) return;
                this._id = value;
                this.OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Ids already taken. It must be set before CanApplyChanges is evaluated, because that
        /// property enumerates it.
        /// </summary>
        public ushort[] IdList { get; set; }

        private string _taskId;

        public string TaskId
        {
            get { return this._taskId; }
            set
            {
                if (value == this._taskId) return;
                this._taskId = value;
                this.OnPropertyChanged("TaskId");
            }
        }

        private bool _taskIdEnabled;

        public bool TaskIdEnabled
        {
            get { return this._taskIdEnabled; }
            set
            {
                if (value == this._taskIdEnabled) return;
                this._taskIdEnabled = value;
                this.OnPropertyChanged("TaskIdEnabled");
            }
        }

        /// <summary>
        /// Choices offered for the task id; only stored here for the view.
        /// </summary>
        public string[] TaskList { get; set; }

        private bool _useFixedOffsets;

        public bool UseFixedOffsets
        {
            get { return this._useFixedOffsets; }
            set
            {
                if (value == this._useFixedOffsets) return;
                this._useFixedOffsets = value;
                this.OnPropertyChanged("UseFixedOffsets");

                // Enabling fixed offsets forces TaskId to "0", so TaskId must be non-null at that
                // point. TaskIdEnabled is raised afterwards so the view reads it again, although
                // its stored value is not changed here.
                if (value && !this.TaskId.Equals("0"))
                {
                    this.TaskId = "0";
                }

                this.OnPropertyChanged("TaskIdEnabled");
            }
        }

        private bool _isNameEditable;

        public bool IsNameEditable
        {
            get { return this._isNameEditable; }
            set
            {
                if (value == this._isNameEditable) return;
                this._isNameEditable = value;
                this.OnPropertyChanged("IsNameEditable");
            }
        }

        private bool _isFixedOffsetsAvailable;
        public bool IsFixedOffsetsAvailable
        {
            get { return this._isFixedOffsetsAvailable; }
            set
            {
                if (value == this._isFixedOffsetsAvailable) return;
                this._isFixedOffsetsAvailable = value;
                this.OnPropertyChanged("IsFixedOffsetsAvailable");
            }
        }

        private uint _inputOffset;

        public uint InputOffset
        {
            get { return this._inputOffset; }
            set
            {
                if (value == this._inputOffset) return;
                this._inputOffset = value;
                this.OnPropertyChanged("InputOffset");
            }
        }

        private uint _outputOffset;

        public uint OutputOffset
        {
            get { return this._outputOffset; }
            set
            {
                if (value == this._outputOffset) return;
                this._outputOffset = value;
                this.OnPropertyChanged("OutputOffset");
            }
        }

        public MasterSyncUnitEditDialogViewModel()
        {
            // Starts as cancelled, so any close other than apply reports ECancel.
            this.DialogResult = DialogResult.ECancel;
        }

        protected override void OnDispose()
        {
            base.OnDispose();

            this._applyChangesCommand = null;
            this._cancelCommand = null;
        }

        private ICommand _applyChangesCommand;

        public ICommand ApplyChangesCommand
        {
            get
            {
                return this._applyChangesCommand ?? (this._applyChangesCommand = new RelayCommand(param => this.ApplyChanges(), param => this.CanApplyChanges));
            }
        }

        private ICommand _cancelCommand;

        public ICommand CancelCommand
        {
            get
            {
                // Cached on first read; the dialog can close whenever the base CanClose allows it.
                return this._cancelCommand ?? (this._cancelCommand = new RelayCommand(param => this.Cancel(), param => this.CanClose));
            }
        }

        private bool CanApplyChanges
        {
            get
            {
                // Example: IdList {1, 2} with Id 2 disables apply, and Id 3 enables it. An empty
                // list always allows it.
                return this.IdList.All(i => i != this.Id);
            }
        }

        private void ApplyChanges()
        {
            this.DialogResult = DialogResult.EOk;
            this.OnRequestClose();
        }

        private void Cancel()
        {
            this.DialogResult = DialogResult.ECancel;
            this.OnRequestClose();
        }
    }
}
