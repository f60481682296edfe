namespace EcEniEngine
{
    /// <summary>
    /// A name/value property handed to the master (ENI Master/Properties).
    /// </summary>
    public class EcMasterProperty
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
