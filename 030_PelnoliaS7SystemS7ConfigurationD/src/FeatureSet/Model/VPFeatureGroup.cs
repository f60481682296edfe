using System;

namespace Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model
{
	/// <summary>
	/// A feature group of the PLC feature description; Type names an EVPGroupType.
	/// </summary>
	public class VPFeatureGroup : IVPFeatureGroup
	{
		public EVPGroupType Type { get; private set; }

		public string Name { get; private set; }

		public string GroupId { get; private set; }

		public int NameId { get; private set; }

		public VPFeatureGroup(PlcFeatureConfigurationGroup group)
		{
			// An unknown type name throws, so a bad description fails the whole parse.
			Type = (EVPGroupType) Enum.Parse(typeof(EVPGroupType), group.Type, true);
			Name = group.Name;
			GroupId = group.GroupId;
			NameId = group.NameId;
		}
	}
}
