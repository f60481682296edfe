/*
 * Display strings for MRP roles, kept as constants so callers compare the text directly.
 */
namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    public struct SVPMrpSupportedRoles
    {
        public const string MrpRoleOff = "Off";
        public const string MrpRoleManagerAuto = "Manager (Auto)";
        public const string MrpRoleManager = "Manager";
        public const string MrpRoleClient = "Client";
    }
}
