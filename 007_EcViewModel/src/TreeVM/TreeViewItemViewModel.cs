using System.Collections.ObjectModel;
using System.Windows.Media;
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
        private Brush _textColor = DiagDeviceDefaultColor;
        private string _toolTip;
        private BitmapImage _groupIcon;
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

        /// <summary>
        /// Text colours of a node: normal, a checked device without findings, a device with a
        /// finding (line crossed, bus mismatch).
        /// </summary>
        public static SolidColorBrush DiagDeviceDefaultColor => Brushes.Black;

        public static SolidColorBrush DiagDeviceOkColor => Brushes.DarkGreen;

        public static SolidColorBrush DiagDeviceWarnColor => Brushes.DarkOrange;

        public TreeViewItemViewModel Parent { get; protected set; }

        public Brush TextColor
        {
            get { return _textColor; }
            set
            {
                if (_textColor == value) return;
                _textColor = value;
                OnPropertyChanged("TextColor");
            }
        }

        public string ToolTip
        {
            get { return _toolTip; }
            set
            {
                if (_toolTip == value) return;
                _toolTip = value;
                OnPropertyChanged("ToolTip");
            }
        }

        /// <summary>
        /// Second icon of a node, the icon of the group the slave belongs to; null for none.
        /// </summary>
        public BitmapImage GroupIcon
        {
            get { return _groupIcon; }
            set
            {
                if (_groupIcon == value) return;
                _groupIcon = value;
                OnPropertyChanged("GroupIcon");
            }
        }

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
