// Stand-in for System.Windows.Interactivity, written from its callers in this project:
// a trigger action for elements of type T.
namespace System.Windows.Interactivity
{
    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected TriggerAction()
            : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }
}
