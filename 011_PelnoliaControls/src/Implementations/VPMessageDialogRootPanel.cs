/*
 * Subclasses the Infragistics DialogRootPanel without adding members; the constructor only calls
 * the base constructor.
 */
using System.Windows;

using Infragistics.Controls.Interactions.Primitives;
using Infragistics.Controls.Interactions;

namespace Pelnolia.Controls.Implementations
{
    public class VPMessageDialogRootPanel : DialogRootPanel
    {
        public VPMessageDialogRootPanel()
        : base()
        {
        }
    }
}
