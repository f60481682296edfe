namespace EcEniEngine
{
    /// <summary>
    /// Receives what the ESI parser finds while ESI files are added or the cache is built.
    /// </summary>
    public abstract class EcEsiManagerEsiReferenceHandler
    {
        public abstract void OnEsiReferenceFound(string esiName, string reference);

        public abstract void OnInvalidEsiReferenceFound(string esiName, string reference, int line, int pos, string message);

        public abstract void OnInvalidEsiFound(string esiName, int line, int pos, string message);

        public abstract void OnInvalidDeviceFound(string esiName, uint vendorId, uint productCode, uint revisionNo, string deviceName, string groupName);

        public abstract void OnDuplicateDeviceFound(string esiName, string otherEsiName, uint vendorId, uint productCode, uint revisionNo, string deviceName, string groupName);
    }
}
