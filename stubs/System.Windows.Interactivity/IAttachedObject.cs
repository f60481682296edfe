// Stand-in for System.Windows.Interactivity, written from its callers in this project:
// an object that is attached to one element at a time.
namespace System.Windows.Interactivity
{
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }

        void Attach(DependencyObject dependencyObject);

        void Detach();
    }
}
