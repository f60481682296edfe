/*
 * A borderless, transparent top-level window that hosts a dialog frame as its content, sizes
 * itself to that frame and lets the user drag it by the frame's header. Before the frame is placed
 * in the window, its own close button and resizing are turned off and moving is turned on.
 */
using Pelnolia.Controls.Extensions;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Pelnolia.Controls.WindowFrames
{
    public class CVPWindowModalDialogContainer : Window
    {
        public CVPWindowModalDialogContainer()
        {
            Initialize();
        }

        public CVPWindowModalDialogContainer(IVPDialogWindowFrame dlgContent)
        {
            dlgContent.CloseButtonVisibility = false;
            dlgContent.IsResizable = false;
            dlgContent.IsMoveable = true;

            Content = dlgContent;

            Initialize();       
        }

        private void Initialize()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStyle = WindowStyle.None;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            AllowsTransparency = true;
            AllowDrop = true;
            Background = Brushes.Transparent;
            IsHitTestVisible = true;
            ShowInTaskbar = false;
            MinHeight = 500;
            MinWidth = 600;
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            Border border = e.OriginalSource as Border;
            
            if (border == null)
            {
                // A click on an element inside a border is traced to the Border that FindParent
                // returns for it, and the window drags only when that border is named HeaderArea.
                border = (e.OriginalSource as FrameworkElement).FindParent<Border>();
                if (border == null)
                {
                    return;
                }
            }

            if (border.Name == "HeaderArea")
            {
                DragMove();
            }
        }
    }
}
