/*
 * Online CoE object. Its entries are EcCoeOdEntry items bound to this object, and value reads go
 * through each entry to the dictionary held in OdOnline.
 */
using EcEniEngine;
using EcResources.Logger;

namespace EcCore
{
	/// <summary> CoE Object dictionary object (index) </summary>
	internal class EcCoeOdObject : EcEniCoeOdObject
	{
		public EcCoeOd OdOnline { get; protected set; }
		public uint SubIdxCnt { get; set; }

		/// <summary> Constructor </summary>
		public EcCoeOdObject(EcCoeOd od)
			: base(null)
		{
			OdOnline = od;
		}

		public override string ToString()
		{
			// Gives text such as '0x1018:Identity (5)' for index 0x1018 with five entries.
			return string.Format("0x{0:x}:{1} ({2})", Index, Name, Entries.Count);
		}

		public override void UpdateEntriesFromSlave()
		{
			foreach (var entry in Entries)
			{
				entry.Value.UpdateEntryFromSlave();
			}
		}

		internal void CreateFrom(EcEniCoeOdObject templateOdObj, bool loadIndicesOnly)
		{
			if (InternalError.AssertArgument(templateOdObj != null, "CreateFrom: templateOdObj is null!"))
			{
				return;
			}

			Index = templateOdObj.Index;
			Name = templateOdObj.Name;
			CoEDataTypeIdx = templateOdObj.CoEDataTypeIdx;

			foreach (var templateEntry in templateOdObj.Entries)
			{
				var curEntry = new EcCoeOdEntry(this);
				curEntry.CreateFrom(templateEntry.Value);
				Entries.Add(templateEntry.Key, curEntry);
				// In indices-only mode, a template with more than one entry keeps only its first
				// entry plus a placeholder at sub-index 1, which is not bound to any object.
				if (loadIndicesOnly)
				{
					if (templateOdObj.Entries.Count > 1)
					{
						var loadingFailed = new EcCoeOdEntry(null)
						{
							BitSize = 0,
							CoEDataTypeIdx = 0,
							Name = "Loading failed ...",
							SubIndex = 1
						};
						Entries.Add(loadingFailed.SubIndex, loadingFailed);
						break;
					}
				}
			}
		}
	}
}
