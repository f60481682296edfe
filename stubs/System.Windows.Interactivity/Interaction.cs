// Stand-in for System.Windows.Interactivity, written from its callers in this project:
// each element gets its own behaviour and trigger collections on first request, attached to it.
namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
            "ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new PropertyMetadata(null));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));
            if (!(obj.GetValue(BehaviorsProperty) is BehaviorCollection behaviors))
            {
                behaviors = new BehaviorCollection();
                behaviors.Attach(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));
            if (!(obj.GetValue(TriggersProperty) is TriggerCollection triggers))
            {
                triggers = new TriggerCollection();
                triggers.Attach(obj);
                obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }
    }
}
