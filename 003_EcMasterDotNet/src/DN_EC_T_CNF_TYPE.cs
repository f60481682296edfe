namespace EcMasterDotNet
{
    /// <summary>
    /// What ConfigureMaster is given: ENI data, or a request to generate a configuration from the
    /// bus, which needs no data. The eEcatCmd_* names are the same requests.
    /// </summary>
    public enum DN_EC_T_CNF_TYPE : uint
    {
        Data = 1,
        GenPreopENI = 2,
        GenPreopENIWithCRC = 3,
        GenOpENI = 4,
        eEcatCmd_TypeCreateConfigurationForVisualization = 5,
        eEcatCmd_TypeMasterAndSlaves = Data,
        eEcatCmd_TypeGeneratePreopENI = GenPreopENI
    }
}
