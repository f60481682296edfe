using System;
using System.Diagnostics;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// Die Korrespondierende Stream-Informationen der Informations Blöcke bestimmter Baugruppen
    /// </summary>
    [DebuggerDisplay("ByteSize={ByteSize}", Name="Extended Information Data")]
    internal class VPS7ExtendedInformationData
    {

        #region properties

        /// <summary>
        /// Die Differenz der Großenkennung der Baugruppe zum Parseenstream
        /// </summary>
        public UInt32 ByteSize { get; set; }

        /// <summary>
        /// Der Datenstrom als Zwischenspeicher
        /// </summary>
        public Byte[] Stream { get; set; }

        /// <summary>
        /// Die aus dem Datenstrom ermittelten Informationsdaten
        /// </summary>
        public IVPS7ExtendedInformationData InformationData { get; set; }

        #endregion

        #region public methods
        /// <summary>
        /// Only identifier 45494, read unsigned from bytes 0 and 1, becomes a
        /// VPS7Sdb0Ob61ExtensionBlock, which is given the whole Stream including those two bytes.
        /// Any other identifier leaves InformationData null, so only the raw Stream remains.
        /// </summary>
        internal void ExtractBinary()
        {
            
            if (Stream == null || Stream.Length == 0)
            {
                return ;
            }


            int position = 0;
            UInt16 identifier = ByteHelper.Instance.MakeUShortRev(Stream[position], Stream[position += 1]);
            //IdentityData
            if (identifier == 45494)
            {
                var identityData = new VPS7Sdb0Ob61ExtensionBlock {BlockId = identifier};
                identityData.ExtractBinaryStream(Stream);
                InformationData = identityData;
            }

        }
        #endregion

    }
}
