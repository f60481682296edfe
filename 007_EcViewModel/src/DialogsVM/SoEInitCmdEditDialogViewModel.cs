/*
 * Edits one SoE init command: its IDN, channel, value, comment and three transition flags, checked
 * against the parent's SoE object dictionary and channel list. Picking a dictionary entry as
 * SelectedItem loads that entry's type, enum values, value, IDN and name. The value is kept in two
 * linked forms, InitCmdValue and its byte-array text, and each setter refreshes the other through
 * the current OD entry or, without one, through a generic byte-array conversion. ApplyChanges is
 * enabled only while no other SoE command of the parent uses the same IDN and channel, and
 * DialogResult reports whether it was pressed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;

using EcResources;
using EcViewModel.DialogService;
using EcViewModel.ItemVM;
using EcCore;
using EcEniEngine;


namespace EcViewModel.DialogsVM
{
    public class SoEInitCmdEditDialogViewModel : ViewModelBase
    {
        /// <summary>
        /// Source of the SoE dictionary, the channel list and the existing init commands used for
        /// the duplicate check.
        /// </summary>
        InitCmdsViewModel _parent;
        /// <summary>
        /// The command being added or edited; it is compared by reference so it does not collide
        /// with itself in CanApplyChanges.
        /// </summary>
        EcSlaveCfgSoe.InitCmd _soeObject;
        uint _idn;                  
        uint _chn;
        string _comment;
        bool _transitionItoP;
        bool _transitionPtoS;
        bool _transitionStoO;
        object _selectedItem;
        object _scrolledItem;
        object _initCmdValue;
        IEnumerable _initCmdEnumValues;
        string _initCmdValueAsString;
        string _dataAsString;
        
        ICommand _applyChangesCommand;
        ICommand _cancelCommand;

        public SoEInitCmdEditDialogViewModel(InitCmdsViewModel parent, EcSlaveCfgSoe.InitCmd soeObject)
            : base()
        {
            // If AssertArgument returns true, the constructor stops early, so _parent, _soeObject
            // and DialogResult keep their defaults.
            if (EcResources.Logger.InternalError.AssertArgument(parent != null, "SoEInitCmdEditDialogViewModel: parent is null"))
            {
                return;
            }
            if (EcResources.Logger.InternalError.AssertArgument(parent != null, "SoEInitCmdEditDialogViewModel: soeObject is null"))
            {
                return;
            }
            _parent = parent;
            _soeObject = soeObject;
            this.DialogResult = DialogResult.ECancel;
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

        /// <summary>
        /// Each read trims every dictionary item's IndexAsString to its first eight characters
        /// before returning the parent's dictionary; an index string shorter than eight characters
        /// makes Substring throw ArgumentOutOfRangeException. The trim runs on every access,
        /// including those in InitCmdValueAsString and PreSelectItem.
        /// </summary>
        public SoeOdViewModel Dictionary 
        { 
            get 
            {
                foreach (var itemVM in _parent.DictionarySoe.Items)
                {
                    itemVM.IndexAsString = itemVM.IndexAsString.Substring(0, 8);
                }
                return _parent.DictionarySoe; 
            }
        }

        public List<Char> ChannelList
        {
            get
            {
                return _parent.Channels;
            }
        }
       
        // SoE Init command handling

        public EcSlaveCfgSoe.OdEntry InitCmdSoeOdValue {get; set;}
 
        /// <summary>
        /// The add title is used unless EditMode is set. Changing EditMode later sends no change
        /// notification for the caption.
        /// </summary>
        public String DialogCaption
        {
            get
            {
                if (!this.EditMode)
                {
                    return LangMan[LangId.DialogSoEInitCmdAddTitle].Text;
                }
                return LangMan[LangId.DialogSoEInitCmdEditTitle].Text;
            }
        }
        
        public uint Idn 
        { 
            get 
            { 
                return _idn; 
            } 
            set
            {
                if (_idn != value)
                {
                    _idn = value;
                    OnPropertyChanged("Idn");
                }
            }
        }

        public uint Chn
        {
            get
            {
                return _chn;
            }
            set
            {
                if (_chn != value)
                {
                    _chn = value;
                    OnPropertyChanged("Chn");
                }
            }
        }

        /// <summary>
        /// Provides a functionality to map the XML - DOM like channel list
        /// indexes to a readable char value in the view ( A,B,C,D, ...)
        /// </summary>
        public Char ChnConverter
        {
            get
            {
                // Channels 0 to 7 map to 'A' to 'H', and any larger channel reads as 'y'. Example:
                // Chn 2 gives 'C'.
                switch (_chn)
                {
                    case 0: return 'A';
                    case 1: return 'B';
                    case 2: return 'C';
                    case 3: return 'D';
                    case 4: return 'E';
                    case 5: return 'F';
                    case 6: return 'G';
                    case 7: return 'H';
                    default:
                        return 'y';
                }
            }
            set
            {
                // Only 'A' to 'H' change the channel, and other characters leave it unchanged. The
                // field is written directly, so no Chn change notification is raised.
                switch (value)
                {
                    case 'A': _chn = 0; break;
                    case 'B': _chn = 1; break;
                    case 'C': _chn = 2; break;
                    case 'D': _chn = 3; break;
                    case 'E': _chn = 4; break;
                    case 'F': _chn = 5; break;
                    case 'G': _chn = 6; break;
                    case 'H': _chn = 7; break;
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

        public string DataAsString
        {
            get
            {
                return _dataAsString;
            }
            set
            {
                if (_dataAsString != value)
                {
                    _dataAsString = value;
                    OnPropertyChanged("DataAsString");
                }
            }
        }

        // Set the InitCmdValue with a valid object
        public object InitCmdValue
        {
            get
            {
                return _initCmdValue;
            }
            set
            {
                if (_initCmdValue != value)
                {
                    _initCmdValue = value;
                    {
                        // Soe OD Entry found
                        // Convert the value to array value
                        EcSlaveCfgSoe.OdEntry soeOdObject = InitCmdSoeOdValue;
                        // With an OD entry, the value is turned into both its byte-array text and
                        // its display text. A null value clears only the byte-array text and
                        // leaves DataAsString unchanged.
                        if (soeOdObject != null)
                        {
                            if (_initCmdValue != null)
                            {
                                // Writing the field instead of the InitCmdValueAsString property
                                // keeps that property's setter from parsing the text back into
                                // InitCmdValue.
                                _initCmdValueAsString = soeOdObject.ValueToByteArrayString(_initCmdValue);
                                this.DataAsString = soeOdObject.ValueToString(_initCmdValue);
                                OnPropertyChanged("InitCmdValueAsString");
                            }
                            else
                            {
                                _initCmdValueAsString = "";
                                OnPropertyChanged("InitCmdValueAsString");
                            }
                        }
                        else
                        {
                            // No Soe OD Entry found. Generic parameter ?
                            // So set the value to the input by converting it to a byte array
                            _initCmdValueAsString = EcTypeConverter.ConvertToByteArrayAsString(_initCmdValue);
                            // Without an OD entry, the comment is taken from the selected
                            // dictionary item's name when a dictionary item is selected.
                            if (_selectedItem != null && _selectedItem is SoeOdViewModelItem)
                            {
                                this.Comment = ((SoeOdViewModelItem)_selectedItem).Name;
                            }
                            OnPropertyChanged("InitCmdValueAsString");
                        }
                    }
                    OnPropertyChanged("InitCmdValue");
                }
            }
        }

        /// <summary>
        /// Enum Value handling
        /// </summary>     
        public IEnumerable InitCmdEnumValues
        {
            get
            {
                return _initCmdEnumValues;
            }
            set
            {
                if (_initCmdEnumValues != value)
                {
                    _initCmdEnumValues = value;
                    OnPropertyChanged("InitCmdEnumValues");
                }
            }
        }

        public string InitCmdValueAsString
        {
            get
            {
                return _initCmdValueAsString;
            }
            set
            {
                if (_initCmdValueAsString != value)
                {
                    
                    _initCmdValueAsString = value;
                    // A null text is stored and the setter returns at once, with no change
                    // notification and no value update.
                    if (_initCmdValueAsString == null)
                        return;

                    // Try to get the object via index
                    EcSlaveCfgSoe.OdEntry soeOdObject = InitCmdSoeOdValue;
                    {
                        // When no OD entry is current, the dictionary item whose index equals Idn
                        // supplies it, and the first match wins.
                        if (_initCmdValueAsString != null && soeOdObject == null && Dictionary != null && Dictionary.Items != null)
                        {
                            foreach (var item in Dictionary.Items)
                            {
                                if (this.Idn == item.Index)
                                {
                                    soeOdObject = item.SoeOdEntry;
                                    break;
                                }
                            }
                        }
                    }

                    // A found entry becomes the current entry along with its enum values, and the
                    // text is parsed back into a typed value. The InitCmdValue setter then
                    // rewrites the byte-array text from that value, so the stored text ends up in
                    // the entry's own format. Without an entry, the text is run through the
                    // generic byte-array conversion and used as the value.
                    if (soeOdObject != null)
                    {
                        InitCmdSoeOdValue = soeOdObject;
                        InitCmdEnumValues = soeOdObject.EnumValues;
                        InitCmdValue = soeOdObject.ByteArrayStringToValue(_initCmdValueAsString);
                    }
                    else
                    {
                        // No Soe OD Entry found. Generic parameter ?
                        // So set the value to the input by converting it to a byte array
                        InitCmdValue = EcTypeConverter.ConvertToByteArrayAsString(_initCmdValueAsString);
                    }
                    OnPropertyChanged("InitCmdValueAsString");
                }
            }
        }

        public bool TransitionItoP
        {
            get
            {
                return _transitionItoP;
            }
            set
            {
                if (_transitionItoP != value)
                {
                    _transitionItoP = value;
                    OnPropertyChanged("TransitionItoP");
                }
            }
        }

        public bool TransitionPtoS
        {
            get
            {
                return _transitionPtoS;
            }
            set
            {
                if (_transitionPtoS != value)
                {
                    _transitionPtoS = value;
                    OnPropertyChanged("TransitionPtoS");
                }
            }
        }

        public bool TransitionStoO
        {
            get
            {
                return _transitionStoO;
            }
            set
            {
                if (_transitionStoO != value)
                {
                    _transitionStoO = value;
                    OnPropertyChanged("TransitionStoO");
                }
            }
        }

        public object SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    OnPropertyChanged("SelectedItem");
                    // Order matters here: the OD entry is set before InitCmdValue so that setter
                    // converts with the new entry, and then Idn and Comment are taken from the
                    // item. A selection that is not a dictionary item only raises SelectedItem.
                    if (_selectedItem != null && _selectedItem is SoeOdViewModelItem)
                    {
                        SoeOdViewModelItem itemVM = (SoeOdViewModelItem)_selectedItem;
                        this.InitCmdSoeOdValue = itemVM.SoeOdEntry;
                        this.InitCmdEnumValues = itemVM.SoeOdEntry.EnumValues;
                        this.InitCmdValue = SoeOdViewModelSoeOdTypeHelper.ConvertSoeOdEntry(itemVM.SoeOdEntry, null);
                        this.Idn = itemVM.Index;
                        this.Comment = itemVM.Name;
                    }
                }
            }
        }

        public object ScrolledItem
        {
            get
            {
                return _scrolledItem;
            }
            set
            {
                if (_scrolledItem != value)
                {
                    _scrolledItem = value;
                    OnPropertyChanged("ScrolledItem");
                }
            }
        }

        /// <summary>
        /// The channel box is editable only when adding and when the parent offers more than one
        /// channel, so an edited command keeps its channel.
        /// </summary>
        public bool IsChannelBoxEnabled
        {
            get
            {
                if (this.EditMode)
                {
                    return false;
                }
                if (ChannelList.Count > 1)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// After this, Dictionary, ChannelList, IsChannelBoxEnabled and CanApplyChanges read a null
        /// _parent and throw NullReferenceException.
        /// </summary>
        protected override void OnDispose()
        {
            base.OnDispose();
            _parent = null;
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
        /// Walks the parent's init commands and blocks applying when another SoE command, not the
        /// one being edited, already has the same IDN and channel. Items that are not SoE commands
        /// are skipped. Example: if another command holds IDN 32 on channel 0, entering IDN 32 and
        /// channel 0 returns false, while channel 1 returns true.
        /// </summary>
        bool CanApplyChanges
        {
            get
            {
                // check existance
                foreach (InitCmdsViewModelItem itemVM in _parent.Items)
                {      
                    EcSlaveCfgSoe.InitCmd soeObject = itemVM.InitCmdObject as EcSlaveCfgSoe.InitCmd;
                    // Handle only SoE Objects
                    if (soeObject != null && soeObject != _soeObject)
                    {
                        // Idn/Chn already exist ?
                        if (soeObject.Idn == Idn && soeObject.Chn == Chn)
                        {
                            return false;
                        }
                    }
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
        /// Only scrolls the view to the first item with the given index by setting ScrolledItem. It
        /// does not select that item, so the value fields stay as they are, and no match leaves
        /// ScrolledItem unchanged.
        /// </summary>
        public void PreSelectItem(uint index)
        {
            if (Dictionary == null || Dictionary.Items == null)
                return;

            foreach (SoeOdViewModelItem itemVM in Dictionary.Items)
            {
                if (index == itemVM.Index)
                {
                    ScrolledItem = itemVM;
                    break;
                }
            }
        }
    }
}
