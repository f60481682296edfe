/*
 * Builds hidden request commands for dialogs such as login, user request and error. Each carries a
 * typed Result that is fixed at construction, plus optional message data and a dialog reference.
 * Both public constructors go through Initialize, which sets the numeric Id from the enum and
 * takes the command out of every visible placement.
 */
using System.Windows.Controls;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPCommandImpl.Commands {
    public class VPRequestCommand<TResult> : VPCommand, IVPRequestCommandExtension {
        public TResult Result { get; private set; }

        public IVPMessageContentOwner CommandData { get; set; }
        public ContentControl DialogReference { get; set; }

        private VPRequestCommand() :
            base(null, null) { }

        private VPRequestCommand(string imgSource) :
            base(imgSource) { }

        public VPRequestCommand(EVPSystemCommandIdentifier what) :
            base(null, null) {
            // Without a result, Result is default(TResult): null for reference types, and zero or
            // false for value types.
            Initialize(default(TResult), what);
        }

        public VPRequestCommand(TResult result, EVPSystemCommandIdentifier what) :
            base(null, null) {
            Initialize(result, what);
        }

        private void Initialize(TResult result, EVPSystemCommandIdentifier what) {
            Result = result;
            Identifier.Id = (int)what;
            // Hiding the command and clearing every main, quick and menu flag keeps it from being
            // shown in the UI.
            UiStates.IsVisible = false;
            Identifier.IsMainCommand = false;
            UiPlacement.IsQuickCommand = false;
            UiPlacement.IsMainQuickCommand = false;
            UiPlacement.IsMainMenu = false;

            // Only these four identifiers get a Name and a Parameter, and each gets the same
            // string for both. Any other identifier leaves both at whatever the base constructor
            // set.
            switch (what) {
                case EVPSystemCommandIdentifier.HiddenCommandShowLoginDialog:
                    Identifier.Name = "showUserLoginDialog";
                    Parameter = "showUserLoginDialog";
                    break;
                case EVPSystemCommandIdentifier.HiddenCommandShowUserDefined:
                    Identifier.Name = "showUserDefinedDialog";
                    Parameter = "showUserDefinedDialog";
                    break;
                case EVPSystemCommandIdentifier.HiddenCommandShowUserRequest:
                    Identifier.Name = "showUserRequestDialog";
                    Parameter = "showUserRequestDialog";
                    break;
                case EVPSystemCommandIdentifier.HiddenCommandShowError:
                    Identifier.Name = "showErrorDialog";
                    Parameter = "showErrorDialog";
                    break;
            }
        }
    }
}
