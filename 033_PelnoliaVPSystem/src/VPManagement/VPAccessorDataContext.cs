/*
 * Packs a data-source context into one 32-bit value and unpacks it again: the base context sits in
 * the high word, the sub-context in the low word, and the low and high bytes of the sub-context
 * can be read separately. MakeContext ORs the two enum values together. GetBaseContext,
 * GetSubContext and GetSubContextPart then mask the packed value back apart using the constants
 * below. For example, Item with Configuration packs to 0x00010002, from which GetBaseContext
 * returns Item and GetSubContext returns Configuration.
 */
namespace Pelnolia.VPSystem.VPManagement
{
    public static class VPAccessorDataContext
    {
        /// <summary>
        /// The two word masks together cover all 32 bits of a packed context. The byte masks split
        /// the 16-bit sub-context into its base and detail parts.
        /// </summary>
        const uint HIWORD = 0xFFFF0000;
        const uint LOWWORD = 0x0000FFFF;
        const ushort HIBYTE = 0xFF00;
        const ushort LOWBYTE = 0x00FF;

        public static uint MakeContext(EVPDataSourceBaseContext baseContext, EVPDataSourceSubContext subContext)
        {
            // The OR round-trips only because base values use bits 16 and up while every
            // sub-context value stays below 0x10000. A sub-context at or above 0x10000 would leak
            // into the base part.
            return (uint)baseContext | (uint)subContext;
        }

        public static EVPDataSourceBaseContext GetBaseContext(uint context)
        {
            // The high-word mask also keeps the flag bits DataSourceSubset and
            // DataSourceDocumented. So 0x01010002 comes back as 0x01010000, a value that matches
            // no single named member.
            return (EVPDataSourceBaseContext)(context & HIWORD);
        }

        public static EVPDataSourceSubContext GetSubContext(uint context)
        {
            return (EVPDataSourceSubContext)(context & LOWWORD);
        }

        public static EVPDataSourceSubContext GetSubContextPart(uint context, EVPContextMaskWord part)
        {
            // Masks first with the low word and then with one byte. For ConfigurationAttribut
            // (0x102), SubContextBase gives Configuration (0x02) and SubContextDetail gives
            // Attribut (0x100).
            return (EVPDataSourceSubContext)(context & LOWWORD & (ushort)part);
        }

        public enum EVPBindingType
        {
            Unknown,
            Catalogmanagement,
            Projectmanagement,
            Usermanagement,
            Lockmanagement,
            Versionmanagement,
            XmlStorage,
            UserDefine,
            Default,
            OneTime,
            BindByIdentity,
            /// <summary>
            /// Alias that shares the value of XmlStorage, so the two cannot be told apart once
            /// stored.
            /// </summary>
            Xml = XmlStorage
        }

        public enum EVPDataSourceBaseContext : uint
        {
            UnKnown = 0x00000000U,
            Item = 0x00010000U,
            Modul = 0x00020000U,
            Component = 0x00030000U,
            ElementGroup = 0x00040000U,
            Element = 0x00050000U,
            ItemSolution = 0x00060000U,
            ItemProject = 0x00070000U,
            UserManagement = 0x00080000U,
            LockManagement = 0x00090000U,
            VersionManagement = 0x000A0000U,
            Template = 0x000B0000U,
            TemplateItem = 0x000C0000U,
            ParentItem = 0x000D0000U,
            Description = 0x000E0000U,
            /// <summary>
            /// From here the template kinds step by 0x00100000 instead of 0x00010000, still inside
            /// the high word.
            /// </summary>
            DeviceTemplate = 0x00100000U,
            ComponentTemplate = 0x00200000U,
            ElementTemplate = 0x00300000U,
            // Devices are read in the Modul context.
            Device = Modul,
            // The feature set commands read element templates as BaseTemplate and project
            // components as Instance, so each gets the data object of its kind.
            BaseTemplate = ElementTemplate,
            Instance = Component,
            // The PROFINET model reads its component and element templates, the system database
            // element templates and project clones of elements under these names.
            ProfinetComponents = ComponentTemplate,
            IoElements = ElementTemplate,
            DefaultModifiable = ElementTemplate,
            Container = ElementTemplate,
            SystemDataBase = ElementTemplate,
            Project = Element,
            // Special access flags of the template readers (combined with |).
            DataSourceSubset = 0x01000000U,
            DataSourceDocumented = 0x02000000U,
        }

        public enum EVPDataSourceSubContext : uint
        {
            UnKnown = 0x0U,
            Definition = 0x1U,
            Configuration = 0x2U,
            Description = 0x3U,
            Content = 0x4U,
            /// <summary>
            /// Attribut uses the high byte of the sub-context, so it combines with the low-byte
            /// kinds. The *Attribut members below are such combinations, for example
            /// ContentAttribut 0x104 = Attribut | Content.
            /// </summary>
            Attribut = 0x100U,
            /// <summary>
            /// The user and lock entries use only the low byte, so GetSubContextPart with
            /// SubContextDetail returns UnKnown for them (0x0A &amp; 0xFF00 = 0).
            /// </summary>
            UserData = 0x0A,
            UserPassword = 0x0B,
            UserSecurityRoles = 0x0C,
            UserProfileRoles = 0x0D,
            UserSecurityRelation = 0x0E,
            UserProfileRelation = 0x0F,
            UserRights = 0x10,
            UserLogProtocol = 0x11,
            ObjectLockList = 0x1A,
            ContentAttribut = 0x104,
            DefinitionAttribut = 0x101,
            ConfigurationAttribut = 0x102
        }

        public enum EVPContextMaskDWord : uint
        {
            /// <summary>
            /// Mirrors the word masks as enum values; the methods above use the constants directly.
            /// </summary>
            BaseContext = HIWORD,
            SubContext = LOWWORD,
        }

        public enum EVPContextMaskWord : ushort
        {
            /// <summary>
            /// Passed to GetSubContextPart to select the low byte or the high byte of the
            /// sub-context.
            /// </summary>
            SubContextBase = LOWBYTE,
            SubContextDetail = HIBYTE,
        }
    }
}
