using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;

namespace EcViewModel.TreeVM
{
    /// <summary>
    /// A node of the tree of the main dialog: text, icon, parent and child nodes, and the
    /// expanded and selected state that the tree view binds to. Derived nodes are created in two
    /// steps, the constructor and then Init.
    /// </summary>
    public abstract class TreeViewItemViewModel : ViewModelBase
    {
        private string _text;
        private BitmapImage _icon;
        private bool _isExpanded;
        private bool _isSelected;
        private MainDialogViewModel _mainDialogVm;

        protected TreeViewItemViewModel(TreeViewItemViewModel parent)
        {
            Parent = parent;
            Children = new ObservableCollection<TreeViewSubItemViewModel>();
        }

        public static BitmapImage DefaultImg => ViewModelSettings.ConfigDeviceIcon;

        public static BitmapImage DiagDeviceInitIcon => ViewModelSettings.DiagDeviceInitIcon;

        public static BitmapImage DiagDevicePreOpIcon => ViewModelSettings.DiagDevicePreOpIcon;

        public static BitmapImage DiagDeviceSafeOpIcon => ViewModelSettings.DiagDeviceSafeOpIcon;

        public static BitmapImage DiagDeviceOpIcon => ViewModelSettings.DiagDeviceOpIcon;

        public TreeViewItemViewModel Parent { get; protected set; }

        public ObservableCollection<TreeViewSubItemViewModel> Children { get; private set; }

        /// <summary>
        /// The main dialog; a node without its own takes its parent's.
        /// </summary>
        public MainDialogViewModel MainDialogVm
        {
            get { return _mainDialogVm ?? Parent?.MainDialogVm; }
            set { _mainDialogVm = value; }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                if (_text == value) return;
                _text = value;
                OnPropertyChanged("Text");
                OnPropertyChanged("DisplayName");
            }
        }

        public BitmapImage Icon
        {
            get { return _icon; }
            set
            {
                if (_icon == value) return;
                _icon = value;
                OnPropertyChanged("Icon");
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded == value) return;
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Second step of the construction, run once the node hangs in the tree.
        /// </summary>
        protected virtual void Init()
        {
        }
    }
}
