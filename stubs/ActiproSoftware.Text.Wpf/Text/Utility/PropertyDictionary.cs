// Stand-in (ActiproSoftware text library), written from its callers in this project.
using System;
using System.Collections.Generic;

namespace ActiproSoftware.Text.Utility {
	/// <summary>Objects kept with an owner under keys of the callers' choosing.</summary>
	public class PropertyDictionary : Dictionary<object, object> {
		/// <summary>The object under the key; made by the factory and kept there the first time.</summary>
		public T GetOrCreateSingleton<T>(object key, Func<T> factory) {
			if (TryGetValue(key, out object value) && value is T existing) return existing;
			T created = factory();
			this[key] = created;
			return created;
		}
	}
}
