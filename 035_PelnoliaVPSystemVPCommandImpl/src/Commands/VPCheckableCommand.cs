/*
 * Makes a command checkable and, when it belongs to a group, gives it radio-button behaviour:
 * checking it clears the checked state of every other command in OwnerGroup. Unchecking never
 * touches the others. The parameterless and single-executer constructors leave OwnerGroup null, so
 * those commands toggle on their own until a group is assigned.
 */
using Pelnolia.VPSystem.VPManagement.CommandManagement;

namespace Pelnolia.VPSystem.VPCommandImpl.Commands {
    public class VPCheckableCommand : VPCommand {

        public IVPCommandGroup OwnerGroup { get; set; }

        public bool IsChecked {
            get {
                return UiStates.IsChecked;
            }
            set {
                
                if (value && OwnerGroup != null) {
                    // Other commands are cleared through their UiStates directly, not through
                    // IsChecked, so no further group pass runs.
                    foreach (var command in OwnerGroup.Commands) {
                        if (command != this && command.UiStates.IsChecked) {
                            command.UiStates.IsChecked = false;
                        }
                    }
                }
                    
                UiStates.IsChecked = value;
            }
        }

        public VPCheckableCommand() :
            base(null, null) {

            UiStates.IsCheckable = true;
        }

        public VPCheckableCommand(IVPCommandExecuter executer, IVPCommandGroup ownerGroup) :
            base(executer) {
            
            OwnerGroup = ownerGroup;
            UiStates.IsCheckable = true;
        }

        public VPCheckableCommand(IVPCommandExecuter executer) : base(executer) {
            UiStates.IsCheckable = true;
        }
    }
}
