/*
 * Reads an application-relations element of a GSDML device description into counts of additional
 * communication relations, a pull-module-alarm flag and a number of application relations, then
 * builds two timing objects from its sub-elements. Parse must run after RootObject is assigned;
 * until then the properties hold their defaults.
 */
using System;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    internal class VPApplicationRelations : VPGsdmlObject
    {
        public UInt16 NumberOfAdditionalInputCr { get; set; }

        public UInt16 NumberOfAdditionalOutputCr { get; set; }

        public UInt16 NumberOfAdditionalMulticastProviderCr { get; set; }

        public UInt16 NumberOfMulticastConsumerCr { get; set; }

        public bool PullModuleAlarmSupported { get; set; }

        public UInt16 NumberOfAr { get; set; }

        public VPTimingProperties TimingProperties { get; set; }

        public VPRtClass3TimingProperties RtClass3TimingProperties { get; set; }

        public VPApplicationRelations(VPGsdmlFile owner)
            : base(owner)
        {
        }

        public override bool Parse()
        {
            if (!base.Parse())
            {
                return false;
            }

            if (this.RootObject == null)
            {
                return false;
            }
            // The XML attribute names end in "CR" and "AR" while the properties use "Cr" and "Ar";
            // each value is read through the base class's 16-bit reader.
            this.NumberOfAdditionalInputCr = GetAttributeAsUint16(this.RootObject, "NumberOfAdditionalInputCR");
            this.NumberOfAdditionalOutputCr = GetAttributeAsUint16(this.RootObject, "NumberOfAdditionalOutputCR");
            this.NumberOfAdditionalMulticastProviderCr = GetAttributeAsUint16(this.RootObject, "NumberOfAdditionalMulticastProviderCR");
            this.NumberOfMulticastConsumerCr = GetAttributeAsUint16(this.RootObject, "NumberOfMulticastConsumerCR");
            this.PullModuleAlarmSupported = GetAttributeAsBool(this.RootObject, "PullModuleAlarmSupported");
            this.NumberOfAr = GetAttributeAsUint16(this.RootObject, "NumberOfAR");

            // A new child object is created on every Parse call, and its RootObject comes from the
            // matching sub-element, which may be absent.
            this.TimingProperties = new VPTimingProperties(this.OwnerGsdmlFile);
            this.TimingProperties.RootObject = SelectElement(this.RootObject, "TimingProperties");
            this.TimingProperties.Parse();

            this.RtClass3TimingProperties = new VPRtClass3TimingProperties(this.OwnerGsdmlFile);
            this.RtClass3TimingProperties.RootObject = SelectElement(this.RootObject, "RT_Class3TimingProperties");
            // Neither child's Parse result is checked, so once the root element exists this method
            // returns true whatever the children report.
            this.RtClass3TimingProperties.Parse();
            return true;
        }
    }
}
