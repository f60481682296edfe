using System;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.S7System.Interfaces
{
	/// <summary>
	/// Interface for an class that support change history
	/// </summary>
	public interface IVPItemChangeInfo :
        IVPExchangeable,
		IDisposable
    {
		/// <summary>
		/// Determines if this ChangeInfo update itself the modified values when the project is saved.
		/// </summary>
        bool UpdateChangeInfo { get; set; }

		/// <summary>
		/// Sets or gets the user name which created the object
		/// </summary>
		string CreationUser { get; set; }

		/// <summary>
		/// Sets or gets time when the object was created
		/// </summary>
		DateTime CreationTime { get; set; }

		/// <summary>
		/// Sets or gets the user name which modified the object
		/// </summary>
		string ModificationUser { get; set; }

		/// <summary>
		/// Sets or gets time when the object was modified
		/// </summary>
        DateTime ModificationTime { get; set; }
    }
}
