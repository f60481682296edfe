namespace EcCore.UpgradeV15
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
			// Same contract as the EcCore list, kept in the UpgradeV15 namespace so both shapes
			// can sit side by side.
			get;
			set;
		}

		/// <summary>
		/// Return customer property keys
		/// </summary>
		string[] Keys
		{
			// Ids of the stored properties, usable with ContainsKey and Remove.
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
		/// <param name="key">Customer property to remove</param>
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
