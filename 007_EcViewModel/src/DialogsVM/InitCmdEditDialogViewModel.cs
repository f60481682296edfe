/*
 * Backs the dialog that creates or edits one CoE init command: an object-dictionary index and
 * sub-index, an access direction, state-transition flags, a comment and a value. The access mode
 * picks which of the parent's two dictionaries, upload or download, is browsed. Selecting a row
 * there fills Index, SubIndex, the resolved entry, the value and the comment, while typing an
 * index or value clears or re-resolves the entry. InitCmdValue and InitCmdValueAsString feed each
 * other: the text is looked up in the dictionary to get a typed value, and a typed value is turned
 * back into byte-array text. DialogResult stays ECancel unless ApplyChangesCommand runs.
 */
namespace EcViewModel.DialogsVM
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;

    using static EcCore.EcSlaveCfgCoe;
    using EcEniEngine;
    using EcResources.Language;

    using EcViewModel.DialogService;
    using EcViewModel.ItemVM;

    using ECoeOdFlags = EcEniEngine.EcEniSlaveCoe.ECoeOdFlags;

    public class InitCmdEditDialogViewModel : ViewModelBase
    {
        public CoeOdViewModel Dictionary
        {
            // AccessMode[0] is the upload entry, since the constructor maps uploadOrDownload ==
            // true to it. So this returns the parent's upload dictionary for reads and the
            // download dictionary otherwise, and AccessMode must be filled before this is read.
            get { return this._selectedAccessMode == this.AccessMode[0] ? this._parent.DictionaryUpload : this._parent.DictionaryDownload; }
        }

        public bool IsFiltered
        {
            // Has no storage of its own, so its value follows whichever dictionary the current
            // access mode selects.
            get { return this.Dictionary.IsFiltered; }
            set { this.Dictionary.IsFiltered = value; }
        }

        /// <summary>
        /// The dictionary entry that the current Index/SubIndex resolved to. While it is set,
        /// InitCmdValue is converted through the entry's type; while it is null, the value is
        /// handled as raw byte-array text.
        /// </summary>
        public OdSubEntry InitCmdCoeOdValue { get; set; }

        private InitCmdsViewModel _parent;
        private InitCmd _coeObject;

        public DialogResult DialogResult { get; private set; }
        public bool EditMode { get; set; }

        public List<string> AccessMode { get; set; }
        public List<string> InitCmdBoolEnumValues { get; set; }

        public string DialogCaption
        {
            // Picks between two language entries depending on whether an existing command is
            // edited or a new one is created.
            get { return this.EditMode ? this.LangMan[3701].Text : this.LangMan[3700].Text; }
        }

        private uint _index;
        public uint Index
        {
            get { return this._index; }
            set
            {
                if (this._index != value)
                {
                    this._index = value;
                    this.OnPropertyChanged("Index");

                    // IndexFromUser reads Index, so bindings to it must be told as well.
                    this.OnPropertyChanged("IndexFromUser");
                }
            }
        }

        /// <summary>
        /// Bound to user input, unlike Index, which SelectedItem sets directly. A typed index no
        /// longer matches the resolved entry, so the entry is dropped first. Reassigning
        /// InitCmdValue after that goes through the setter's no-entry branch and turns the current
        /// text back into a raw byte-array value.
        /// </summary>
        public uint IndexFromUser
        {
            get { return this.Index; }
            set
            {
                if (this.Index != value)
                {
                    this.InitCmdCoeOdValue = null;
                    this.InitCmdValue = EcTypeConverter.ConvertToByteArrayAsString(this.InitCmdValueAsString);

                    this.Index = value;

                    this.OnPropertyChanged("IndexFromUser");
                }
            }
        }

        private uint _subIndex;
        public uint SubIndex
        {
            get { return this._subIndex; }
            set
            {
                if (this._subIndex != value)
                {
                    this._subIndex = value;
                    this.OnPropertyChanged("SubIndex");

                    this.OnPropertyChanged("SubIndexFromUser");
                }
            }
        }

        /// <summary>
        /// Same steps as IndexFromUser, applied to the sub-index.
        /// </summary>
        public uint SubIndexFromUser
        {
            get { return this.SubIndex; }
            set
            {
                if (this.SubIndex != value)
                {
                    this.InitCmdCoeOdValue = null;
                    this.InitCmdValue = EcTypeConverter.ConvertToByteArrayAsString(this.InitCmdValueAsString);

                    this.SubIndex = value;

                    this.OnPropertyChanged("SubIndexFromUser");
                }
            }
        }

        private string _comment;
        public string Comment
        {
            get { return this._comment; }
            set
            {
                if (this._comment != value)
                {
                    this._comment = value;
                    this.OnPropertyChanged("Comment");
                }
            }
        }

        private string _dataAsString;
        public string DataAsString
        {
            get { return this._dataAsString; }
            set
            {
                if (this._dataAsString != value)
                {
                    this._dataAsString = value;
                    this.OnPropertyChanged("DataAsString");
                }
            }
        }

        private object _initCmdValue;
        /// <summary>
        /// Setting the typed value rebuilds the byte-array text and the related display fields. The
        /// text goes to its backing field rather than through InitCmdValueAsString, whose setter
        /// would resolve the entry again and assign InitCmdValue back, re-entering this setter.
        /// </summary>
        public object InitCmdValue
        {
            get { return this._initCmdValue; }
            set
            {
                if (this._initCmdValue != value)
                {
                    this._initCmdValue = value;
                    // With a resolved entry, the entry itself converts the value to byte-array
                    // text and to the display string stored in DataAsString.
                    var coeOdValue = this.InitCmdCoeOdValue;
                    if (coeOdValue != null)
                    {
                        this._initCmdValueAsString = coeOdValue.ValueToByteArrayString(this._initCmdValue);

                        // In this branch the comment is rewritten only while SelectedItem is
                        // applying a row, so a value typed by the user leaves a hand-written
                        // comment alone. Example: choosing an entry named Gain in upload mode
                        // yields "Upload from Gain".
                        if (this._duringSelectItem)
                        {
                            this.Comment = (this.SelectedAccessMode == this.AccessMode[0]
                                                ? "Upload from "
                                                : "Download to ") + coeOdValue.Name;
                        }

                        this.DataAsString = coeOdValue.ValueToString(this._initCmdValue);
                        this.OnPropertyChanged("InitCmdValueAsString");
                    }
                    else
                    {
                        // Without an entry, the value is converted generically. The comment is
                        // taken from whatever dictionary row is still selected, whether or not a
                        // selection is in progress.
                        this._initCmdValueAsString = EcTypeConverter.ConvertToByteArrayAsString(this._initCmdValue);

                        if (this._selectedItem != null)
                        {
                            var item = this._selectedItem as CoeOdViewModelItem;
                            if (item != null)
                            {
                                this.Comment = (this.SelectedAccessMode == this.AccessMode[0]
                                                    ? "Upload from "
                                                    : "Download to ") + item.Name;
                            }

                            var subItem = this._selectedItem as CoeOdViewModelSubItem;
                            if (subItem != null)
                            {
                                this.Comment = (this.SelectedAccessMode == this.AccessMode[0]
                                                    ? "Upload from "
                                                    : "Download to ") + subItem.Name;
                            }
                        }

                        this.OnPropertyChanged("InitCmdValueAsString");
                    }

                    this.OnPropertyChanged("InitCmdValue");
                }
            }
        }

        private IEnumerable _initCmdEnumValues;
        public IEnumerable InitCmdEnumValues
        {
            get { return this._initCmdEnumValues; }
            set
            {
                if (this._initCmdEnumValues != value)
                {
                    this._initCmdEnumValues = value;
                    this.OnPropertyChanged("InitCmdEnumValues");
                }
            }
        }

        private string _initCmdValueAsString;
        /// <summary>
        /// Setting the text tries to resolve a dictionary entry for the current Index/SubIndex and
        /// derives InitCmdValue from it.
        /// </summary>
        public string InitCmdValueAsString
        {
            get { return this._initCmdValueAsString; }

            set
            {
                if (this._initCmdValueAsString != value)
                {
                    this._initCmdValueAsString = value;

                    // A null value is stored with no notification and no conversion.
                    // CompleteAccess relies on this to clear the field and then set it back, so
                    // that the full setter runs again.
                    if (this._initCmdValueAsString == null) return;

                    var odSubEntry = this.InitCmdCoeOdValue;

                    // The lookup runs only when no entry is resolved yet and Index is non-zero. It
                    // scans the current dictionary for the first row with a matching Index and
                    // takes that row's own entry for SubIndex 0; otherwise it searches the row's
                    // sub-rows. The outer loop stops at the first matching index even if no
                    // sub-row matched. Example: Index 0x6000 with SubIndex 2 picks the sub-row
                    // with SubIndex 2 under row 0x6000.
                    if (this._initCmdValueAsString != null && odSubEntry == null && this.Index != 0 && this.Dictionary != null && this.Dictionary.Items != null)
                    {
                        foreach (var item in this.Dictionary.Items)
                        {
                            if (this.Index != item.Index)
                            {
                                continue;
                            }

                            if (this.SubIndex == 0)
                            {
                                odSubEntry = item.CoeOdEntry;
                                break;
                            }

                            if (item.SubItems == null)
                            {
                                break;
                            }

                            foreach (var subitem in item.SubItems)
                            {
                                if (this.SubIndex == subitem.SubIndex)
                                {
                                    odSubEntry = subitem.CoeOdEntry;
                                    break;
                                }
                            }

                            break;
                        }
                    }

                    // Under complete access, a found entry is ignored and the text is kept as a
                    // raw byte array. Otherwise the entry is stored before the value, so the
                    // InitCmdValue setter below takes its typed branch.
                    if (odSubEntry != null && !this.CompleteAccess)
                    {
                        this.InitCmdCoeOdValue = odSubEntry;
                        this.InitCmdEnumValues = odSubEntry.EnumValues;
                        this.InitCmdValue = odSubEntry.ByteArrayStringToValue(this._initCmdValueAsString);
                    }
                    else
                    {
                        this.InitCmdValue = EcTypeConverter.ConvertToByteArrayAsString(this._initCmdValueAsString);
                    }

                    this.OnPropertyChanged("InitCmdValueAsString");
                }
            }
        }

        /// <summary>
        /// The five transition flags are plain notifying fields; SelectedItem fills them from a
        /// sub-entry's access flags.
        /// </summary>
        private bool _transitionItoP;
        public bool TransitionItoP
        {
            get { return this._transitionItoP; }
            set
            {
                if (this._transitionItoP != value)
                {
                    this._transitionItoP = value;
                    this.OnPropertyChanged("TransitionItoP");
                }
            }
        }

        private bool _transitionPtoS;
        public bool TransitionPtoS
        {
            get { return this._transitionPtoS; }
            set
            {
                if (this._transitionPtoS != value)
                {
                    this._transitionPtoS = value;
                    this.OnPropertyChanged("TransitionPtoS");
                }
            }
        }

        private bool _transitionStoO;
        public bool TransitionStoO
        {
            get { return this._transitionStoO; }
            set
            {
                if (this._transitionStoO != value)
                {
                    this._transitionStoO = value;
                    this.OnPropertyChanged("TransitionStoO");
                }
            }
        }

        private bool _transitionStoP;
        public bool TransitionStoP
        {
            get { return this._transitionStoP; }
            set
            {
                if (this._transitionStoP != value)
                {
                    this._transitionStoP = value;
                    this.OnPropertyChanged("TransitionStoP");
                }
            }
        }

        private bool _transitionOtoS;
        public bool TransitionOtoS
        {
            get { return this._transitionOtoS; }
            set
            {
                if (this._transitionOtoS != value)
                {
                    this._transitionOtoS = value;
                    this.OnPropertyChanged("TransitionOtoS");
                }
            }
        }

        private bool _completeAccess;
        public bool CompleteAccess
        {
            get { return this._completeAccess; }
            set
            {
                if (this._completeAccess != value)
                {
                    this._completeAccess = value;
                    // Turning complete access on drops the resolved entry and forces SubIndex to
                    // 0, because the whole object is addressed.
                    if (this._completeAccess)
                    {
                        this.InitCmdCoeOdValue = null;
                        this.SubIndex = 0;
                    }
                    // The text is set to null and then back in both directions. The setter ignores
                    // an unchanged value, so this round trip is what makes it re-run under the new
                    // mode: it keeps raw bytes when the mode is on and looks the entry up again
                    // when it is off.
                    var val = this.InitCmdValueAsString;
                    this.InitCmdValueAsString = null;
                    this.InitCmdValueAsString = val;

                    this.OnPropertyChanged("CompleteAccess");
                }
            }
        }

        private string _selectedAccessMode;
        public string SelectedAccessMode
        {
            get { return this._selectedAccessMode; }
            set
            {
                if (this._selectedAccessMode != value)
                {
                    this._selectedAccessMode = value;
                    this.OnPropertyChanged("SelectedAccessMode");

                    // The access flags and Dictionary are all derived from the selected mode, so
                    // each one is announced when the mode changes.
                    this.OnPropertyChanged("IsWriteAccess");
                    this.OnPropertyChanged("IsReadAccess");
                    this.OnPropertyChanged("IsValueEnabled");

                    this.OnPropertyChanged("Dictionary");
                }
            }
        }

        private bool _validate;
        public bool Validate
        {
            get { return this._validate; }
            set
            {
                if (this._validate != value)
                {
                    this._validate = value;
                    this.OnPropertyChanged("Validate");
                    this.OnPropertyChanged("IsValueEnabled");
                }
            }
        }

        public bool IsWriteAccess
        {
            // AccessMode[1] is the download side; any other value, including null, counts as read
            // access.
            get { return this.SelectedAccessMode == this.AccessMode[1]; }
        }

        public bool IsReadAccess
        {
            get { return !this.IsWriteAccess; }
        }

        public bool IsValueEnabled
        {
            // The value field is editable for writes, and for reads only when Validate is set.
            get { return this.IsWriteAccess || this.Validate; }
        }

        private object _selectedItem;
        /// <summary>
        /// Applying a dictionary row copies its entry, enum values and converted value into the
        /// dialog, along with its index and sub-index.
        /// </summary>
        public object SelectedItem
        {
            get { return this._selectedItem; }
            set
            {
                if (this._selectedItem != value)
                {
                    this._selectedItem = value;
                    this.OnPropertyChanged("SelectedItem");

                    // Marks the selection as in progress so the InitCmdValue setter writes an
                    // "Upload from"/"Download to" comment.
                    this._duringSelectItem = true;
                    if (this._selectedItem != null)
                    {
                        var od = this._selectedItem as CoeOdViewModelItem;
                        if (od != null)
                        {
                            // The entry is assigned before InitCmdValue so the value setter
                            // converts through it. Index and SubIndex are set through the plain
                            // properties, not the FromUser ones, which would drop the entry again.
                            this.InitCmdCoeOdValue = od.CoeOdEntry;
                            this.InitCmdEnumValues = od.CoeOdEntry.EnumValues;
                            this.InitCmdValue = CoeOdViewModelCoeOdTypeHelper.ConvertCoeOdEntry(od.CoeOdEntry, null);

                            this.Index = od.Index;
                            this.SubIndex = 0;
                        }
                        else
                        {
                            var sub = this._selectedItem as CoeOdViewModelSubItem;
                            if (sub != null)
                            {
                                this.InitCmdCoeOdValue = sub.CoeOdEntry;
                                this.InitCmdEnumValues = sub.CoeOdEntry.EnumValues;
                                this.InitCmdValue = CoeOdViewModelCoeOdTypeHelper.ConvertCoeOdEntry(sub.CoeOdEntry, null);

                                // A sub-row takes its index from the parent of its dictionary
                                // entry.
                                this.Index = sub.CoeOdEntry.Parent.Index;
                                this.SubIndex = sub.SubIndex;

                                // TransitionItoP is always cleared for a sub-row. The other flags
                                // come from the sub-entry's access flags for the current
                                // direction, checked in the order pre-op, safe-op, op, and the
                                // first state that allows access decides. Each later flag is
                                // assigned only when every earlier one came out false, so the
                                // unassigned flags keep their previous values.
                                this.TransitionItoP = false;
                                this.TransitionPtoS = this.IsWriteAccess
                                                          ? sub.Flags2.Contains(ECoeOdFlags.EPreOpAccessWrite)
                                                          : sub.Flags2.Contains(ECoeOdFlags.EPreOpAccessRead);

                                if (!this.TransitionPtoS)
                                {
                                    this.TransitionStoO = this.IsWriteAccess
                                                 ? sub.Flags2.Contains(ECoeOdFlags.ESafeOpAccessWrite)
                                                 : sub.Flags2.Contains(ECoeOdFlags.ESafeOpAccessRead);
                                    if (!this.TransitionStoO)
                                    {
                                        this.TransitionOtoS = this.IsWriteAccess
                                                   ? sub.Flags2.Contains(ECoeOdFlags.EOpAccessWrite)
                                                   : sub.Flags2.Contains(ECoeOdFlags.EOpAccessRead);
                                        if (!this.TransitionOtoS)
                                        {
                                            this.TransitionStoP = this.IsWriteAccess
                                                       ? sub.Flags2.Contains(ECoeOdFlags.ESafeOpAccessWrite)
                                                       : sub.Flags2.Contains(ECoeOdFlags.ESafeOpAccessRead);
                                        }
                                    }
                                }
                            }
                        }

                        // The marker is cleared only after all the setters above have run.
                        this._duringSelectItem = false;
                    }
                }
            }
        }

        private object _scrolledItem;
        public object ScrolledItem
        {
            get { return this._scrolledItem; }
            set
            {
                if (this._scrolledItem != value)
                {
                    this._scrolledItem = value;
                    this.OnPropertyChanged("ScrolledItem");
                }
            }
        }

        public InitCmdEditDialogViewModel(InitCmdsViewModel parent, InitCmd coeObject, bool uploadOrDownload)
        {
            if (EcResources.Logger.InternalError.AssertArgument(parent != null, "InitCmdEditDialogViewModel: parent is null")) return;
            if (EcResources.Logger.InternalError.AssertArgument(parent != null, "InitCmdEditDialogViewModel: coeObject is null")) return;

            this._parent = parent;
            this._coeObject = coeObject;

            this.InitCmdBoolEnumValues = new List<string>
                                   {
                                       this.LangMan[20015].Text,
                                       this.LangMan[20016].Text,
                                   };

            // AccessMode must be filled before SelectedAccessMode is set, because the properties
            // that depend on it index into this list.
            this.AccessMode = new List<string>
                                  {
                                      this.LangMan[3733].Text,
                                      this.LangMan[3734].Text,
                                  };

            this.SelectedAccessMode = uploadOrDownload ? this.AccessMode[0] : this.AccessMode[1];

            // The dialog starts as cancelled, so any close other than ApplyChangesCommand reports
            // ECancel.
            this.DialogResult = DialogResult.ECancel;
        }

        protected override void OnDispose()
        {
            // Drops the parent and the cached commands after the base clean-up. CanApplyChanges
            // dereferences the parent, so it cannot be evaluated after this.
            base.OnDispose();

            this._parent = null;
            this._applyChangesCommand = null;
            this._cancelCommand = null;
        }

        private ICommand _applyChangesCommand;

        public ICommand ApplyChangesCommand
        {
            get
            {
                // Created on first read and cached; it can run only while CanApplyChanges holds.
                return this._applyChangesCommand ?? (this._applyChangesCommand = new RelayCommand(param => this.ApplyChanges(), param => this.CanApplyChanges));
            }
        }

        private ICommand _cancelCommand;

        public ICommand CancelCommand
        {
            get
            {
                return this._cancelCommand ?? (this._cancelCommand = new RelayCommand(param => this.Cancel(), param => this.CanClose));
            }
        }

        private bool CanApplyChanges
        {
            get
            {
                // Apply is allowed only when no other init command in the parent list uses the
                // same Index and SubIndex; the command being edited is skipped by reference.
                // Example: if another command targets 0x1C12:0, choosing 0x1C12 with SubIndex 0
                // disables apply, while 0x1C12:1 enables it. An empty list always allows it.
                return this._parent.Items.OfType<InitCmdsViewModelItem>().Select(item => item.InitCmdObject).OfType<InitCmd>().All(c => c == this._coeObject || c.Index != this.Index || c.SubIndex != this.SubIndex);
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

        private RelayCommand _filterSettingFlag;
        public ICommand FilterSettingFlagCommand
        {
            get
            {
                return this._filterSettingFlag ?? (this._filterSettingFlag = new RelayCommand(param => this.FilterSettingFlag(), param => this.CanFilterSettingFlag));
            }
        }

        public bool CanFilterSettingFlag
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Calls UpdateOds(true) on the dictionary of the current access mode, then raises
        /// Dictionary so views bound to it read it again.
        /// </summary>
        private void FilterSettingFlag()
        {
            this.Dictionary.UpdateOds(true);
            this.OnPropertyChanged("Dictionary");
        }

        /// <summary>
        /// True only while SelectedItem is applying a row; read by the InitCmdValue setter.
        /// </summary>
        private bool _duringSelectItem = false;

        /// <summary>
        /// Scrolls the dictionary view to the row for an index and sub-index without selecting it,
        /// so Index, value and comment stay as they are. A sub-index of 0 targets the object row,
        /// and if no sub-row matches, the object row stays the target. An index that is not in the
        /// dictionary leaves ScrolledItem unchanged.
        /// </summary>
        public void PreSelectItem(uint index, uint subIndex)
        {
            if (this.Dictionary == null || this.Dictionary.Items == null)
            {
                return;
            }
            foreach (var item in this.Dictionary.Items)
            {
                if (index != item.Index)
                {
                    continue;
                }

                this.ScrolledItem = item;

                if (subIndex <= 0)
                {
                    break;
                }

                foreach (var subitem in item.SubItems)
                {
                    if (subIndex == subitem.SubIndex)
                    {
                        this.ScrolledItem = subitem;
                        break;
                    }
                }
                break;
            }
        }
    }
}
