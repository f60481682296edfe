namespace Pelnolia.VPSystem.VPTypes.Interfaces
{
    /// <summary>
    /// Stream is a byte array, not a System.IO.Stream, despite its name.
    /// </summary>
    public interface IVPBinaryContentOwner
    {
        /// <summary>
        /// Gets or sets the content of the stream.
        /// </summary>
        /// <value>The stream.</value>
        byte[] Stream { get; set; }
    }
}
