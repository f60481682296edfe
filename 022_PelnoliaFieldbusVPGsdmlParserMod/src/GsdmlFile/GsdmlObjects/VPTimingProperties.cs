/*
 * Holds timing attributes read from one timing element. After RootObject is assigned, Parse copies
 * the send clock and the three reduction-ratio attributes as unparsed strings and converts only
 * PreferredSendClock to a 16-bit value. It reads the same five attributes as the RT class 3 timing
 * class.
 */
using System;


namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    internal class VPTimingProperties : VPGsdmlObject
    {
        public string SendClock { get; set; }
        public string ReductionRatio { get; set; }
        public string ReductionRatioPow2 { get; set; }
        public string ReductionRatioNonPow2 { get; set; }
        public UInt16 PreferredSendClock { get; set; }
   
        public VPTimingProperties(VPGsdmlFile owner) : base(owner)
        {
        }

        public override bool Parse()
        {
            if (!base.Parse())
            {
                return false;
            }
            if (RootObject == null)
            {
                return false;
            }

            SendClock = GetAttribute(RootObject, "SendClock");
            ReductionRatio = GetAttribute(RootObject, "ReductionRatio");
            ReductionRatioPow2 = GetAttribute(RootObject, "ReductionRatioPow2");
            ReductionRatioNonPow2 = GetAttribute(RootObject, "ReductionRatioNonPow2");
            PreferredSendClock = GetAttributeAsUint16(RootObject, "PreferredSendClock");
            return true;

        }
    }
}
