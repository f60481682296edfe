/*
 * Plain settable data naming a command; Id is what group indexers match, and Name feeds lookups by
 * name, AutomationId and the parameter fallback.
 */
namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    public sealed class VPCommandIdentifier : IVPCommandIdentifier
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public EVPCommandContext Context { get; set; }
        public bool IsMainCommand { get; set; }
        public string Class { get; set; }
        public string Type { get; set; }
        public string BaseType { get; set; }
        public string Category { get; set; }
        public string Group { get; set; }
        public string Sort { get; set; }
    }
}
