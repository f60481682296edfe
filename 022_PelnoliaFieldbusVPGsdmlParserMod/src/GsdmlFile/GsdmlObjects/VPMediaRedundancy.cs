/*
 * Reads a media-redundancy element into an instance count, the ring roles the device supports and
 * several optional protocol flags. The instance count decides which role attribute is read: one
 * instance fills SupportedRoles, more than one fills SupportedMultipleRoles, and the other list
 * stays null. Each role list is filtered to known names and falls back to "Client" when nothing
 * valid remains. The Default properties then pick the role to preselect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    public class VPMediaRedundancy : VPGsdmlObject
    {
        public int MaxMrpInstances { get; set; }

        public bool MaxMrpInstancesInGsdmlPresent { get; set; }

        public List<string> SupportedRoles { get; private set; }

        public string DefaultSupportedRole
        {
            get
            {
                // Prefers "Off" when it is listed, otherwise the first role; a null or empty list
                // gives an empty string. Example: ["Manager", "Off"] gives "Off", and ["Client",
                // "Manager"] gives "Client".
                return SupportedRoles != null && SupportedRoles.Any() ? SupportedRoles.Contains("Off") ? "Off" : SupportedRoles.First() : string.Empty;
            }
        }

        public List<string> SupportedMultipleRoles { get; private set; }

        public string DefaultSupportedMultipleRole
        {
            get
            {
                // Parse never keeps "Off" in this list, so after Parse this returns the first
                // listed role, or an empty string while the list is null.
                return SupportedMultipleRoles != null && SupportedMultipleRoles.Any() ? SupportedMultipleRoles.Contains("Off") ? "Off" : SupportedMultipleRoles.First() : string.Empty;
            }
        }

        public bool MrpdSupported { get; set; }

        public bool MrtSupported { get; set; }

        public bool AdditionalProtocolsSupported { get; set; }

        public bool AdditionalForwardingRulesSupported { get; set; }

        public VPMediaRedundancy(VPGsdmlFile owner)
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

            if (HasAttribute(RootObject, "MaxMRP_Instances"))
            {
                // A count of 0 read here matches neither role branch below, so both role lists
                // stay null and both Default properties return an empty string.
                MaxMrpInstances = GetAttributeAsUint8(RootObject, "MaxMRP_Instances");
                MaxMrpInstancesInGsdmlPresent = true;
            }
            else
            {
                // An absent attribute is treated as a single instance.
                MaxMrpInstances = 1;
                MaxMrpInstancesInGsdmlPresent = false;
            }

            if(this.MaxMrpInstances == 1)
            {
                string supportedRoles = GetAttribute(this.RootObject, "SupportedRole");
                if (!string.IsNullOrEmpty(supportedRoles))
                {
                    SupportedRoles = supportedRoles.Split(';').ToList();
                    // Iterates over a copy because removing from the list being enumerated would
                    // throw. Entries are compared exactly, so "Manager;Off;Foo" keeps "Manager"
                    // and "Off", and a name with a surrounding space is dropped.
                    foreach (var role in SupportedRoles.ToList())
                    {
                        if (role != "Off" && role != "Manager (Auto)" && role != "Manager" && role != "Client")
                        {
                            SupportedRoles.Remove(role);
                        }
                    }
                }

                if (SupportedRoles == null || !SupportedRoles.Any())
                {
                    SupportedRoles = new List<string>() { "Client" };
                }
            }
            else if(this.MaxMrpInstances > 1)
            {
                string supportedMultiRoles = GetAttribute(this.RootObject, "SupportedMultipleRole");
                if (!string.IsNullOrEmpty(supportedMultiRoles))
                {
                    SupportedMultipleRoles = supportedMultiRoles.Split(';').ToList();
                    foreach (var role in SupportedMultipleRoles.ToList())
                    {
                        if (role != "Manager (Auto)" && role != "Manager" && role != "Client")
                        {
                            SupportedMultipleRoles.Remove(role);
                        }
                    }
                }

                if (SupportedMultipleRoles == null || !SupportedMultipleRoles.Any())
                {
                    SupportedMultipleRoles = new List<string>() { "Client" };
                }
            }

            // Each flag is set only when its attribute exists and otherwise keeps its current
            // value; MRT_Supported is read only when MRPD_Supported is true.
            if(HasAttribute(RootObject, "MRPD_Supported"))
            {
                MrpdSupported = GetAttributeAsBool(RootObject, "MRPD_Supported");
                if(MrpdSupported && HasAttribute(RootObject, "MRT_Supported"))
                {
                    MrtSupported = GetAttributeAsBool(RootObject, "MRT_Supported");
                }
            }

            if (HasAttribute(RootObject, "AdditionalProtocolsSupported"))
            {
                AdditionalProtocolsSupported = GetAttributeAsBool(RootObject, "AdditionalProtocolsSupported");
            }

            if (HasAttribute(RootObject, "AdditionalForwardingRulesSupported"))
            {
                AdditionalForwardingRulesSupported = GetAttributeAsBool(RootObject, "AdditionalForwardingRulesSupported");
            }

            return true;
        }
    }
}
