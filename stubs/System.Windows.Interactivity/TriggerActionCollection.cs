// Stand-in for System.Windows.Interactivity, written from its callers in this project:
// the actions of one trigger.
namespace System.Windows.Interactivity
{
    public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        internal TriggerActionCollection()
        {
        }
    }
}
