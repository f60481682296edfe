/*
 * Code-behind for a window whose size-change handler, on its first call only, fixes the sender's
 * MinHeight at the height it was just given, so later resizing cannot make it shorter than that
 * first laid-out size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.Editors;
using System.Windows.Controls.Primitives;

namespace EcView.Dialogs
{
    public partial class AliasEditDialog : System.Windows.Window
    {
        public AliasEditDialog()
        {
            InitializeComponent();
        }

        private bool _resizeFirstTime = true;

        private void AliasEditDialogOnSizeChanged( object sender, SizeChangedEventArgs e ){
            FrameworkElement senderElem = sender as FrameworkElement;
            if ( _resizeFirstTime && senderElem != null )
            {
                senderElem.MinHeight = e.NewSize.Height;
                _resizeFirstTime = false;
            }
        }
    }
}
