/*
 * Groups the numeric error codes of the VP system: base constants mark where each code range
 * starts, and nested enums name single codes, several of them computed from those bases. The
 * accessor, interface and data-management enums are uint. The compiler enum has no declared type,
 * so it is int, which matches its int base constants. As written, interface codes run 0 to 4,
 * accessor codes 100 to 235, and the data-management code sits above 10000.
 */
namespace Pelnolia.VPSystem.VPException
{
    /// <summary>
    /// Class VPSystemErrorCode
    /// </summary>
    public class VPSystemErrorCode
    {
        #region public constants

        /// <summary>
        /// unbekannter Fehler
        /// </summary>
        public const uint EC_UNKNOWN = uint.MaxValue;

        /// <summary>
        /// Schnittstellen Fehler Basiswert
        /// </summary>
        public const uint INTERFACE_ERROR_BASE = 0;

        /// <summary>
        /// Accessor Fehler Basiswert
        /// </summary>
        public const uint ACCESSOR_ERROR_BASE = 100;

        /// <summary>
        /// Compiler Fehler Basiswert
        /// /PG Fehlerumgebung
        /// </summary>
        public const int COMPILER_ERROR_BASE = 0x40000000;

        /// <summary>
        /// Compiler (neuer, vertriebsspezifisch) Fehler Basiswert
        /// </summary>
        public const int PELNOLIA_COMPILER_ERROR_BASE = 0x60000000;



        /// <summary>
        /// Basiswert der Datenmanagement-Fehler
        /// </summary>
        public const uint DATA_MANAGEMENT_ERROR_BASE = 010000;

        /// <summary>
        /// Basiswert der Benutzermanagement-Fehler
        /// </summary>
        public const uint USER_MANAGEMENT_ERROR_BASE = 020000;

        /// <summary>
        /// Basiswert für benutzerdefinierte Fehler 
        /// </summary>
        public const uint USER_DEFINED_ERROR_BASE = 1000000;
        #endregion

        #region public enumerations

        /// <summary>
        /// Accessor Fehler Typen
        /// </summary>
        public enum EVPAccessorError : uint
        {
            /// <summary>
            /// Anchors the accessor codes at ACCESSOR_ERROR_BASE (100). Each following member
            /// without a value counts up by one, so InvalidBindingSource is 101 and
            /// InvalidUpdateCallDataNotExists is 105.
            /// </summary>
            UnknownError = ACCESSOR_ERROR_BASE,
            InvalidBindingSource,
            InvalidAccessorContext,
            InvalidTableContext,
            InvalidFunctionCall,
            InvalidUpdateCallDataNotExists,
            /// <summary>
            /// The explicit 120 leaves 106 to 119 unused by this enum. The project validation codes
            /// below restart at 200 and leave 202 to 209, 212 to 214 and 219 free.
            /// </summary>
            UserDataNotExists = 120,
            ProjectInvalidDescriptionTag = 200,
            ProjectInvalidDescriptionTagId = 201,
            ProjectInvalidSolutionName = 210,
            ProjectInvalidSolutionSort = 211,
            ProjectInvalidProjectName = 215,
            ProjectInvalidProjectSort = 216,
            ProjectInvalidSolutionLink = 217,
            ProjectInvalidUserLink = 218,
            ProjectInvalidObjectName = 220,
            ProjectInvalidObjectBaseType = 221,
            ProjectInvalidObjectType = 222,
            ProjectInvalidObjectSort = 223,
            ProjectInvalidProjectLink = 224,
            ProjectInvalidModulLink = 225,
            ProjectInvalidHardwareLink = 226,
            ProjectInvalidElementgroupLink = 227,
            ProjectInvalidXmlValue = 228,
            ProjectInvalidValue = 229,
            ProjectInvalidTemplateConfigOrDefinitionLink = 230,
            ProjectInvalidConfigurationLink = 231,
            ProjectInvalidDefinitionLink = 232,
            /// <summary>
            /// These last three members carry no Project prefix but continue the same numbered run,
            /// up to 235.
            /// </summary>
            InvalidObjectReference = 233,
            ElementTemplateUsed = 234,
            ComponentTemplateUsed = 235

        };

        /// <summary>
        /// Compiler Fehler Typen
        /// </summary>
        public enum EVPCompilerError
        {
            /// <summary>
            /// Compiler codes are offsets from PELNOLIA_COMPILER_ERROR_BASE, not from
            /// COMPILER_ERROR_BASE. For example, 0x60000000 + 0x1 gives 0x60000001, which is
            /// 1610612737.
            /// </summary>
            InvalidStartCodeRegionDeclaration = VPSystemErrorCode.PELNOLIA_COMPILER_ERROR_BASE + 0x1,
            InvalidEndCodeRegionDeclaration = VPSystemErrorCode.PELNOLIA_COMPILER_ERROR_BASE + 0x2,
            InvalidCallDeclaration = VPSystemErrorCode.PELNOLIA_COMPILER_ERROR_BASE + 0x3,
            InvalidDatablockDeclaration = VPSystemErrorCode.PELNOLIA_COMPILER_ERROR_BASE + 0x4,
            DatablockReferenceUsed = VPSystemErrorCode.PELNOLIA_COMPILER_ERROR_BASE + 0x5,
            DatablockInstanceNotExists = VPSystemErrorCode.PELNOLIA_COMPILER_ERROR_BASE + 0x6,
            FunctionblockInstanceNotExists = VPSystemErrorCode.PELNOLIA_COMPILER_ERROR_BASE + 0x7,
            MultipleJumpMarkDeclaration = VPSystemErrorCode.PELNOLIA_COMPILER_ERROR_BASE + 0x8,
            UnknownSymbolDeclaration = VPSystemErrorCode.PELNOLIA_COMPILER_ERROR_BASE + 0x9,
            MultipleNetworkJumpMarkDeclaration = VPSystemErrorCode.PELNOLIA_COMPILER_ERROR_BASE + 0xa,
            BlockReferenceNotFound = VPSystemErrorCode.PELNOLIA_COMPILER_ERROR_BASE + 0xb,
            JumpMarkTargetNotfound = VPSystemErrorCode.PELNOLIA_COMPILER_ERROR_BASE + 0xc,
            /// <summary>
            /// Set to plain 118 rather than an offset from the base, so it sits far below the other
            /// compiler codes. The next member is unaffected because it has its own explicit value.
            /// </summary>
            NoDatablockInstance = 118,
            /// <summary>
            /// Resumes the base-plus-offset run at 0xd, directly after 0xc, so the hex offsets stay
            /// unbroken around the 118 entry.
            /// </summary>
            InvalidCallStructure = VPSystemErrorCode.PELNOLIA_COMPILER_ERROR_BASE + 0xd,
            InvalidCallParameterAssignmentBypass = VPSystemErrorCode.PELNOLIA_COMPILER_ERROR_BASE + 0xe,
        };


        /// <summary>
        /// Schnittstellen Fehler Typen
        /// </summary>
        public enum EVPInterfaceError : uint
        {
            /// <summary>
            /// Interface codes start at 0, the same value as INTERFACE_ERROR_BASE, but are written
            /// as literals. Members after InvalidInterfaceCall count on as 2, 3 and 4.
            /// </summary>
            UnknownError = 0,
            InvalidInterfaceCall = 1,
            InvalidExtensionInterfaceCall,
            InvalidAccessorInterface,
            InvalidDataValueType
        };

        /// <summary>
        /// Datenmanagement-Fehler der Klasse VPDataManagement
        /// </summary>
        public enum EVPSystemDataManagementError : uint
        {
            /// <summary>
            /// C# reads a leading zero as decimal, not octal, so DATA_MANAGEMENT_ERROR_BASE is
            /// 10000 and this code is 10000 + 500 = 10500.
            /// </summary>
            AbortConnectInsufficentMemory = VPSystemErrorCode.DATA_MANAGEMENT_ERROR_BASE + 500
        }
        #endregion
    }
}
