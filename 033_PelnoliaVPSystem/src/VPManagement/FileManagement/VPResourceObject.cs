namespace Pelnolia.VPSystem.VPManagement.FileManagement
{
    using System.Reflection;

    /// <summary>
    /// A resource that VPFileManager has loaded once and hands out again from its cache.
    /// </summary>
    internal class VPResourceObject
    {
        public object ResourceObject { get; set; }
        public string ResourcePath { get; set; }
        public Assembly Assembly { get; set; }
        public int AccessCount { get; set; }
    }
}
