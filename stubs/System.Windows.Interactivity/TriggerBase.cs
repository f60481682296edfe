// Stand-in for System.Windows.Interactivity, written from its callers in this project:
// a trigger holds actions and invokes them when a subclass fires it; its actions attach to the
// trigger's element.
namespace System.Windows.Interactivity
{
    public abstract class TriggerBase : DependencyObject, IAttachedObject
    {
        protected TriggerBase()
        {
            Actions = new TriggerActionCollection();
        }

        public TriggerActionCollection Actions { get; }

        protected DependencyObject AssociatedObject { get; private set; }

        DependencyObject IAttachedObject.AssociatedObject => AssociatedObject;

        protected void InvokeActions(object parameter)
        {
            foreach (TriggerAction action in Actions)
                action.CallInvoke(parameter);
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        public void Attach(DependencyObject dependencyObject)
        {
            if (ReferenceEquals(dependencyObject, AssociatedObject))
                return;
            if (AssociatedObject != null)
                throw new InvalidOperationException("A trigger can be attached to one element only.");

            AssociatedObject = dependencyObject;
            Actions.Attach(dependencyObject);
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            Actions.Detach();
            AssociatedObject = null;
        }
    }
}
