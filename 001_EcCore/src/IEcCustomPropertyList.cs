namespace EcCore
{
	/// <summary>
	/// Interface for classes that has a list of a customer properties
	/// </summary>
	public interface IEcCustomPropertyList
	{
		/// <summary>
		/// Indexer after customer property
		/// </summary>
		/// <param name="id">Id of the customer property</param>
		/// <returns></returns>
		string this[string id]
		{
			// Reads or writes one custom property by its id. What a missing id returns is left to
			// the implementation.
			get;
			set;
		}

		/// <summary>
		/// Return customer property keys
		/// </summary>
		string[] Keys
		{
			// Returns the ids currently held, so callers can enumerate them and read each through
			// the indexer.
			get;
		}

		/// <summary>
		/// Checks if a named customer propertie exitst
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		bool ContainsKey(string id);

		/// <summary>
		/// Remove a customer property
		/// </summary>
		/// <param name="key"></param>
		void Remove(string key);

		/// <summary>
		/// Clear set customer properties
		/// </summary>
		void Clear();

		/// <summary>
		/// Clear set and defaults properties
		/// </summary>
		void ClearAll();
	}
}
