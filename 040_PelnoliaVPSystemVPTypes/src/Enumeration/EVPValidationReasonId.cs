using System;

namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    /// <summary>
    /// IDs for all reasons how a LD - Program-Block can be invalid.
    /// The enum Id is equal to the ResourceId in LVU501-String-Table for EVA-environment.
    /// </summary>
    public enum EVPValidationReasonId
    {
        /// <summary>Id of 'Network contains empty connections'</summary>
        EmptyConnection = 23740005,

        /// <summary>Id of 'Non mandatory connector in'</summary>
        MandatoryConnectorIn = 23740003,

        /// <summary>Id of 'Non mandatory connector out'</summary>
        MandatoryConnectorOut = 23740004,

        /// <summary>Id of 'Missing information' for Caption (Region of a box, that shows the textual code)</summary>
        MandatoryCaption = 23740002,

        /// <summary>Id of 'Missing information' for Preset value (Region of a box, that shows the data code that is literally specified)</summary>
        MandatoryPresetValue = 23720004,

        /// <summary>Id of 'Missing coil' for network.</summary>
        MissingCoil = 23740001,

        /// <summary>Id of 'Missing prior condition'</summary>
        MissingPrecedingBooleanOrLogicOperation = 23720002,

        /// <summary>Id of 'Wrong bridges'</summary>
        BridgeConstellation = 23720001,

        /// <summary>Id of 'Wrong element'</summary>
        RestrictedElement = 23720003,

        /// <summary>Id of 'End of rung not on the right' Endbox only allowed in rung on right railway</summary>
        EndBoxOnLowerPowerRailRung = 23720005,

        /// <summary>Id of 'Missing information' for jump label caption</summary>
        JumpLabelCaption = 23740006,

        /// <summary>Id of 'Jump label is the only element in the network'</summary>
        JumpLabelOnly = 23510118,

        /// <summary>Id of 'Program is not valid'</summary>
        DiagramNotValid = 23740007,

        /// <summary>Id of 'Call-block does not exist'</summary>
        CallBoxDoesNotExist = 23740008,

        /// <summary>Id of 'Call-block has an asynchronous interface'</summary>
        CallBoxInterfaceIsNotSynchronous = 23740009,

        /// <summary>Id of 'Unknown call-block interface'</summary>
        CallBoxInterfaceCouldNotBeDetermined = 23740010
    }
}
