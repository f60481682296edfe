// Stand-in for System.Windows.Interactivity, written from its callers in this project:
// an action that its trigger invokes while the action is enabled.
namespace System.Windows.Interactivity
{
    public abstract class TriggerAction : DependencyObject, IAttachedObject
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register(
            "IsEnabled", typeof(bool), typeof(TriggerAction), new PropertyMetadata(true));

        private readonly Type _associatedType;

        internal TriggerAction(Type associatedType)
        {
            _associatedType = associatedType;
        }

        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        protected DependencyObject AssociatedObject { get; private set; }

        DependencyObject IAttachedObject.AssociatedObject => AssociatedObject;

        protected abstract void Invoke(object parameter);

        internal void CallInvoke(object parameter)
        {
            if (IsEnabled)
                Invoke(parameter);
        }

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
