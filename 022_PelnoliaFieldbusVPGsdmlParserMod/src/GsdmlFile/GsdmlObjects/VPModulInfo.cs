/*
 * Reads a ModuleInfo element into text ids, a category reference, and the vendor, order number and
 * release values. Those last values come from the Value attribute of named descendants. The
 * display texts and the category are looked up through the owner file on each read, so they follow
 * its text and category tables.
 */
namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    public class VPModulInfo : VPGsdmlObject
    {
        public string NameTextId { get; set; }
        public string InfoTextId { get; set; }

        public string CategoryReference { get; set; }

        public string Name
        {
            get
            {
                return OwnerGsdmlFile.GetText(NameTextId);
            }
        }

        public string InfoText
        {
            get
            {
                return OwnerGsdmlFile.GetText(InfoTextId);
            }
        }

        internal VPCategoryItem Category
        {
            get
            {
                return OwnerGsdmlFile.GetCategory(CategoryReference);
            }
        }

        public string VendorName { get; set; }

        public string OrderNumber { get; set; }

        public string HardwareRelease { get; set; }

        public string SoftwareRelease { get; set; }

        public VPModulInfo(VPGsdmlFile owner) : base(owner)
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

            CategoryReference = GetAttribute(RootObject, "CategoryRef");

            // An absent descendant makes SelectElement return null, and GetAttribute then yields
            // an empty string. Absent entries therefore leave the matching property empty rather
            // than failing.
            var item = SelectElement(RootObject, "Name");
            NameTextId = GetAttribute(item, "TextId");

            item = SelectElement(RootObject, "InfoText");
            InfoTextId = GetAttribute(item, "TextId");

            item = SelectElement(RootObject, "VendorName");
            VendorName = GetAttribute(item, "Value");

            item = SelectElement(RootObject, "OrderNumber");
            OrderNumber = GetAttribute(item, "Value");

            item = SelectElement(RootObject, "HardwareRelease");
            HardwareRelease = GetAttribute(item, "Value");

            item = SelectElement(RootObject, "SoftwareRelease");
            SoftwareRelease = GetAttribute(item, "Value");

            return true;
        }
    }
}
