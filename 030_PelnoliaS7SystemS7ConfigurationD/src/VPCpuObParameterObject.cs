/*
 * Builds the OB list of one CPU from an XML template. Setting XDefinition rebuilds ObParameters in
 * two passes. First it copies the shared list from the parent's obDefinitions/Obs/ob, with every
 * entry marked supported. Then it overrides IsSupported from the CPU's own Obs/ob entries.
 * SupportedObs and HwAlarmingInterrupts are computed from that list on each access, so they
 * reflect the latest XDefinition.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Pelnolia.VPSystem.VPObjects.VPComponents;

namespace Pelnolia.S7System.S7Configuration.Data
{
       
    
    public class VPCpuObParameterObject
    {
        public int Identifier { get; set; }
        public string Name { get; set; }
        public string Info { get; set; }
        public Boolean IsSupported { get; set; }
    }

    public class VPCpuObParameters : IVPCpuObParameters
    {
        /// <summary>
        /// Written only by the XDefinition setter, which rebuilds ObParameters right after.
        /// </summary>
        private XElement _xDefinition;

        public XElement XDefinition
        {
            get { return _xDefinition; }
            set
            {
                _xDefinition = value;
                Initialize();
            }
        }

        /// <summary>
        /// Alle OBs
        /// </summary>
        public Collection<VPCpuObParameterObject> ObParameters { get; set; }

        /// <summary>
        /// Alle unterstützten Obs
        /// </summary>
        public System.Collections.Generic.IEnumerable<int> SupportedObs
        {
            get
            {
                // This is a deferred query: it runs against ObParameters when enumerated, not when
                // the property is read.
                return from obOject in ObParameters where obOject.IsSupported select obOject.Identifier;
            }
        }

        /// <summary>
        /// Alle unterstützten Alarmierungsinterrupts
        /// Das sind die Obs 40 und 41
        /// Wird für die Z-Tabelle der HW-Konfiguration benötigt
        /// </summary>
        public int[] HwAlarmingInterrupts
        {
            get
            {
                Collection<int> alarmingIds = new Collection<int>();
                // Only IDs 40 and 41 pass, and only if supported. For example, supported 1, 35 and
                // 40 with unsupported 41 yield [40], in list order.
                foreach (VPCpuObParameterObject obOject in
                    ObParameters.Where(obOject => obOject.IsSupported && (obOject.Identifier == 40
                                                                      || obOject.Identifier == 41)))
                    alarmingIds.Add(obOject.Identifier);
                return (alarmingIds.ToArray());
            }
        }

        /// <summary>
        /// Obparameter initialisieren
        /// </summary>
        internal void Initialize()
        {
            // The list is replaced before the null checks, so a null XDefinition or a root element
            // leaves it empty rather than holding stale entries.
            ObParameters = new Collection<VPCpuObParameterObject>();
            if (XDefinition == null)
                return;
            XElement xParent = XDefinition.Parent;
            if (xParent == null)
                return;

            //Initialisereihenfolge muss leider so sein
            //Alle OBs anlegen
            foreach (XElement xparameter in xParent.XPathSelectElements("obDefinitions/Obs/ob"))
            {
                // Every OB in the shared list starts as supported; the CPU's own entries can only
                // switch that flag, never add OBs.
                ObParameters.Add(
                    new VPCpuObParameterObject()
                        {
                            IsSupported = true,
                            Identifier = GetIValue(xparameter, "id"),
                            Name = GetSValue(xparameter, "name"),
                            Info = GetSValue(xparameter, "info")
                        }
                                     );
            }
            //Obparameter für gefundene CPU überschreiben
            foreach (XElement xparameter in XDefinition.XPathSelectElements("Obs/ob"))
            {
                // An ob without an id reads as 0, and one without a supported attribute reads as
                // false.
                int id = GetIValue(xparameter, "id");
                Boolean supported = GetBValue(xparameter, "supported");
                // Overrides for IDs missing from the shared list are ignored. With duplicate
                // shared IDs only the first entry changes, and with repeated overrides the last
                // one wins. For example, id 40 with supported false removes 40 from
                // HwAlarmingInterrupts.
                VPCpuObParameterObject obOject = ObParameters.FirstOrDefault(ob => ob.Identifier == id);
                if (obOject != null)
                    obOject.IsSupported = supported;
            }
        }

        /// <summary>
        /// Int identifier für Parameternamen holen
        /// </summary>
        private int GetIValue(XElement xelement, String parameterName)
        {
            // A missing element or attribute gives 0; a non-numeric value makes Convert.ToInt32
            // throw FormatException.
            if (xelement == null)
                return 0;
            XAttribute xattribute = xelement.Attribute(parameterName);
            if (xattribute == null)
                return 0;
            return Convert.ToInt32(xattribute.Value);
        }

        /// <summary>
        /// Boolean identifier für Parameternamen holen
        /// </summary>
        private Boolean GetBValue(XElement xelement, String parameterName)
        {
            if (xelement == null)
                return false;
            XAttribute xattribute = xelement.Attribute(parameterName);
            if (xattribute == null)
                return false;
            // Boolean.Parse accepts only true or false, ignoring case and surrounding spaces, and
            // throws FormatException otherwise.
            return Boolean.Parse(xattribute.Value);
        }

        /// <summary>
        /// String identifier für Parameternamen holen
        /// </summary>
        private String GetSValue(XElement xelement, String parameterName)
        {
            // A missing element or attribute gives an empty string instead of null.
            if (xelement == null)
                return String.Empty;
            XAttribute xattribute = xelement.Attribute(parameterName);
            if (xattribute == null)
                return String.Empty;
            return xattribute.Value;
        }
    }
}
