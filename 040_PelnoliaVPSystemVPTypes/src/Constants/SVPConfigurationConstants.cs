using System;

namespace Pelnolia.VPSystem.VPTypes.Constants
{
    /// <summary>
    /// Ids and names of the system configurations. A configuration registers under its id, and the
    /// configuration manager finds it by the same id.
    /// </summary>
    public struct SVPConfigurationConstants
    {
        public static readonly Guid FrameWorkProperties = new Guid("19e19ff5-7055-45b0-ae01-e57ab2e0ec7e");
        public const string FrameWorkPropertiesConfigName = "FrameworkProperties";

        public static readonly Guid CommandInterfacesId = new Guid("dbec33fc-df0a-4e01-a25a-db6648e3410d");
        public const string CommandInterfacesName = "CommandInterfaces";

        public static readonly Guid S7CodeKeyWordsConfigId = new Guid("f54d3b45-cebd-49bc-93da-dd900e89f7ee");
        public const string S7CodeKeyWordsName = "S7CodeKeyWords";

        public static readonly Guid S7CodeSyntaxConfigId = new Guid("317ba557-aae6-48a2-b7c0-497e4566bfae");
        public const string S7CodeSyntaxConfigName = "S7CodeSyntax";

        public static readonly Guid S7ConverterUtilitiesConfigId = new Guid("5a520e20-1172-409f-a16c-c30f7fe8e110");
        public const string S7ConverterUtilitiesConfigName = "S7ConverterUtilities";

        /// <summary>
        /// These three reuse the S7 ids above, so each pair names one configuration, and changing
        /// an S7 Guid moves its alias too.
        /// </summary>
        public static readonly Guid SystemConfigCodeKeyWordId = S7CodeKeyWordsConfigId;
        public static readonly Guid SystemConfigSyntaxTypesId = S7CodeSyntaxConfigId;
        public static readonly Guid SystemConfigCompilerExternalsId = S7ConverterUtilitiesConfigId;
        /// <summary>
        /// Has its own id and no name constant, unlike the configurations above.
        /// </summary>
        public static readonly Guid SystemConfigCompilerControllerId = new Guid("44587a18-5e1b-4f5f-a6fe-aadec2dc4fb2");
    }
}
