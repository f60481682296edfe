/*
 * Code-behind for a control that takes keyboard focus whenever it becomes visible. Once its grid
 * loads, it passes the grid's rows to the VPEsiImportModel found in the DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Pelnolia.Controls;
using Pelnolia.Fieldbus.VPEtherCAT.UI.Model;

namespace Pelnolia.Fieldbus.VPEtherCAT.UI.Controls
{
    public partial class VPEsiCacheTableContent
    {
        /// <summary>
        /// Kept in a field so Dispose can detach the same delegate it attached; it acts only when
        /// visibility turns true.
        /// </summary>
        readonly DependencyPropertyChangedEventHandler _focusHandler;

        public VPEsiCacheTableContent()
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
        private void OnGridLoaded(object sender, RoutedEventArgs e)
        {
            var model = DataContext as VPEsiImportModel;
            if (model == null)
                return;

            model.SetColumns(_grid.Rows);
        }

        public override void Dispose()
        {
            IsVisibleChanged -= _focusHandler;

            base.Dispose();
        }
    }
}
