/*
 * Holds the attributes of one RT class 3 timing element. After the caller assigns RootObject,
 * Parse copies the send clock and the three reduction-ratio attributes as raw strings, without
 * splitting or checking them, and converts only PreferredSendClock to a 16-bit number. Parse
 * returns false when the base parse fails or no element is assigned.
 */
using System;


namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    /// <summary>
    /// Defines rt class 3 timing properties for profinet communication.
    /// </summary>
    internal class VPRtClass3TimingProperties : VPGsdmlObject
    {
        public string SendClock { get; set; }
        public string ReductionRatio { get; set; }
        public string ReductionRatioPow2 { get; set; }
        public string ReductionRatioNonPow2 { get; set; }
        public UInt16 PreferredSendClock { get; set; }

        public VPRtClass3TimingProperties(VPGsdmlFile owner) : base(owner)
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

            //<RT_Class_3 SendClock="0.25" ReductionRatio="32 64 128 256 512" ReductionRatioPow2="32 64 128 256 512" ReductionRatioNonPow2="" PreferredSendClock="1" />
            SendClock = GetAttribute(RootObject, "SendClock");
            ReductionRatio = GetAttribute(RootObject, "ReductionRatio");
            ReductionRatioPow2 = GetAttribute(RootObject, "ReductionRatioPow2");
            ReductionRatioNonPow2 = GetAttribute(RootObject, "ReductionRatioNonPow2");
            PreferredSendClock = GetAttributeAsUint16(RootObject, "PreferredSendClock");

            return true;

        }
    }
}
