using System;
using System.Collections.Generic;
using ActiproSoftware.Text.Utility;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments
{
	/// <summary>
	/// Represents a definition used to create an <see cref="AdornmentLayer"/> object.
	/// </summary>
	/// <remarks>
	///		<para>
	///			An <see cref="AdornmentLayerDefinition"/> defines the settings that are used when creating an <see cref="AdornmentLayer"/>.
	///		</para>
	///	</remarks>
	public sealed class AdornmentLayerDefinition : IOrderable, IKeyedObject
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AdornmentLayerDefinition"/> class.
		/// </summary>
		public AdornmentLayerDefinition(string key) : this(key, (IEnumerable<Ordering>)null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdornmentLayerDefinition"/> class.
		/// </summary>
		/// <param name="key">The unique key of the <see cref="AdornmentLayerDefinition"/>.</param>
		/// <param name="orderings">The collection of <see cref="Ordering"/> objects.</param>
		public AdornmentLayerDefinition(string key, params Ordering[] orderings) : this(key, (IEnumerable<Ordering>)orderings)
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="AdornmentLayerDefinition"/> class.
		/// </summary>
		/// <param name="key">The unique key of the <see cref="AdornmentLayerDefinition"/>.</param>
		/// <param name="orderings">The collection of <see cref="Ordering"/> objects.</param>
		public AdornmentLayerDefinition(string key, IEnumerable<Ordering> orderings)
		{
			// A null or empty key both throw ArgumentNullException.
			if (string.IsNullOrEmpty(key))
				throw new ArgumentNullException("key");
			this.Key = key;

			// The reference is stored as passed and may be null, since the key-only constructor
			// passes null. A params array or caller collection is not copied, so later changes to
			// it show through.
			this.Orderings = orderings;
		}
		
		/// <summary>
		/// Gets the unique key for the <see cref="AdornmentLayerDefinition"/>.
		/// </summary>
		public string Key { get; private set; }

		/// <summary>
		/// Gets the ordering of the <see cref="AdornmentLayerDefinition"/>.
		/// </summary>
		public IEnumerable<Ordering> Orderings { get; private set; }
	}
}
