using System.Linq;
using System.Xml.Linq;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.External;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.Fieldbus.VPProfinet.Model.IDevice
{
    /// <summary>
    /// IO submodule of an i-device transfer region. Its GSDML submodule is a copy of the device's
    /// transfer region submodule whose IO data is set to the region's length and direction.
    /// </summary>
    public class VPProfinetIdeviceElementIo : VPProfinetGsdmlElementIo
    {
        private class VPProfinetIdeviceElementIoCreator : VPElementFactoryCreator
        {
            public override VPElement Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                // Only the IO elements of transfer region components; all others are left to the
                // GSDML element creator registered after this one.
                if (data != null && owner is IVPProfinetIdeviceComponent && data.ItemClass.Value == "element" && data.ItemGroup.Value == "IO")
                    return new VPProfinetIdeviceElementIo(owner, data, ownerProject);

                return null;
            }
        }

        public VPProfinetIdeviceElementIo(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
        }

        /// <summary>
        /// Comment of the transfer region, kept in the "Comment" configuration entry.
        /// </summary>
        public string Comment
        {
            get { return ItemData.Configurations.GetValue("Comment", "value"); }
            set { ItemData.Configurations.SetValue("Comment", "value", value); }
        }

        public new static bool RegisterCreator()
        {
            return VPElementFactory.Instance.RegisterCreator(new VPProfinetIdeviceElementIoCreator());
        }

        /// <summary>
        /// Copies the submodule of the GSDML file whose name text id is textId (the file's first
        /// submodule when none has it) and gives the copy one octet string of the given length as
        /// output data when isOutput is set, else as input data.
        /// </summary>
        public static VPSubModuleItem CloneAndEditSubModuleItem(VPGsdmlFile gsdmlFile, string textId, ushort length, bool isOutput)
        {
            var template = gsdmlFile?.SubModules?.FirstOrDefault(s => s.ModulInfo?.NameTextId == textId) ?? gsdmlFile?.SubModules?.FirstOrDefault();
            if (template?.RootObject == null)
                return null;

            var root = new XElement(template.RootObject);
            var ns = root.Name.Namespace;
            root.Elements().Where(e => e.Name.LocalName == "IOData").Remove();
            root.AddFirst(new XElement(ns + "IOData",
                new XElement(ns + (isOutput ? "Output" : "Input"),
                    new XElement(ns + "DataItem", new XAttribute("DataType", "OctetString"), new XAttribute("Length", length), new XAttribute("TextId", textId)))));

            var clone = new VPSubModuleItem(gsdmlFile, template.Parent) { RootObject = root, FixedInSubslot = template.FixedInSubslot };
            clone.Parse();
            return clone;
        }
    }
}
