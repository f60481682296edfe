// Stand-in for System.Windows.Interactivity, written from its callers in this project:
// the behaviours of one element.
namespace System.Windows.Interactivity
{
    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
        internal BehaviorCollection()
        {
        }
    }
}
