// Stand-in (ActiproSoftware text library), written from its callers in this project.
using System.Collections.Generic;

namespace ActiproSoftware.Text {
	/// <summary>A language a code document is read in, with the services it offers. No language is made in this project.</summary>
	public interface ISyntaxLanguage {
		string Key { get; }
		/// <summary>The language's service of the type, or null.</summary>
		T GetService<T>() where T : class;
		/// <summary>All of the language's services of the type.</summary>
		IEnumerable<T> GetServices<T>() where T : class;
	}
}
