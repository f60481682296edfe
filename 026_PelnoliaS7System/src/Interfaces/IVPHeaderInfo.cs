namespace Pelnolia.S7System.Interfaces
{
	/// <summary>
	/// Interface to provide standard properties for header information 
	/// usefull for code units and symbol tables (e.g. author, name, etc.)
	/// </summary>
	public interface IVPHeaderInfo
    {
		/// <summary>
		/// Gets or sets the caption of this codeunit.
		/// </summary>
		string Caption { get; set; }

		/// <summary>
		/// Gets or sets the comment of this codeunit.
		/// </summary>
		string Comment { get; set; }
    }
}
