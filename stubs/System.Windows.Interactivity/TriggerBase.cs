// Stand-in for System.Windows.Interactivity, written from its callers in this project:
// a trigger holds actions; its actions attach to the trigger's element.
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

        public void Attach(DependencyObject dependencyObject)
        {
            if (ReferenceEquals(dependencyObject, AssociatedObject))
                return;
            if (AssociatedObject != null)
                throw new InvalidOperationException("A trigger can be attached to one element only.");

            AssociatedObject = dependencyObject;
            Actions.Attach(dependencyObject);
        }

        public void Detach()
        {
            Actions.Detach();
            AssociatedObject = null;
        }
    }
}
