/*
 * Reads a label layout definition from XML: the Type attribute picks the layout kind, and each Led
 * child becomes a VPLedElement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelnolia.VPSystem.VPObjects.VPLabelPrinting
{
    public class VPLabelLayoutInfo
    {
        #region [Properties]

        public EVPLayoutType Type { get; private set; }

        public IEnumerable<IVPLedElement> LedElements { get; private set; }
        #endregion

        #region [CTor]

        public VPLabelLayoutInfo()
        {
            LedElements = new List<IVPLedElement>();
        }

        #endregion

        #region [Methods]

        public static VPLabelLayoutInfo Deserialize(XElement definition)
        {
            var result = new VPLabelLayoutInfo();
            var typeAttribute = definition.Attribute("Type");
            if (typeAttribute != null)
            {
                // Only "200", "300" and "Slio" are recognised; a missing or different value leaves
                // Type at the enum's default value.
                switch (typeAttribute.Value)
                {
                    case "200":
                        result.Type = EVPLayoutType.V200;
                        break;
                    case "300":
                        result.Type = EVPLayoutType.S300;
                        break;
                    case "Slio":
                        result.Type = EVPLayoutType.Slio;
                        break;
                }
            }

            // ToList builds every element at once, so a parse error in any Led surfaces here
            // rather than on later enumeration.
            result.LedElements = definition.Elements("Led").Select(elem => new VPLedElement(elem)).ToList();

            return result;
        }

        #endregion
    }
}
