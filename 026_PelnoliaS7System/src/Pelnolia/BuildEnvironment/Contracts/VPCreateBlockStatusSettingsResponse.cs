using Pelnolia.S7System.CompilerManagement.Errors;

namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// The settings to send to the PLC, the adjusted call path and start line, or the errors.
    /// </summary>
    public class VPCreateBlockStatusSettingsResponse
    {
        public byte[] MonitoringSettings { get; set; }
        public int MonitoringSettingsLength { get; set; }
        public int StartLine { get; set; }
        public VPAdvancedBlockStatusSettings AdvancedSettings { get; set; }
        public VPCompilerErrorInfo[] CompilerErrorInfos { get; set; } = new VPCompilerErrorInfo[0];
    }
}
