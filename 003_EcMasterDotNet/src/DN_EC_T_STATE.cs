namespace EcMasterDotNet
{
    /// <summary>
    /// EtherCAT states with the AL state codes of the bus (OP is 8); the e-prefixed names are the
    /// same states.
    /// </summary>
    public enum DN_EC_T_STATE : uint
    {
        eEcStateUnknown = 0,
        eEcStateInit = 1,
        eEcStatePreop = 2,
        eEcStateBootstrap = 3,
        eEcStateSafeop = 4,
        eEcStateOp = 8,
        UNKNOWN = eEcStateUnknown,
        PREOP = eEcStatePreop,
        SAFEOP = eEcStateSafeop,
        OP = eEcStateOp
    }
}
