/*
 * Dialog window whose content is an IVPDialogContent held in a dependency property. Setting
 * non-null content resizes the window to the content's MinParentHeight and MinParentWidth, falling
 * back to DefaultHeight and DefaultWidth when either is not positive, and makes the content
 * visible. While CloseSuspended is true, every close request is cancelled.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using Pelnolia.VPSystem.VPManagement.DialogFactory;

namespace Pelnolia.Controls
{
    public class CVPDialogWindow : CVPDialogWindowFrame, IVPDialogWindow
    {
        private const string DefaultDialogStyle = "PELNOLIA_StandardDialogWindowWin8Style";

        public static readonly DependencyProperty DialogContentControlProperty = DependencyProperty.Register(nameof(DialogContentControl), typeof(IVPDialogContent), typeof(CVPDialogWindow), new FrameworkPropertyMetadata(null, OnDpDialogContentChanged));

        /// <inheritdoc />
        public double DefaultHeight { get; set; }
        /// <inheritdoc />
        public double DefaultWidth { get; set; }
        /// <inheritdoc />
        public bool CloseSuspended { get; set; }

        public IVPDialogContent DialogContentControl
        {
            get { return (IVPDialogContent) GetValue(DialogContentControlProperty); }
            set { SetValue(DialogContentControlProperty, value); }
        }

        private static void OnDpDialogContentChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var dialog = target as CVPDialogWindow;
            if (dialog == null)
            {
                return;
            }

            var dialogContent = (IVPDialogContent) e.NewValue;
            if (dialogContent != null)
            {
                // For example, MinParentHeight 0 with DefaultHeight 500 gives Height 500, while
                // 720 gives 720. Clearing the content to null leaves the size as it was.
                dialog.Height = dialogContent.MinParentHeight > 0 ? dialogContent.MinParentHeight : dialog.DefaultHeight;
                dialog.Width = dialogContent.MinParentWidth > 0 ? dialogContent.MinParentWidth : dialog.DefaultWidth;
                dialogContent.Visibility = Visibility.Visible;
            }
        }

        public CVPDialogWindow()
        {
            object dialogStyle = Application.Current.TryFindResource(DefaultDialogStyle);
            if (dialogStyle != null)
            {
                Style = (Style) dialogStyle;
            }

            // These fallback sizes can be replaced after this constructor runs, as the group
            // window does with 550 high and 700 wide.
            DefaultHeight = 500;
            DefaultWidth = 600;
        }

        public void SetFocus()
        {
            // The window is focused first. Content that is not a UIElement gets no focus of its
            // own.
            Focus();

            if (DialogContentControl is UIElement)
            {
                ((UIElement) DialogContentControl).Focus();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The flag overwrites any earlier cancel value before base.OnClosing raises the
            // Closing event, so Closing handlers still see it and may change it.
            e.Cancel = CloseSuspended;
            base.OnClosing(e);
        }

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
