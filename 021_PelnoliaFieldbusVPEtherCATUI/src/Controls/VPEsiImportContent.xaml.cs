/*
 * Code-behind that forwards button clicks and grid loading to the VPEsiImportModel in the
 * DataContext, and does nothing when the DataContext is null or of another type. It makes itself
 * focusable and takes keyboard focus each time it turns visible. It detaches that handler in
 * Dispose.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Pelnolia.Controls;
using Pelnolia.Fieldbus.VPEtherCAT.UI.Model;

namespace Pelnolia.Fieldbus.VPEtherCAT.UI.Controls
{
    public partial class VPEsiImportContent
    {
        readonly DependencyPropertyChangedEventHandler _focusHandler;

        public VPEsiImportContent()
        {
            _focusHandler = (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    Focusable = true;

                    Keyboard.Focus(this);
                }
            };
            IsVisibleChanged += _focusHandler;

            InitializeComponent();
        }

        private void OnClickButtonSearchGsdFolder(object sender, RoutedEventArgs e)
        {
            var model = DataContext as VPEsiImportModel;
            if (model != null)
            {
                model.BrowseFolder();
            }
        }

        private void OnClickInstallEsi(object sender, RoutedEventArgs e)
        {
            var model = DataContext as VPEsiImportModel;
            if (model != null)
            {
                model.DoInstallSelectedEsiFiles();
            }
        }


        /// <summary>
        /// SearchFolder runs before SetReadOnlyStates, so the states are applied to the rows of
        /// _urGrid as they stand after the search.
        /// </summary>
        private void OnStartParse(object sender, RoutedEventArgs e)
        {
            var model = DataContext as VPEsiImportModel;
            if (model != null)
            {
                model.SearchFolder();
                model.SetReadOnlyStates(_urGrid.Rows);
            }
        }

        /// <summary>
        /// Applies the read-only states on first load as well, so rows shown before any search also
        /// get them.
        /// </summary>
        private void OnGridLoaded(object sender, RoutedEventArgs e)
        {
            var model = DataContext as VPEsiImportModel;
            if (model == null)
                return;

            model.SetReadOnlyStates(_urGrid.Rows);
        }

        public override void Dispose()
        {
            IsVisibleChanged -= _focusHandler;

            base.Dispose();
        }
    }
}
