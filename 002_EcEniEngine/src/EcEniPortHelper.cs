namespace EcEniEngine
{
    /// <summary>
    /// Port conversions.
    /// </summary>
    internal static class EcEniPortHelper
    {
        /// <summary>
        /// Index of an output port in the slave's tree node (D 0, B 1, C 2).
        /// </summary>
        public static EcEniPortIdx ToIdx(EcEniPort port)
        {
            switch (port)
            {
                case EcEniPort.EPortD:
                    return EcEniPortIdx.EPortDIdx;
                case EcEniPort.EPortC:
                    return EcEniPortIdx.EPortCIdx;
                default:
                    return EcEniPortIdx.EPortBIdx;
            }
        }

        /// <summary>
        /// Character of the physics in ESI Physics strings.
        /// </summary>
        public static char GetId(EcEniPortPhysics physics)
        {
            return EcEniPortInfo.LookupPhysicsId(physics);
        }
    }
}
