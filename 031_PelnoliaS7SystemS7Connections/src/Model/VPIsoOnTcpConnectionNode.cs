using System.Text;
using System.Xml.Serialization;
using Pelnolia.S7System.S7Connections.Model.StoreStrategy;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes.Enumeration.Connections;

namespace Pelnolia.S7System.S7Connections.Model
{
    public class VPIsoOnTcpConnectionNode : VPConnectionNode
    {
        #region Protected Fields
        private byte[] _tsap;
        #endregion

        #region Public Properties


        public override EVPConnectionType Type
        {
            get { return EVPConnectionType.IsoOnTcp; }
        }

        /// <summary>
        /// Returns the same array instance as Tsap. Changing its elements in place raises no
        /// OnChanged.
        /// </summary>
        public override byte[] AccessPoint { get { return Tsap; } }

        /// <summary>
        /// Local TSAP of Connection.
        /// </summary>
        /// <value>
        /// The TSAP.
        /// </value>
        public byte[] Tsap
        {
            get { return _tsap; }
            set
            {
                // Notifies even when the same array is assigned again, because there is no
                // equality check here.
                _tsap = value;
                OnChanged();
            }
        }
        #endregion
        #region Constructor

        /// <summary>
        /// /// Default Constructor for XmlSerializer
        /// </summary>
        public VPIsoOnTcpConnectionNode() { }

        /// <summary>
        /// Normal Constructor for Project internal Using Strategy for Propertychange.
        /// </summary>
        internal VPIsoOnTcpConnectionNode(IVPDevice device, IVPConnectionStoreStrategy storeStrategy)
            : base(device, storeStrategy)
        {

        }

        #endregion
        /// <summary>
        /// Sets the tsap from string.
        /// </summary>
        /// <param name="tsap">The tsap.</param>
        public void SetTsapFromString(string tsap)
        {
            // ASCII encoding turns any non-ASCII character into '?', and a null string throws
            // ArgumentNullException.
            Tsap = Encoding.ASCII.GetBytes(tsap);
        }

        /// <summary>
        /// Gets the tsap as string.
        /// </summary>
        public string GetTsapAsString()
        {
            // Throws while Tsap is still null, for example on a node built by the XmlSerializer
            // constructor before a TSAP was set.
            return Encoding.ASCII.GetString(Tsap);
        }

        public override void InitDefaultValues()
        {
            base.InitDefaultValues();
            // Needs Name to be set by base first. The default TSAP is the name's ASCII bytes.
            SetTsapFromString(Name);
        }
    }
}
