using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using Pelnolia.Controls.WindowFrames;
using Pelnolia.VPSystem.VPManagement.DialogFactory;

namespace Pelnolia.Controls
{
    /// <summary>
    /// Frame of the dialogs: a header with caption and window buttons, the dialog body and a button
    /// tray. Show puts the frame into a CVPWindowModalDialogContainer, modal when IsModal is set; the
    /// window functions act on that container. Without a style the body shows the Message of a
    /// message dialog, else the DialogContentControl of the dialog.
    /// </summary>
    public class CVPDialogWindowFrame : ContentControl, IVPDialogWindowFrame
    {
        public static readonly DependencyProperty HeaderExtendedCaptionProperty = DependencyProperty.Register(nameof(HeaderExtendedCaption), typeof(string), typeof(CVPDialogWindowFrame), new FrameworkPropertyMetadata(string.Empty));
        public static readonly DependencyProperty CloseButtonVisibilityProperty = DependencyProperty.Register(nameof(CloseButtonVisibility), typeof(bool), typeof(CVPDialogWindowFrame), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty MaximizeButtonVisibilityProperty = DependencyProperty.Register(nameof(MaximizeButtonVisibility), typeof(bool), typeof(CVPDialogWindowFrame), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty MinimizeButtonVisibilityProperty = DependencyProperty.Register(nameof(MinimizeButtonVisibility), typeof(bool), typeof(CVPDialogWindowFrame), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsModalProperty = DependencyProperty.Register(nameof(IsModal), typeof(bool), typeof(CVPDialogWindowFrame), new FrameworkPropertyMetadata(false));
        /// <summary>
        /// Emptying the Border's name takes the header out of the window drag, since the container
        /// drags only by the Border named HeaderAreaName. The default true matches the name given
        /// in the constructor.
        /// </summary>
        public static readonly DependencyProperty IsMoveableProperty = DependencyProperty.Register(nameof(IsMoveable), typeof(bool), typeof(CVPDialogWindowFrame), new FrameworkPropertyMetadata(true, (d, e) => ((CVPDialogWindowFrame)d)._headerArea.Name = (bool)e.NewValue ? HeaderAreaName : string.Empty));
        /// <summary>
        /// Before Show there is no window yet, so Show applies the current IsResizable itself.
        /// </summary>
        public static readonly DependencyProperty IsResizableProperty = DependencyProperty.Register(nameof(IsResizable), typeof(bool), typeof(CVPDialogWindowFrame), new FrameworkPropertyMetadata(true, (d, e) => ((CVPDialogWindowFrame)d).ApplyResizeMode()));
        public static readonly DependencyProperty DialogButtonTrayInlineControlProperty = DependencyProperty.Register(nameof(DialogButtonTrayInlineControl), typeof(UIElement), typeof(CVPDialogWindowFrame), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Setting Buttons rebuilds the tray at once; the Loaded handler rebuilds it again on every
        /// load.
        /// </summary>
        public static readonly DependencyProperty ButtonsProperty = DependencyProperty.Register(nameof(Buttons), typeof(List<IVPDialogButton>), typeof(CVPDialogWindowFrame), new FrameworkPropertyMetadata(null, (d, e) => ((CVPDialogWindowFrame)d).FillButtonTray()));

        /// <summary>
        /// CVPWindowModalDialogContainer drags its window by the Border of this name.
        /// </summary>
        private const string HeaderAreaName = "HeaderArea";

        private readonly Border _headerArea;
        private Window _host;
        private DispatcherFrame _waitFrame;

        public CVPDialogWindowFrame()
        {
            var caption = new TextBlock { FontWeight = FontWeights.SemiBold, VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
            caption.SetBinding(TextBlock.TextProperty, new Binding(nameof(HeaderExtendedCaption)) { Source = this });
            var header = new DockPanel { LastChildFill = true };
            // Buttons docked right stack from the right edge in the order added, so Close sits
            // outermost. The caption is added last and fills the rest.
            header.Children.Add(HeaderButton("\u2715", CloseButtonVisibilityProperty, Close));
            header.Children.Add(HeaderButton("\u25A1", MaximizeButtonVisibilityProperty, Maximize));
            header.Children.Add(HeaderButton("\u2013", MinimizeButtonVisibilityProperty, Minimize));
            header.Children.Add(caption);
            // The initial name has to match the IsMoveable default of true, because the callback
            // runs only when the value changes.
            _headerArea = new Border { Name = HeaderAreaName, Padding = new Thickness(8, 4, 4, 4), Background = SystemColors.ControlBrush, Child = header };
            DockPanel.SetDock(_headerArea, Dock.Top);

            ButtonTray = new CVPDialogButtonTray();
            var inline = new ContentPresenter { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(10, 0, 0, 0) };
            inline.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(DialogButtonTrayInlineControl)) { Source = this });
            DockPanel.SetDock(inline, Dock.Left);
            // The inline control docks left, and the tray is the last child, so it takes the
            // remaining width.
            var tray = new DockPanel { Children = { inline, ButtonTray } };
            DockPanel.SetDock(tray, Dock.Bottom);

            // The body names members of the derived dialogs: the text of a message window, else
            // the content control of a dialog window.
            var body = new ContentPresenter { Margin = new Thickness(10) };
            // The first of these paths that resolves on the derived type supplies the body.
            var bodyBinding = new PriorityBinding();
            bodyBinding.Bindings.Add(new Binding("Message") { Source = this });
            bodyBinding.Bindings.Add(new Binding("DialogContentControl") { Source = this });
            body.SetBinding(ContentPresenter.ContentProperty, bodyBinding);

            // The header and tray dock top and bottom before the body is added, so the body, as
            // the last child, fills what is left.
            Content = new Border
            {
                Background = SystemColors.WindowBrush,
                BorderBrush = SystemColors.ActiveBorderBrush,
                BorderThickness = new Thickness(1),
                Child = new DockPanel { Children = { _headerArea, tray, body } }
            };

            // Loaded can fire each time the frame enters a visual tree, so the tray is refilled
            // every time.
            Loaded += (sender, args) => InitializeButtonTray();
        }

        /// <summary>
        /// Raised before the frame closes; a handler that sets Cancel keeps it open.
        /// </summary>
        public event CancelEventHandler Closing;

        protected CVPDialogButtonTray ButtonTray { get; }

        public bool IsClosed { get; private set; }

        /// <summary>
        /// When set, Show of a frame that is not modal returns only once the frame has closed.
        /// </summary>
        public bool WaitUntilClose { get; set; }

        public string HeaderExtendedCaption
        {
            get => (string)GetValue(HeaderExtendedCaptionProperty);
            set => SetValue(HeaderExtendedCaptionProperty, value);
        }

        public bool CloseButtonVisibility
        {
            get => (bool)GetValue(CloseButtonVisibilityProperty);
            set => SetValue(CloseButtonVisibilityProperty, value);
        }

        public bool MaximizeButtonVisibility
        {
            get => (bool)GetValue(MaximizeButtonVisibilityProperty);
            set => SetValue(MaximizeButtonVisibilityProperty, value);
        }

        public bool MinimizeButtonVisibility
        {
            get => (bool)GetValue(MinimizeButtonVisibilityProperty);
            set => SetValue(MinimizeButtonVisibilityProperty, value);
        }

        public bool IsModal
        {
            get => (bool)GetValue(IsModalProperty);
            set => SetValue(IsModalProperty, value);
        }

        public bool IsMoveable
        {
            get => (bool)GetValue(IsMoveableProperty);
            set => SetValue(IsMoveableProperty, value);
        }

        public bool IsResizable
        {
            get => (bool)GetValue(IsResizableProperty);
            set => SetValue(IsResizableProperty, value);
        }

        public UIElement DialogButtonTrayInlineControl
        {
            get => (UIElement)GetValue(DialogButtonTrayInlineControlProperty);
            set => SetValue(DialogButtonTrayInlineControlProperty, value);
        }

        public List<IVPDialogButton> Buttons
        {
            get => (List<IVPDialogButton>)GetValue(ButtonsProperty);
            set => SetValue(ButtonsProperty, value);
        }

        /// <summary>
        /// Whether the frame's window is the active one; setting true brings it to the front.
        /// </summary>
        public bool IsActive
        {
            get => _host?.IsActive ?? false;
            set
            {
                if (value)
                    BringToFront();
            }
        }

        /// <summary>
        /// Puts the buttons into the tray; runs each time the frame is loaded.
        /// </summary>
        public virtual void InitializeButtonTray()
        {
            FillButtonTray();
        }

        public void Show()
        {
            // The window is created once per showing. OnHostClosed clears _host, so a Show after a
            // close builds a new window.
            if (_host == null)
            {
                IsClosed = false;
                _host = new CVPWindowModalDialogContainer(this);
                _host.Closing += OnHostClosing;
                _host.Closed += OnHostClosed;
                var owner = Application.Current?.MainWindow;
                // The owner is set only when the main window is visible and is not the host
                // itself.
                if (owner != null && !ReferenceEquals(owner, _host) && owner.IsVisible)
                    _host.Owner = owner;
                ApplyResizeMode();
            }

            // ShowDialog blocks until the window closes and throws on a window that is already
            // visible. A modal frame that is already shown therefore falls through to Show.
            if (IsModal && !_host.IsVisible)
            {
                _host.ShowDialog();
                return;
            }

            _host.Show();
            // Waiting applies only to the non-modal path, because ShowDialog has already blocked.
            if (WaitUntilClose)
                WaitForDialogClosed();
        }

        public void Close()
        {
            // With a window, Closing is raised through the window's own Closing event, and
            // IsClosed is set in OnHostClosed.
            if (_host != null)
            {
                _host.Close();
                return;
            }

            // Without a window, Closing is raised directly, and IsClosed becomes true unless a
            // handler cancelled.
            var args = new CancelEventArgs();
            OnClosing(args);
            IsClosed = !args.Cancel;
        }

        public void Hide()
        {
            _host?.Hide();
        }

        public void UnHide()
        {
            _host?.Show();
        }

        public void Maximize()
        {
            if (_host != null)
                _host.WindowState = WindowState.Maximized;
        }

        public void Minimize()
        {
            if (_host != null)
                _host.WindowState = WindowState.Minimized;
        }

        public void BringToFront()
        {
            if (_host == null)
                return;
            if (_host.WindowState == WindowState.Minimized)
                _host.WindowState = WindowState.Normal;
            _host.Activate();
        }

        /// <summary>
        /// Centres the frame's window over its owner, or in the work area of the screen when it has
        /// none.
        /// </summary>
        public void CenterDialogWindow()
        {
            if (_host == null)
                return;

            // A minimized owner gives no usable bounds, so the work area is used instead.
            Rect area = _host.Owner != null && _host.Owner.WindowState != WindowState.Minimized
                ? new Rect(_host.Owner.Left, _host.Owner.Top, _host.Owner.ActualWidth, _host.Owner.ActualHeight)
                : SystemParameters.WorkArea;
            // A window larger than the area is pinned to the area's left or top edge. Example:
            // area width 800 and window width 1000 give an offset of 0, not -100.
            _host.Left = area.Left + Math.Max(0, (area.Width - _host.ActualWidth) / 2);
            _host.Top = area.Top + Math.Max(0, (area.Height - _host.ActualHeight) / 2);
        }

        /// <summary>
        /// Keeps the dispatcher running until the frame has closed; returns at once when it is not
        /// shown.
        /// </summary>
        public void WaitForDialogClosed()
        {
            // A wait that is already running makes a second call return at once instead of nesting
            // another frame.
            if (_host == null || IsClosed || _waitFrame != null)
                return;

            _waitFrame = new DispatcherFrame();
            // PushFrame runs the dispatcher until OnHostClosed sets Continue to false.
            Dispatcher.PushFrame(_waitFrame);
            _waitFrame = null;
        }

        protected virtual void OnClosing(CancelEventArgs e)
        {
            Closing?.Invoke(this, e);
        }

        private void OnHostClosing(object sender, CancelEventArgs e)
        {
            OnClosing(e);
        }

        private void OnHostClosed(object sender, EventArgs e)
        {
            // The handlers are detached before _host is cleared, so a closed window keeps no
            // reference to this frame.
            _host.Closing -= OnHostClosing;
            _host.Closed -= OnHostClosed;
            // The frame is freed from the closed window, so a later Show can host it again.
            _host.Content = null;
            _host = null;
            IsClosed = true;
            // This ends the frame pushed by WaitForDialogClosed, which lets a waiting Show return.
            if (_waitFrame != null)
                _waitFrame.Continue = false;
        }

        private void ApplyResizeMode()
        {
            if (_host != null)
                _host.ResizeMode = IsResizable ? ResizeMode.CanResize : ResizeMode.NoResize;
        }

        private void FillButtonTray()
        {
            ButtonTray.Clear();
            // A null Buttons list leaves the tray empty, and entries that are not UIElements are
            // skipped.
            foreach (UIElement button in (Buttons ?? Enumerable.Empty<IVPDialogButton>()).OfType<UIElement>())
            {
                // A button taken from another frame's tray leaves that tray first.
                (VisualTreeHelper.GetParent(button) as Panel)?.Children.Remove(button);
                ButtonTray.Add(button);
            }
        }

        private Button HeaderButton(string glyph, DependencyProperty visibleProperty, Action click)
        {
            // Header buttons take no focus away from the body.
            var button = new Button { Content = glyph, Width = 24, Margin = new Thickness(2, 0, 0, 0), Focusable = false, Background = Brushes.Transparent, BorderThickness = new Thickness(0) };
            // True shows the button; false collapses it, so it takes no space.
            button.SetBinding(VisibilityProperty, new Binding(visibleProperty.Name) { Source = this, Converter = new BooleanToVisibilityConverter() });
            button.Click += (sender, args) => click();
            DockPanel.SetDock(button, Dock.Right);
            return button;
        }
    }
}
