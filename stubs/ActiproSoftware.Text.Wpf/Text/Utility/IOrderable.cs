// Stand-in (ActiproSoftware text library), written from its callers in this project.
using System.Collections.Generic;

namespace ActiproSoftware.Text.Utility {
	/// <summary>An object placed among others by orderings that name the keys of those it goes before or after.</summary>
	public interface IOrderable : IKeyedObject {
		IEnumerable<Ordering> Orderings { get; }
	}
}
