/*
 * Loads the feature-set template for a CPU into FeatureSets. It then reads the device's own stored
 * feature description and, if that description's order number matches a component, combines both
 * into DeviceFeatureSets.
 */
using System.Xml.Serialization;
using System.IO;
using System.Linq;
using System.Reflection;
using Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model;
using Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model.Importer;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.FeatureSet;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.S7System.S7Configuration.Data.FeatureSet
{
	public class VPFeatureSetDescription
	{
		public FeatureSets FeatureSets { get; set; }

		public IVPDeviceFeatureSets DeviceFeatureSets { get; set; }

        public VPFeatureSetDescription(IVPFeatureSetConfigOwner cpuDevice, bool loadFromCallingAssemly=false)
		{
			// With the flag set, the template is read from the assembly that called this
			// constructor rather than from this one.
			Assembly assemblyToLoadFrom = loadFromCallingAssemly? Assembly.GetCallingAssembly() : Assembly.GetExecutingAssembly(); 
			var xDocument = VPFileManager.Instance.LoadXDocument(cpuDevice.FeatureSetConfigTemplatePath, assemblyToLoadFrom);
			var parser = new XmlSerializer(typeof(FeatureSets));
			FeatureSets = (FeatureSets)parser.Deserialize(xDocument.Document.CreateReader());
			// The owner is cast to IVPDevice, so an owner that is not also a device throws
			// InvalidCastException here.
			LoadFeatureSetForDevice((IVPDevice) cpuDevice);
		}

		public void LoadFeatureSetForDevice(IVPDevice device)
		{
			var featureSetDescription = ((IVPItem) device).ItemData.Definitions.GetValue("featureSetDescription", "x_value");
			
			// Without a stored description, DeviceFeatureSets is left unchanged, which after
			// construction means null.
			if (string.IsNullOrEmpty(featureSetDescription))
				return;
			
			var parser = new XmlSerializer(typeof(PlcFeatureConfiguration));
			using (var reader = new StringReader(featureSetDescription))
			{
				var VPPlcFeatureSetDescription = (PlcFeatureConfiguration) parser.Deserialize(reader);
				
				// On a mismatch, DeviceFeatureSets also keeps its previous value instead of being
				// cleared.
				if (device.Components.Any(c => VPPlcFeatureSetDescription.PlcOrderNumber == c.ModulOrderInfo))
					DeviceFeatureSets = VPDeviceFeatureSets.Parse(VPPlcFeatureSetDescription, FeatureSets, device);
			}
		}
	}
}
