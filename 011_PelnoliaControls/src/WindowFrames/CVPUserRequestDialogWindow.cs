/*
 * A request dialog whose caller can block until the user answers. Button clicks go through
 * CanExecute and Execute, which store the pressed button in DialogResult, run the optional
 * DialogResultCommand and close the window. The Closing handler sets _isClosed, and
 * WaitForDialogResult polls that flag while it pumps the dispatcher.
 */
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Pelnolia.Controls.Implementations;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Controls.WindowFrames
{
    public class CVPUserRequestDialogWindow : CVPMessageDialogWindow
    {
        const string DefaultDialogStyle = "PELNOLIA_UserRequestDialogWindowStyle";
        /// <summary>
        /// 300000 ms is five minutes, which is 15000 polls of 20 ms before the wait gives up.
        /// </summary>
        const int MaxWaitMilliseconds = 300000;
        const int PollIntervalMilliseconds = 20;

        public static readonly DependencyProperty DialogResultCommandProperty = DependencyProperty.Register("DialogResultCommand", typeof(VPDelegateCommand<EVPDialogButtonTypes>), typeof(CVPUserRequestDialogWindow), new UIPropertyMetadata(null));
        public static readonly DependencyProperty DialogResultProperty = DependencyProperty.Register("DialogResult", typeof(EVPDialogButtonTypes), typeof(CVPUserRequestDialogWindow), new UIPropertyMetadata(default(EVPDialogButtonTypes)));

        /// <summary>
        /// Set by every close, including closes that do not go through a button; in that case
        /// DialogResult keeps its earlier value.
        /// </summary>
        bool _isClosed;

        public VPDelegateCommand<EVPDialogButtonTypes> DialogResultCommand
        {
            get => (VPDelegateCommand<EVPDialogButtonTypes>)GetValue(DialogResultCommandProperty);
            set => SetValue(DialogResultCommandProperty, value);
        }

        public EVPDialogButtonTypes DialogResult
        {
            get => (EVPDialogButtonTypes)GetValue(DialogResultProperty);
            set => SetValue(DialogResultProperty, value);
        }

        public CVPUserRequestDialogWindow()
        {
            Initialize();

            Buttons = VPDialogButtonFactory.Instance.CreateDefaultRequestButtons(CanExecute, Execute);
        }

        public CVPUserRequestDialogWindow(EVPMessageButtons availableResultTypes)
        {
            Initialize();

            Buttons = VPDialogButtonFactory.Instance.CreateDefaultButtons(availableResultTypes, CanExecute, Execute);
        }

        void Initialize()
        {
            System.Windows.Automation.AutomationProperties.SetAutomationId(this, GetType().Name);

            var useDefaultDialogStyle = Application.Current.TryFindResource(DefaultDialogStyle);
            if (useDefaultDialogStyle != null)
            {
                Style = (Style) useDefaultDialogStyle;
            }

            IconSource = "/Pelnolia.Icons;component/Basic/Help_128.png";

            Closing += (sender, args) => _isClosed = true;
        }

        protected virtual bool CanExecute(EVPDialogButtonTypes button)
        {
            // With no command, every button is enabled; otherwise the command decides for each
            // button.
            return DialogResultCommand == null || DialogResultCommand.CanExecute(button);
        }

        protected virtual void Execute(EVPDialogButtonTypes button)
        {
            // The result is set before Close, so it is already in place when Closing sets
            // _isClosed and the waiting loop returns.
            DialogResult = button;
            DialogResultCommand?.Execute(button);
            Close();
        }

        public EVPDialogButtonTypes WaitForDialogResult()
        {
            int waitedMilliseconds = 0;
            for (; !_isClosed && waitedMilliseconds < MaxWaitMilliseconds; waitedMilliseconds += PollIntervalMilliseconds)
            {
                // Once the dispatcher is shutting down it can no longer process work, so the loop
                // stops and returns the current result without forcing Cancel.
                if (Dispatcher.HasShutdownStarted || Dispatcher.HasShutdownFinished)
                {
                    break;
                }

                // Invoking an empty delegate at Background priority on the UI thread first runs
                // the queued work of higher priority, such as input and rendering, so the dialog
                // stays responsive while this call blocks.
                Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(() => { }));
                Thread.Sleep(PollIntervalMilliseconds);
            }

            // The counter reaches the limit only on a full timeout, for example when there is no
            // answer after 15000 polls, and the answer is then treated as Cancel.
            if (waitedMilliseconds >= MaxWaitMilliseconds)
            {
                DialogResult = EVPDialogButtonTypes.CancelButton;
            }

            return DialogResult;
        }
    }
}
