using System;

namespace Pelnolia.VPSystem.VPTypes.Constants
{
    /// <summary>
    /// Application wide constants: the contexts an item is shown in, catalog ids and the error
    /// number of a failed compiler service call.
    /// </summary>
    public struct SVPGlobalConstants
    {
        public const int ApplicationContextGeneral = 0;
        public const int ApplicationContextCodeUnit = 1;
        public const int ApplicationContextWatchTable = 2;

        public static readonly Guid CodeCatalogId = new Guid("7c5a2a12-e359-44db-923a-c58521f08131");
        public static readonly Guid S7OBLibraryId = new Guid("b9da8ae0-0653-405b-98b5-69bbfadf1c6a");

        /// <summary>
        /// Error number of a response whose compiler service could not be reached.
        /// </summary>
        public const int CompilerServiceError = -1;
    }
}
