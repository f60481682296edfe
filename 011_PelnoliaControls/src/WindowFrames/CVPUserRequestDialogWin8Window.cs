/*
 * A request dialog in Win8 style that records which button the user pressed. Its buttons come from
 * the factory, either the default request set or a set the caller chooses, and they route through
 * CanExecute and Execute. Those methods consult an optional DialogResultCommand, store the pressed
 * button in DialogResult and close the window. The DefaultDialogStyle override supplies the style
 * key to the base class.
 */
using System.Windows;
using Pelnolia.Controls.Implementations;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;


namespace Pelnolia.Controls.WindowFrames
{
    public class CVPUserRequestDialogWin8Window : CVPMessageDialogWindowBase
    {
        public static readonly DependencyProperty DialogResultCommandProperty = DependencyProperty.Register("DialogResultCommand", typeof(VPDelegateCommand<EVPDialogButtonTypes>), typeof(CVPUserRequestDialogWin8Window), new UIPropertyMetadata(null));
        public static readonly DependencyProperty DialogResultProperty = DependencyProperty.Register("DialogResult", typeof(EVPDialogButtonTypes), typeof(CVPUserRequestDialogWin8Window), new UIPropertyMetadata(default(EVPDialogButtonTypes)));


        public VPDelegateCommand<EVPDialogButtonTypes> DialogResultCommand
        {
            get
            {
                return (VPDelegateCommand<EVPDialogButtonTypes>)GetValue(DialogResultCommandProperty);
            }
            set
            {
                SetValue(DialogResultCommandProperty, value);
            }
        }


        public EVPDialogButtonTypes DialogResult
        {
            get
            {
                return (EVPDialogButtonTypes)GetValue(DialogResultProperty);
            }
            set
            {
                SetValue(DialogResultProperty, value);
            }
        }

        protected override string DefaultDialogStyle { get; } = "PELNOLIA_UserRequestDialogWindowWin8Style";


        public CVPUserRequestDialogWin8Window()
        {
            Initialize();

            Buttons = VPDialogButtonFactory.Instance.CreateDefaultRequestButtons(CanExecute, Execute);
        }

        public CVPUserRequestDialogWin8Window(EVPMessageButtons availableResultTypes)
        {
            Initialize();

            Buttons = VPDialogButtonFactory.Instance.CreateDefaultButtons(availableResultTypes, CanExecute, Execute);
        }

        void Initialize()
        {
            // The runtime type name gives each subclass its own automation id.
            System.Windows.Automation.AutomationProperties.SetAutomationId(this, GetType().Name);

            IconSource = "/Pelnolia.Icons;component/Basic/Help_128.png";
            CloseButtonVisibility = true;
            IsResizable = false;
            IsMoveable = true;

            MinHeight = 250;
            MinWidth = 500;
        }

        protected virtual bool CanExecute(EVPDialogButtonTypes button)
        {
            // With no command set, every button is enabled; otherwise the command decides for each
            // button.
            return DialogResultCommand == null || DialogResultCommand.CanExecute(button);
        }

        protected virtual void Execute(EVPDialogButtonTypes button)
        {
            // DialogResult is stored before the command runs and before Close, so both the command
            // and any code that reads the result after closing see the pressed button.
            DialogResult = button;
            DialogResultCommand?.Execute(button);
            Close();
        }


        public EVPDialogButtonTypes WaitForDialogResult()
        {
            // Returns the current value at once without waiting; before any button is pressed,
            // this is the enum's default value.
            return DialogResult;
        }
    }
}
