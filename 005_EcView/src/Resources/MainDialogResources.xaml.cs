using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Ribbon;
using EcViewModel;
using Infragistics.Controls.Menus;

namespace EcView.Resources
{
    public partial class MainDialogResources : ResourceDictionary
    {
        public MainDialogResources()
        {
            InitializeComponent();
        }

        #region Event Handling

        #region XamContextMenu menu

        /// <summary>
        /// Each time a menu opens, every item's OpenCommand runs first, receiving the Loaded args.
        /// Items that are not MenuItemViewModel, or that have no OpenCommand, are skipped.
        /// </summary>
        private void XamContextMenuLoaded( object sender, RoutedEventArgs e )
        {
            XamContextMenu menu = ( XamContextMenu )sender;

            // dirty update of menu items
            menu.ItemsSource = menu.ItemsSource;

            // ItemsSource can be null when the menu has no items bound, so the loop is guarded.
            if( null != menu.ItemsSource )
            {
                foreach( object item in menu.ItemsSource )
                {
                    MenuItemViewModel viewModel = item as MenuItemViewModel;

                    if( null != viewModel )
                    {
                        if( null != viewModel.OpenCommand )
                        {
                            viewModel.OpenCommand.Execute( e );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The clicked item's DataContext gives its view model. The item's Command receives the
        /// click args, and items without a view model or command, or whose command cannot run
        /// now, do nothing.
        /// </summary>
        private void XamContextMenuClicked( object sender, ItemClickedEventArgs e )
        {
            MenuItemViewModel viewModel = ( ( FrameworkElement )e.Item ).DataContext as MenuItemViewModel;

            if( null != viewModel )
            {
                if( null != viewModel.Command && viewModel.Command.CanExecute( e ) )
                {
                    viewModel.Command.Execute( e );
                }
            }
        }

        #endregion

        #endregion
    }
}
