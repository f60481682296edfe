/*
 * Reads the startup modes of an RT class 3 properties element, keeping only "Advanced" and
 * "Legacy" from the semicolon-separated attribute and falling back to a single "Legacy" when the
 * attribute is missing, empty or has no valid entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    public class VPRtClass3Properties : VPGsdmlObject
    {
        public List<string> StartupMode { get; set; }

        public VPRtClass3Properties(VPGsdmlFile owner)
            : base(owner)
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

            string startMode = GetAttribute(this.RootObject, "StartupMode");
            if (!string.IsNullOrEmpty(startMode))
            {
                StartupMode = startMode.Split(';').ToList();
                // Loops over a copy so entries can be removed; duplicates such as "Legacy;Legacy"
                // are both kept.
                foreach (var role in StartupMode.ToList())
                {
                    if (role != "Advanced" && role != "Legacy")
                    {
                        StartupMode.Remove(role);
                    }
                }
            }

            if (StartupMode == null || !StartupMode.Any())
            {
                StartupMode = new List<string>() { "Legacy" };
            }

            return true;
        }
    }
}
