/*
 * Reads one interface submodule element of a device description. Parse accepts only an element
 * named InterfaceSubmoduleItem, copies its string and flag attributes, and builds child wrappers
 * for application relations, media redundancy and RT class 3 properties. Name and
 * SubSlotDefinitionItem are resolved on each read: Name through the owner file's text table, and
 * SubSlotDefinitionItem through OwnerDevice, which Parse does not set. VPModuleItem hands every
 * system-defined submodule node to this class and keeps the result only when Parse returns true.
 */
using System.Linq;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    public class VPInterfaceSubmoduleItem : VPGsdmlObject, IVPSystemDefinedSubmoduleItem
    {
        public string SubmoduleIdentNumber { get; set; }

        /// <summary>
        /// Converted on each read through VPStringHelper.AnyStringToInt and cast to uint.
        /// </summary>
        public uint SubmoduleIdentNumberAsValue
        {
            get
            {
                return (uint)VPStringHelper.AnyStringToInt(SubmoduleIdentNumber);
            }
        }

        public string TextId { get; set; }

        public string Name
        {
            get
            {
                return OwnerGsdmlFile.GetText(TextId);
            }
        }

        public VPDeviceAccessPointItem OwnerDevice { get; set; }

        /// <summary>
        /// Matches subslot definitions by comparing the raw SubslotNumber strings, so two different
        /// spellings of the same number do not match. Returns null when OwnerDevice is unset or no
        /// entry matches.
        /// </summary>
        public VPSubslotItem SubSlotDefinitionItem
        {
            get
            {
                if (OwnerDevice != null)
                {
                    return OwnerDevice.SubSlotItems.FirstOrDefault(it => it.SubslotNumber == SubslotNumber);
                }

                return null;
            }
        }

        public string SubslotNumber { get; set; }

        public uint SubslotNumberAsValue
        {
            get
            {
                return (uint)VPStringHelper.AnyStringToInt(SubslotNumber);
            }
        }

        /// <summary>
        /// The singular and plural RT class attributes are both kept as raw text; neither is split
        /// or checked here.
        /// </summary>
        public string SupportedRtClass { get; set; }
        public string SupportedRtClasses { get; set; }

        public bool IsochroneModeSupported { get; set; }
        public string IsochroneModeInRtClasses { get; set; }

        public string SupportedProtocols { get; set; }
        public string SupportedMibs { get; set; }
        public string WriteableImRecords { get; set; }

        public bool NetworkComponentDiagnosisSupported { get; set; }
        public bool DcpHelloSupported { get; set; }
        public bool PtpBoundarySupported { get; set; }
        public bool DcpBoundarySupported { get; set; }
        public bool MulticastBoundarySupported { get; set; }
        public bool ParameterizationDisallowed { get; set; }

        public bool DelayMeasurementSupported { get; set; }

        internal VPApplicationRelations ApplicationRelations { get; set; }

        public VPMediaRedundancy MediaRedundancy { get; set; }

        public VPRtClass3Properties RtClass3Properties { get; set; }

        public VPInterfaceSubmoduleItem(VPGsdmlFile owner) : base(owner)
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

            // This name check lets a caller try several parsers on the same node: any other
            // element returns false here before any property is touched.
            if (RootObject.Name.LocalName != "InterfaceSubmoduleItem")
            {
                return false;
            }

            // The XML attribute names use underscores (SupportedRT_Class, DCP_HelloSupported) and
            // differ from the property names. Absent string attributes become empty strings and
            // absent flags become false.
            SubmoduleIdentNumber = GetAttribute(RootObject, "SubmoduleIdentNumber");
            TextId = GetAttribute(RootObject, "TextId");
            SubslotNumber = GetAttribute(RootObject, "SubslotNumber");
            SupportedRtClass = GetAttribute(RootObject, "SupportedRT_Class");
            SupportedRtClasses = GetAttribute(RootObject, "SupportedRT_Classes");
            IsochroneModeSupported = GetAttributeAsBool(RootObject, "IsochroneModeSupported");
            IsochroneModeInRtClasses = GetAttribute(RootObject, "IsochroneModeInRT_Classes");
            SupportedProtocols = GetAttribute(RootObject, "SupportedProtocols");
            SupportedMibs = GetAttribute(RootObject, "SupportedMibs");
            WriteableImRecords = GetAttribute(RootObject, "Writeable_IM_Records");
            NetworkComponentDiagnosisSupported = GetAttributeAsBool(RootObject, "NetworkComponentDiagnosisSupported");
            DcpHelloSupported = GetAttributeAsBool(RootObject, "DCP_HelloSupported");
            PtpBoundarySupported = GetAttributeAsBool(RootObject, "PTP_BoundarySupported");
            DcpBoundarySupported = GetAttributeAsBool(RootObject, "DCP_BoundarySupported");
            MulticastBoundarySupported = GetAttributeAsBool(RootObject, "MulticastBoundarySupported");
            ParameterizationDisallowed = GetAttributeAsBool(RootObject, "ParameterizationDisallowed");
            DelayMeasurementSupported = GetAttributeAsBool(RootObject, "DelayMeasurementSupported");

            // ApplicationRelations is created even when no ApplicationRelations descendant exists.
            // Its RootObject is then null, and its Parse result is not checked.
            ApplicationRelations = new VPApplicationRelations(OwnerGsdmlFile);
            ApplicationRelations.RootObject = SelectElement(RootObject, "ApplicationRelations");
            ApplicationRelations.Parse();

            // MediaRedundancy and RtClass3Properties are created only when their elements exist,
            // so readers must handle null for devices without them.
            XElement mediaRedundancyNode = SelectElement(RootObject, "MediaRedundancy");
            if (mediaRedundancyNode != null)
            {
                MediaRedundancy = new VPMediaRedundancy(OwnerGsdmlFile) { RootObject = mediaRedundancyNode };
                MediaRedundancy.Parse();
            }

            XElement rtClass3Node = SelectElement(RootObject, "RT_Class3Properties");
            if (rtClass3Node != null)
            {
                RtClass3Properties = new VPRtClass3Properties(OwnerGsdmlFile) { RootObject = rtClass3Node };
                RtClass3Properties.Parse();
            }

            return true;
        }
    }
}
