// Stand-in for the Infragistics editors' SelectionChangedEventArgs, written from its callers in
// this project: the event tells that the selection changed; the callers read the editor itself.
namespace Infragistics.Controls.Editors
{
    using System;

    public class SelectionChangedEventArgs : EventArgs
    {
    }
}
