namespace EcViewModel
{
    /// <summary>
    /// Mode of the main dialog: configuring the bus offline or diagnosing the running bus.
    /// </summary>
    public enum OperationMode
    {
        EConfig,
        EDiagnose
    }
}
