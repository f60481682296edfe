using System.Windows.Controls;

namespace Pelnolia.Controls
{
	/// <summary>
	/// Provides additional functionality for the ListView.
	/// </summary>
	public class CVPListView : ListView
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CVPListView()
        {
        }
	}
}
