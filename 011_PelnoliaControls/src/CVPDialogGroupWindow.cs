/*
 * Dialog window that pairs a tray of group items with content that changes when a group is
 * selected. GroupItemSource is handed to the tray whenever it changes. The Loaded handler hands it
 * over again, builds a content-swapping command from GetContentHandler when no command was given,
 * raises the loaded flag and picks the initial group. Selection requests that arrive before that
 * flag is set are dropped, so the pick made by the source callback only takes effect once Loaded
 * repeats it. SelectedGroupItemIndex and the tray's SelectedItem are kept in step by matching each
 * item's Index property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.Controls
{
    public class CVPDialogGroupWindow : CVPDialogWindow, IVPGroupDialogWindow
    {
        #region Constants

        private const string DefaultGroupDialogStyle = "PELNOLIA_GroupDialogWindowWin8Style";
        private const string BackgroundColorResource = "Pelnolia.PageBackgroundBrush";

        #endregion Constants

        #region Members

        /// <summary>
        /// Set once the Loaded handler has wired the tray. Until then OnGroupSelectionChanged
        /// returns without doing anything, and nothing shown resets it.
        /// </summary>
        private bool _isloaded;

        public static readonly DependencyProperty GroupItemSourceProperty = DependencyProperty.Register(nameof(GroupItemSource), typeof(List<IVPDialogGroupItem>), typeof(CVPDialogGroupWindow), new FrameworkPropertyMetadata(null, OnDpGroupItemSourceChanged));
        public static readonly DependencyProperty SelectedGroupItemIndexProperty = DependencyProperty.Register(nameof(SelectedGroupItemIndex), typeof(int), typeof(CVPDialogGroupWindow), new FrameworkPropertyMetadata(-1, OnDpGroupItemIndexChanged));
        public static readonly DependencyProperty DialogGroupChangedCommandProperty = DependencyProperty.Register(nameof(DialogGroupChangedCommand), typeof(VPDelegateCommand<int>), typeof(CVPDialogGroupWindow), new FrameworkPropertyMetadata(OnDpCommandSourceChanged));

        #endregion Members

        #region Properties

        public List<IVPDialogGroupItem> GroupItemSource
        {
            get { return (List<IVPDialogGroupItem>) GetValue(GroupItemSourceProperty); }
            set { SetValue(GroupItemSourceProperty, value); }
        }

        private static void OnDpGroupItemSourceChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var groupWindow = target as CVPDialogGroupWindow;

            if (groupWindow == null)
            {
                return;
            }

            // The as-cast turns a null or non-list value into null for the tray. The reselection
            // after it is ignored until the window has loaded.
            groupWindow.DialogGroupItemTray.GroupItems = e.NewValue as List<IVPDialogGroupItem>;
            groupWindow.SetInitialSelectedGroupIndex();
        }

        /// <inheritdoc />
        public int SelectedGroupItemIndex
        {
            get { return (int) GetValue(SelectedGroupItemIndexProperty); }
            set { SetValue(SelectedGroupItemIndexProperty, value); }
        }

        private static void OnDpGroupItemIndexChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var groupWindow = target as CVPDialogGroupWindow;
            if (groupWindow == null)
            {
                return;
            }

            if (e.NewValue == null)
            {
                return;
            }

            groupWindow.OnGroupSelectionChanged((int) e.NewValue);
        }

        public VPDelegateCommand<int> DialogGroupChangedCommand
        {
            get { return (VPDelegateCommand<int>) GetValue(DialogGroupChangedCommandProperty); }
            set { SetValue(DialogGroupChangedCommandProperty, value); }
        }

        private static void OnDpCommandSourceChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var groupWindow = target as CVPDialogGroupWindow;
            if (groupWindow == null)
            {
                return;
            }

            groupWindow.DialogGroupItemTray.GroupItemChangedCommand = e.NewValue as VPDelegateCommand<int>;
        }

        /// <inheritdoc />
        public CVPDialogGroupTray DialogGroupItemTray { get; protected set; }
        /// <inheritdoc />
        public Func<int, IVPDialogContent> GetContentHandler { get; set; }
        /// <inheritdoc />
        public ContentPresenter MainContentFooter { get; set; }

		#endregion Properties

		#region (De)Initialization

		public CVPDialogGroupWindow()
        {
            // The base constructor has already applied the standard dialog style; this replaces it
            // with the group style only when that resource exists.
            object dialogStyle = Application.Current.TryFindResource(DefaultGroupDialogStyle);
            if (dialogStyle != null)
            {
                Style = (Style) dialogStyle;
            }

            // The minimum size also becomes the starting size and the fallback size the base class
            // uses for content without a positive parent size. This replaces the base defaults of
            // 500 high and 600 wide.
            MinHeight = 550;
            MinWidth = 700;

            Height = MinHeight;
            Width = MinWidth;

            DefaultHeight = MinHeight;
            DefaultWidth = MinWidth;

            DialogGroupItemTray = new CVPDialogGroupTray();

            MainContentFooter = new ContentPresenter();

            var backgroundBrushResource = Application.Current.TryFindResource(BackgroundColorResource) as SolidColorBrush;
            DialogGroupItemTray.Background = backgroundBrushResource;
            DialogGroupItemTray.BorderBrush = DialogGroupItemTray.Background;
            DialogGroupItemTray.BorderThickness = new Thickness(0);

            Name = nameof(CVPDialogGroupWindow);
            Loaded += (sender, args) => InitializeGroupItemTray();
        }

        #endregion (De)Initialization

        #region Methods

        /// <summary>
        /// Synchronizes the selected group index with the selected item of the group tray.
        /// </summary>
        private void OnGroupSelectionChanged(int index)
        {
            if (!_isloaded)
            {
                return;
            }

            // Writing the property re-enters this method through its change callback. For index 2
            // from the default -1: the inner call writes the same value, so there is no further
            // callback, and selects the item. The outer call then finds the tray already holding
            // it and returns.
            SelectedGroupItemIndex = index;

            // Items are matched by their Index property, not by their position in the list. No
            // match leaves the tray selection unchanged.
            IVPDialogGroupItem selectedItem = GroupItemSource.FirstOrDefault(item => (item.Index == index));
            if ((selectedItem == null) || Equals(DialogGroupItemTray.SelectedItem, selectedItem))
            {
                return;
            }
            
            DialogGroupItemTray.SelectedItem = selectedItem;
        }

        private void SetInitialSelectedGroupIndex()
        {
            if ((GroupItemSource==null) || (GroupItemSource.Count<=0))
            {
                return;
            }

            // The first item flagged IsSelected wins. With none flagged, index 0 is chosen.
            IVPDialogGroupItem[] selectedItems = GroupItemSource.Where(groupItem => groupItem.IsSelected).ToArray();

            if (selectedItems.Length>0)
            {
                OnGroupSelectionChanged(selectedItems[0].Index);
            }
            else
            {
                // Passes 0 as an Index value, so it selects the item whose Index is 0, which need
                // not be the first item in the list.
                OnGroupSelectionChanged(0);
            }
        }

        private void InitializeGroupItemTray()
        {
            // In the designer the tray is not wired and the loaded flag stays false, so selection
            // is never synchronised there.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            DialogGroupItemTray.GroupItems = GroupItemSource;

			// An explicit command takes priority. With neither a command nor a handler, the tray
			// keeps whatever command it already had.
			if (DialogGroupChangedCommand!=null)
            {
                DialogGroupItemTray.GroupItemChangedCommand = DialogGroupChangedCommand;
            }
            else if (GetContentHandler!=null)
			{
                // Always executable. Executing it replaces DialogContentControl with the handler's
                // content for the chosen index, and the base class's change callback then resizes
                // the window.
                DialogGroupItemTray.GroupItemChangedCommand = new VPDelegateCommand <int>(o => true, i =>
				{
                    DialogContentControl = GetContentHandler(i);
                });
            }

			// Must be set before the initial pick, otherwise OnGroupSelectionChanged would drop
			// it.
			_isloaded = true;
            SetInitialSelectedGroupIndex();

            if (Buttons!=null && Buttons.Count>0)
            {
                // When the parent's focus scope does not already point at this window, the window
                // is first made its focused element. Then the first button becomes focused inside
                // the window's own scope.
                if (Parent!=null && !Equals(FocusManager.GetFocusedElement(Parent), this))
                {
                    FocusManager.SetFocusedElement(Parent, this);
                    FocusManager.SetFocusedElement(this, Buttons[0]);
                }
                else
                {
                    FocusManager.SetFocusedElement(this, Buttons[0]);
                }
            }
		}

		#endregion Methods

		#region implementations IVPDialogWindowFrame 

		Dispatcher IVPDialogWindowFrame.Dispatcher
		{
			get
			{
				return Dispatcher;
			}
		}

		double IVPDialogWindowFrame.MinHeight
		{
			get
			{
				return MinHeight;
			}

			set
			{
				MinHeight = value;
			}
		}

		double IVPDialogWindowFrame.MinWidth
		{
			get
			{
				return MinWidth;
			}

			set
			{
				MinWidth = value;
			}
		}

		void IVPDialogWindowFrame.Close()
		{
			Close();
		}

		#endregion
	}
}
