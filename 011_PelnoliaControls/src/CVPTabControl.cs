/*
 * A tab control whose item containers are always CVPTabItem; items that already are CVPTabItem are
 * used directly.
 */
namespace Pelnolia.Controls
{
	#region Using

	using System.Windows;

	using Infragistics.Windows.Controls;


	#endregion

	public class CVPTabControl : XamTabControl
	{
		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return item is CVPTabItem;
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new CVPTabItem();
		}
	}

}
