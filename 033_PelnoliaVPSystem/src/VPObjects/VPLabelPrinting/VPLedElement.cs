/*
 * Describes one LED of a label layout, read from a Led XML element. The element's text is the
 * index, and its attributes give the hardware address, the variable type, a free-use flag and an
 * optional old-style index.
 */
using System;
using System.Xml.Linq;

namespace Pelnolia.VPSystem.VPObjects.VPLabelPrinting
{
    public class VPLedElement : IVPLedElement
    {
        public VPLedElement(XElement dbLedElement)
        {
            // Set before deserialising, so the LED counts as freely usable unless a freeToUse
            // attribute says otherwise.
            IsFreeUsable = true;

            Deserialize(dbLedElement);
        }

        #region [Properties]

        public Int32 Index { get; private set; }

        public Int32 OldStyleIndex { get; private set; }

        public String HwAddress { get; private set; }

        public String VarType { get; private set; }

        public String OperandType
        {
            get
            {
                // Case-sensitive: "in" or a missing vartype gives "Unknown".
                switch (VarType)
                {
                    case "IN":
                        return "Input";
                    case "OUT":
                        return "Output";
                    default:
                        return "Unknown";
                }
            }
        }

        public Boolean HasHwAddress
        {
            // True whenever the address attribute exists, even when its value is empty.
            get { return HwAddress != null; }
        }

        public Boolean HasOldStyleIndex { get; private set; }

        public Boolean IsFreeUsable { get; private set; }

        #endregion

        #region [Methods]

        /// <summary>
        /// Attributes that are absent leave earlier values unchanged if this is called again on the
        /// same instance.
        /// </summary>
        public void Deserialize(XElement dbLedElement)
        {
            if (dbLedElement == null)
            {
                // A null element leaves every value at its default, with Index 0.
                return;
            }

            // Int32.Parse throws on empty or non-numeric text, so the element's text must hold the
            // index.
            Index = Int32.Parse(dbLedElement.Value);

            var hwAddressAttribute = dbLedElement.Attribute("address");
            if (hwAddressAttribute != null)
            {
                HwAddress = hwAddressAttribute.Value;
            }

            var varTypeAttribute = dbLedElement.Attribute("vartype");
            if (varTypeAttribute != null)
            {
                VarType = varTypeAttribute.Value;
            }

            var freeToUseAttribute = dbLedElement.Attribute("freeToUse");
            if (freeToUseAttribute != null)
            {
                // Boolean.Parse accepts "true" or "false" in any case and throws on anything else.
                IsFreeUsable = Boolean.Parse(freeToUseAttribute.Value);
            }

            var oldStyleIndex = dbLedElement.Attribute("oldStyleIndex");
            if (oldStyleIndex != null)
            {
                OldStyleIndex = Int32.Parse(oldStyleIndex.Value);
                HasOldStyleIndex = true;
            }
        }

        #endregion
    }
}
