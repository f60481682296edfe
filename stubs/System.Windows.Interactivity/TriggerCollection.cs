// Stand-in for System.Windows.Interactivity, written from its callers in this project:
// the triggers of one element.
namespace System.Windows.Interactivity
{
    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        internal TriggerCollection()
        {
        }
    }
}
