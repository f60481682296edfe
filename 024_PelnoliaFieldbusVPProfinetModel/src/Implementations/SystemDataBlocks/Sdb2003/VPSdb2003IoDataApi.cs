using System.Collections.Generic;
using Pelnolia.VPSystem;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003
{
    /// <summary>
    /// SDB 2003 IoDataApi
    /// </summary>
    internal class VPSdb2003IoDataApi
    {
        /// <summary>
        /// Gets or sets the API.
        /// </summary>
        /// <value>
        /// The API.
        /// </value>
        public uint Api { get; set; }
        /// <summary>
        /// Gets or sets the count of data objects.
        /// </summary>
        /// <value>
        /// The count of data objects.
        /// </value>
        public ushort CountOfIoDataObjects { get; set; }
        /// <summary>
        /// Gets or sets the data objects.
        /// </summary>
        /// <value>
        /// The data objects.
        /// </value>
        public List<VPSdb2003IoDataObject> DataObjects { get; set; }
        /// <summary>
        /// Gets or sets the io cs.
        /// </summary>
        /// <value>
        /// The io cs.
        /// </value>
        public List<VPSdb2003IoDataObject> IoCs { get; set; }
        /// <summary>
        /// Gets or sets the count of data cs.
        /// </summary>
        /// <value>
        /// The count of data cs.
        /// </value>
        public ushort CountOfIoDataCs { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPSdb2003IoDataApi"/> class.
        /// </summary>
        public VPSdb2003IoDataApi()
        {
        }
    }
}
