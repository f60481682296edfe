// Stand-in for System.Windows.Interactivity, written from its callers in this project:
// an action that attaches to its trigger's element.
namespace System.Windows.Interactivity
{
    public abstract class TriggerAction : DependencyObject, IAttachedObject
    {
        private readonly Type _associatedType;

        internal TriggerAction(Type associatedType)
        {
            _associatedType = associatedType;
        }

        protected DependencyObject AssociatedObject { get; private set; }

        DependencyObject IAttachedObject.AssociatedObject => AssociatedObject;

        protected abstract void Invoke(object parameter);

        public void Attach(DependencyObject dependencyObject)
        {
            if (ReferenceEquals(dependencyObject, AssociatedObject))
                return;
            if (AssociatedObject != null)
                throw new InvalidOperationException("A trigger action can be attached to one element only.");
            if (dependencyObject != null && !_associatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException($"{GetType().Name} cannot be attached to {dependencyObject.GetType().Name}.");

            AssociatedObject = dependencyObject;
        }

        public void Detach()
        {
            AssociatedObject = null;
        }
    }
}
