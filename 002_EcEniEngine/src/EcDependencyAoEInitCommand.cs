using System.Xml;

namespace EcEniEngine
{
    /// <summary>
    /// An AoE init command as written to the ENI.
    /// </summary>
    public class EcDependencyAoEInitCommand : IEcDependencyInitCommand
    {
        public EcDependencyAoEInitCommand(EcInfoAoEInitCommand info)
        {
            Information = info;
        }

        public EcInfoAoEInitCommand Information { get; set; }
        public uint Timeout { get; set; }

        public IEcInfoInitCommand GetInformation()
        {
            return Information;
        }

        public void GenerateXml(XmlWriter writer)
        {
            // Shares the EoE writer: the data is written raw, with none of the CoE fields such as
            // Ccs or Index.
            EcDependencyEoEInitCommand.WriteRawInitCmd(writer, Information, Timeout);
        }
    }
}
