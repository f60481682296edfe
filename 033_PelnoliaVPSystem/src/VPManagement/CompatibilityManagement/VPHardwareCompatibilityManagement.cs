/*
 * Loads an XML hardware compatibility description once, on first use of the class, and copies
 * matching values from it into item data objects. The static constructor calls
 * LoadCompatibilityData. That method reads a catalog template item through
 * GetElementItemDataObjectFromTemplate, takes its "compatibilityDescription" text and deserializes
 * it into the static field. UpdateItem reads that field only. It finds the entries whose template
 * name, category, base type, group and sort equal the item's, then writes each entry's definitions
 * and configurations into the item's Definitions.
 */
using System;
using System.Linq;
using System.Text;
using Pelnolia.VPSystem.VPObjects.VPData;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using System.Data.Linq;


namespace Pelnolia.VPSystem.VPManagement.CompatibilityManagement
{
    public static class VPHardwareCompatibilityManagement
    {
        static VPHardwareCompatibilityManagement()
        {
            LoadCompatibilityData();
        }
        
        private static hardwarCompatibilityDescription _compatibilityDescription = null;
        
        public static void UpdateItem(IVPItemDataObject itemDataObject)
        {
            // Only the first element of Items is searched, and all five keys must be equal. Each
            // matching entry is applied in turn, so several matches all write into the same
            // Definitions.
            var items = _compatibilityDescription.Items.First().compatibilityItem.Where(i=>i.templateName == itemDataObject.Definitions.GetValue("templ_name", "value") && 
                i.category == itemDataObject.ItemCategory.Value && 
                i.baseType == itemDataObject.ItemBaseType.Value && 
                i.group == itemDataObject.ItemGroup.Value && 
                i.sort == itemDataObject.ItemSort.Value);
            foreach(var item in items)
            {
                // Definitions
                if (item.definitions != null)
                {
                    foreach(var def in item.definitions)
                    {
                        // Definition values pass through two steps: the string is first turned
                        // into its binary form, then converted into a typed value before it is
                        // stored.
                        var defValue = VPDataConvertFunction.ConvertStringToBinary((VPDataConvertFunction.EVPValueType)def.valueType, def.value);
                        var value = VPDataConvertFunction.ConvertTo((VPDataConvertFunction.EVPValueType)def.valueType, defValue.ToArray());
                        itemDataObject.Definitions.SetValue(def.name, def.attributeType, value);
                    }
                }

                // Configuration
                if (item.configurations != null)
                {
                    foreach (var def in item.configurations)
                    {
                        var defValue = VPDataConvertFunction.ConvertStringToBinary((VPDataConvertFunction.EVPValueType)def.valueType, def.value);
                        // Unlike definitions, configuration values are stored in their binary form
                        // without the second conversion.
                        itemDataObject.Definitions.SetValue(def.name, def.attribute, defValue);
                    }
                }
            }
        }

        private static void LoadCompatibilityData()
        {
            var itemDataReadArguments = new VPDataAccessorReadArguments()
            {
                Type = "compatibiliytConfiguration",
                Basetype = "configurationItem",
                Name = "hwCompatibilityConfiguration",
            };
            // The three arguments pick the template by type, base type and name in the catalog.
            var dataObject = GetElementItemDataObjectFromTemplate(itemDataReadArguments);

            var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(dataObject.Definitions.GetValue("compatibilityDescription", "x_value")));
            var serializer = new XmlSerializer(typeof(hardwarCompatibilityDescription));
            // With XmlResolver set to null, no external resources are resolved while the
            // description is parsed.
            _compatibilityDescription  = (hardwarCompatibilityDescription)serializer.Deserialize(new XmlTextReader(memoryStream) { XmlResolver = null });
        }

        private static VPItemDataObject GetElementItemDataObjectFromTemplate(VPDataAccessorReadArguments itemDataReadArguments)
        {
            var dataManagement = VPBindingManager.Instance.DataManagement;
            var itemsAccessor = dataManagement.GetAccessor(VPBindingManager.Instance.DataManagement.DefaultConnector, VPAccessorDataContext.EVPBindingType.Catalogmanagement);
            itemsAccessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.Item;

            Guid templateId = Guid.Empty;

            // The callback runs once for each element read, so the id of the last element read is
            // kept. If nothing is read, templateId stays Guid.Empty and the method returns null.
            itemsAccessor.ReadData<IVPDataElement>((item) =>
            {
                templateId = item.Id;
            }, itemDataReadArguments);

            if (templateId != Guid.Empty)
            {
                IVPItemDataObject tmpItem = VPItemDataObjectFactory.Instance.CreateDataObject(dataManagement, itemsAccessor, templateId);
                tmpItem.Init();
                // The item is built and initialised, then cloned. Only the clone is put into edit
                // status, has its attributes initialised and is returned.
                IVPItemDataObject cloneItem = tmpItem.Clone();
                cloneItem.Status = VPTypes.Enumeration.EVPItemStatus.edit;
                cloneItem.InitObjectAttribut();
                return (VPItemDataObject)cloneItem;
            }
            return null;
        }
    }
}
