/*
 * Row shape of the description table, shared by account, right and user rows through their
 * Description properties, and creatable, writable and readable through the shared mapping-object
 * interfaces.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Pelnolia.VPSystem.VPManagement.DatabaseManagement
{
    public interface IVPTableDescription: IVPCreatableMappingObject, IVPWriteableObject, IVPReadableObject
    {
		string default_text
		{
			get; set;
		}

		string description_tag
		{
			get; set;
		}

		int description_tag_id
		{
			get; set;
		}

		global::System.Guid guid
		{
			get; set;
		}

		int id
		{
			get; set;
		}

		long tLastModified
		{
			get; set;
		}
    }
}
