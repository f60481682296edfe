/*
 * Filter tree nodes and the settings they carry. Setting exposes an XML entry, and SubSetting
 * exposes one of its sub-entries. SubSetting reads and writes the sub-entry's fields directly, so
 * edits change the underlying data at once, and its Update command writes the current value
 * through the parent CfgXmlFilterViewModel.
 */
using EcCore;
using EcEniEngine;
using System.Collections.ObjectModel;

namespace EcViewModel.ItemVM
{
    public class Filter
    {
        public string Name { get; set; }
        public uint Id { get; set; }
        public uint ParentId { get; set; }

        public bool ReadOnly { get; set; }

        public ObservableCollection<Filter> FilterChildrenCollection { get; set; }
        public ObservableCollection<Setting> FilterSettings { get; set; }

        /// <summary>
        /// Both collections start empty, never null, so children and settings can be added straight
        /// away.
        /// </summary>
        public Filter()
        {
            FilterChildrenCollection = new ObservableCollection<Filter>();
            FilterSettings = new ObservableCollection<Setting>();
        }
    }

    public class Setting : ViewModelBase
    {
        /// <summary>
        /// Name, IndexAsString and Index read this field, so it must be assigned before they are
        /// read.
        /// </summary>
        public EcSlaveCfgXml.Entry FilterSetting;

        public string Name { get { return FilterSetting.Name; } }
        public string IndexAsString { get { return FilterSetting.Index.ToString(); } }
        public uint Index { get { return FilterSetting.Index; } }

        private ObservableCollection<SubSetting> _subSettings;
        public ObservableCollection<SubSetting> SubSettings
        {
            get { return _subSettings; }
            set
            {
                if (_subSettings != value)
                {
                    _subSettings = value;
                    OnPropertyChanged("SubSettings");
                }
            }
        }

        public Setting()
        {
            _subSettings = new ObservableCollection<SubSetting>();
        }
    }

    public class SubSetting : ViewModelBase
    {
        protected CfgXmlFilterViewModel Parent;

        public SubSetting(CfgXmlFilterViewModel parent)
        {
            Parent = parent;
        }

        private RelayCommand _updateCommand;
        public System.Windows.Input.ICommand UpdateCommand
        {
            get { return _updateCommand ?? (_updateCommand = new RelayCommand((param) => this.Update(), (param) => CanUpdate)); }
        }

        public EcSlaveCfgXml.SubEntry SubEntry { get; set; }

        public string Name { get { return SubEntry.Name; } }
        /// <summary>
        /// The setter changes the sub-entry itself. No separate pending value is kept, unlike
        /// CfgXmlSlaveViewModelSubItem.
        /// </summary>
        public string ValueAsString { get { return SubEntry.ValueAsString; } set { if (SubEntry.ValueAsString != value) { SubEntry.ValueAsString = value; OnPropertyChanged("ValueAsString"); } } }
        /// <summary>
        /// This compares object references, so a newly boxed equal value is still stored and
        /// reported as changed.
        /// </summary>
        public object ValueToWrite { get { return SubEntry.Value; } set { if (SubEntry.Value != value) { SubEntry.Value = value; OnPropertyChanged("ValueToWrite"); } } }

        public bool Visible { get { return SubEntry.Visible; } }
        public System.Collections.Generic.List<EcEniSlaveXml.EnumEntry> EnumValues { get { return SubEntry.EnumValues; } set { if (SubEntry.EnumValues != value) { SubEntry.EnumValues = value; OnPropertyChanged("EnumValues"); } } }
        public string TypeAsString { get { return SubEntry.Type; } }

        /// <summary>
        /// Always executable, unlike the slave view's sub-items, which also check whether the value
        /// is editable.
        /// </summary>
        public bool CanUpdate { get { return true; } }

        private void Update()
        {
            Parent.SelectionHelper();
            // ValueToWrite returns SubEntry.Value, so this writes the value the editor has already
            // stored in the sub-entry.
            Parent.WriteItemValue(SubEntry, ValueToWrite);
        }
    }
}
