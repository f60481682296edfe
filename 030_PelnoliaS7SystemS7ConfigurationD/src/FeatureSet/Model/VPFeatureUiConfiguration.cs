using System.Collections.Generic;
using System.Linq;

namespace Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model
{
	/// <summary>
	/// The feature groups of a PLC feature description, in their given order.
	/// </summary>
	public class VPFeatureUiConfiguration : IVPFeatureSetUiConfiguration
	{
		public IEnumerable<IVPFeatureGroup> Groups { get; private set; }

		public static IVPFeatureSetUiConfiguration Parse(PlcFeatureConfiguration description)
		{
			// A description without groups gives an empty list.
			return new VPFeatureUiConfiguration
			{
				Groups = (description.Groups ?? new PlcFeatureConfigurationGroup[0]).Select(g => (IVPFeatureGroup) new VPFeatureGroup(g)).ToList()
			};
		}
	}
}
