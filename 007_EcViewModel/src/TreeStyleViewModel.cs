using System;

namespace EcViewModel
{
	/// <summary>
	/// Entry representing a tree style the user can choose in the application
	/// </summary>
	public class TreeStyleViewModel: ViewModelBase
	{
		/// <summary>
		/// Index of the localized text in LangMan
		/// </summary>
		int TextIndex
		{
			get;
			set;
		}

		/// <summary>
		/// The selected tree style
		/// </summary>
		public ETreeStyle TreeStyle
		{
			get;
			private set;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="textIndex">The text index to use that matches a string in the current selected language</param>
		/// <param name="treeStyle">The tree style it represents</param>
		public TreeStyleViewModel(int textIndex, ETreeStyle treeStyle)
		{
			TextIndex = textIndex;
			TreeStyle = treeStyle;
		}

		/// <summary>
		/// Display name for this entry
		/// </summary>
		public override string DisplayName
		{
			// This is read from LangMan on every get, so it follows the current language.
			// TextIndex must be a valid index into LangMan.
			get { return LangMan[TextIndex].Text; }
		}
	}
}
