/*
 * Builds the argument object for a dialog request, with overloads that fill in the buttons,
 * header, message, detail, icon and help link. Each constructor calls InitializeDefaults first, so
 * whatever it assigns afterwards overrides the defaults. Any field a constructor does not set
 * keeps the value from InitializeDefaults.
 */
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPCommandImpl.Commands {
    public class VPRequestCommandArg : VPDialogProviderRequestArg {
        public VPRequestCommandArg() {
            InitializeDefaults();
        }

        public VPRequestCommandArg(EVPMessageButtons buttons) {
            InitializeDefaults();
            Buttons = buttons;
        }

        public VPRequestCommandArg(string headerCaption, string message, EVPMessageButtons buttons = EVPMessageButtons.OK) {
            InitializeDefaults();
            Buttons = buttons;
            HeaderCaption = headerCaption;
            Message = message;
        }

        public VPRequestCommandArg(string headerCaption, string message, string messageDetail, EVPMessageButtons buttons = EVPMessageButtons.OK) {
            InitializeDefaults();
            Buttons = buttons;
            Message = message;
            MessageDetail = messageDetail;
            HeaderCaption = headerCaption;

        }

        /// <summary>
        /// The default icon is a WPF resource path to an error image, so callers that omit
        /// iconSource get the error icon.
        /// </summary>
        public VPRequestCommandArg(string headerCaption, string message, string messageDetail, string iconSource = "/Pelnolia.Icons;component/Basic/Error_48.png", EVPMessageButtons buttons = EVPMessageButtons.OK) {
            InitializeDefaults();
            Buttons = buttons;
            Message = message;
            IconSource = iconSource;
            HeaderCaption = headerCaption;
            MessageDetail = messageDetail;
        }

        public VPRequestCommandArg(string headerCaption, string message, string messageDetail, string iconSource = "/Pelnolia.Icons;component/Basic/Error_48.png", EVPMessageButtons buttons = EVPMessageButtons.OK, string helpLink = null) {
            InitializeDefaults();
            Buttons = buttons;
            Message = message;
            IconSource = iconSource;
            HeaderCaption = headerCaption;
            MessageDetail = messageDetail;
            // A null help link becomes an empty string; the other constructors leave HelpLink at
            // its initialized default.
            HelpLink = helpLink ?? string.Empty;
        }
    }
}
