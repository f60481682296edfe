// Stand-in for System.Windows.Interactivity, written from its callers in this project:
// a behaviour for elements of type T.
namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior()
            : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }
}
