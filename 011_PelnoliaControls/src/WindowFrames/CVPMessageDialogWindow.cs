/*
 * A modal message dialog of fixed width and automatic height that exposes header, message, detail,
 * icon and help link as bindable properties for its style's template. The constructor applies the
 * style from application resources when it exists, sets sizes, adds a single OK button that closes
 * the window, and wires a help command that raises a global event carrying the link. Once loaded,
 * the window lays itself out, centers and comes to the front.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Pelnolia.Controls.Implementations;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Controls.WindowFrames
{
    public class CVPMessageDialogWindow : CVPDialogWindow
    {
        const string DefaultDialogStyle = "PELNOLIA_MessageDialogWindowStyleBase";
        const string ShowHelpLinkTopic = "{1E8EB185-B3C0-4C94-8F92-8D4D25076294}";

        /// <summary>
        /// Bindings and styles use the registered names, not the field names: CaptionProperty is
        /// registered as MessageHeader, and the fields ending in SourceProperty are registered
        /// without the Source suffix.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("MessageHeader", typeof(string), typeof(CVPMessageDialogWindow), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty MessageSourceProperty = DependencyProperty.Register("Message", typeof(string), typeof(CVPMessageDialogWindow), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty MessageDetailSourceProperty = DependencyProperty.Register("MessageDetail", typeof(string), typeof(CVPMessageDialogWindow), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty IconSourceProperty = DependencyProperty.Register("IconSource", typeof(string), typeof(CVPMessageDialogWindow), new UIPropertyMetadata("/Pelnolia.Icons;component/Basic/Info_48.png"));
        public static readonly DependencyProperty HelpLinkSourceProperty = DependencyProperty.Register("HelpLink", typeof(string), typeof(CVPMessageDialogWindow), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty HelpOpenCommandProperty = DependencyProperty.Register("HelpOpenCommand", typeof(VPDelegateCommand<string>), typeof(CVPMessageDialogWindow), new UIPropertyMetadata(null));




        ICommand _onClose;
        /// <summary>
        /// Created on first read and reused after that; it can always execute, and executing it
        /// closes the window.
        /// </summary>
        public ICommand OnClose => _onClose ?? (_onClose = new VPDelegateCommand(o => true, o => Close()));

        public bool HasContext { get; set; }

        public string MessageHeader
        {
            get => (string)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }

        public string Message
        {
            get => (string)GetValue(MessageSourceProperty);
            set => SetValue(MessageSourceProperty, value);
        }

        public string MessageDetail
        {
            get => (string)GetValue(MessageDetailSourceProperty);
            set => SetValue(MessageDetailSourceProperty, value);
        }

        public string IconSource
        {
            get => (string)GetValue(IconSourceProperty);
            set => SetValue(IconSourceProperty, value);
        }

        public string HelpLink
        {
            get => (string)GetValue(HelpLinkSourceProperty);
            set => SetValue(HelpLinkSourceProperty, value);
        }

        public VPDelegateCommand<string> HelpOpenCommand
        {
            get => (VPDelegateCommand<string>)GetValue(HelpOpenCommandProperty);
            set => SetValue(HelpOpenCommandProperty, value);
        }



        public CVPMessageDialogWindow()
        {
            // TryFindResource returns null when the key is missing, and the window then keeps the
            // style it would otherwise get.
            var useDefaultDialogStyle = Application.Current.TryFindResource(DefaultDialogStyle);
            if (useDefaultDialogStyle != null)
            {
                Style = (Style) useDefaultDialogStyle;
            }
            
            MinHeight = 250;
            // NaN lets the height follow the content, and MinHeight sets the lower limit.
            Height = double.NaN;
            Width = 550;
            IsResizable = false;

            IsModal = true;

            // Positioning waits for Loaded so that it runs after the window is in a visual tree
            // and can be measured.
            Loaded += (sender, args) => InitializeInstance();

            Buttons = VPDialogButtonFactory.Instance.CreateDefaultButtons(EVPMessageButtons.Ok, o => true, types => Close());

            // Executing the command passes the link, wrapped in a one-element argument array, to
            // the handler registered under the help topic key in the binding manager's global
            // event cache.
            HelpOpenCommand = new VPDelegateCommand<string>(o => true, link => VPDynamicEventManager.Instance.InvokeHandler((IVPGlobalEventCacheOwner)VPBindingManager.Instance, ShowHelpLinkTopic, new object[] { link }));
        }

        void InitializeInstance()
        {
            try
            {
                // The designer also loads the window, and returning here keeps layout and window
                // moves out of the design surface.
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }

                // UpdateLayout forces a measure and arrange first, so the sizes used for centering
                // are current. Any exception in these steps is swallowed, and the window stays
                // where it opened.
                UpdateLayout();
                CenterDialogWindow();
                BringToFront();
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch
            {
            }
        }
    }
}
