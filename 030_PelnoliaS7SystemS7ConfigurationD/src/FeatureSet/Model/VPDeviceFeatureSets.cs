/*
 * Builds a device's feature model from one PLC feature description. Parse accepts the description
 * only when some component of the device carries its order number. It then builds the UI
 * configuration first, followed by one feature set per described feature. Accept later walks the
 * groups and then the features through a visitor.
 */
using Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model.Importer;
using System.Linq;
using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPObjects.VPModuls.FeatureSet;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model
{
	/// <seealso cref="Pelnolia.VPSystem.VPTypes.IVPDeviceFeatureSets" />
	public class VPDeviceFeatureSets : IVPDeviceFeatureSets
	{

        public IEnumerable<IVPFeatureSet> Features { get; private set; }

		public string DeviceOrderNumber { get; private set; }

		public IVPFeatureSetUiConfiguration UiConfiguration { get; private set; }

		/// <summary>
		/// Starts Features as a List so that Parse can fill it through a cast while the public type
		/// stays read-only.
		/// </summary>
		private VPDeviceFeatureSets()
		{
			Features = new List<IVPFeatureSet>();
		}

		/// <summary>
		/// Wird die Visitor Muster verwendet, um den Feature Set für eine Schnittstelle (wie z.B. OpCua) zu übersetzen
		/// </summary>
		/// <param name="visitor"></param>
		public void Accept(IVPDeviceFeatureSetsVisitor visitor)
		{
			// Groups are visited before features, so a visitor has seen all groups by the time it
			// receives the first feature set.
			UiConfiguration.Groups.ForEach(visitor.VisitUiFeatureGroup);
			Features.ForEach(visitor.VisitFeatureSet);
		}

		public static IVPDeviceFeatureSets Parse(PlcFeatureConfiguration description, FeatureSets rawDeviceFeatureSets, IVPDevice device)
		{
			if ((description == null) || device == null)
				return null;
			var featureSets = new VPDeviceFeatureSets();

			// The cast holds because the private constructor is the only place Features is
			// assigned.
			var features = (List<IVPFeatureSet>) featureSets.Features;
			if (device.Components.Any(c => description.PlcOrderNumber == c.ModulOrderInfo))
			{
				featureSets.UiConfiguration = VPFeatureUiConfiguration.Parse(description);
				// UiConfiguration is set first because each feature is parsed against it.
				features.AddRange(description.Features.Select(f => VPFeatureSet.Parse(f, rawDeviceFeatureSets, featureSets.UiConfiguration)));
				featureSets.DeviceOrderNumber = description.PlcOrderNumber;

				return featureSets;
			}
			return null;
		}
	}
}
