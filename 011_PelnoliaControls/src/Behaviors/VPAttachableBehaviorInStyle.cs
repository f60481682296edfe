/*
 * Lets a Blend behavior be switched on from a style setter through an attached bool, as in the
 * setter sample below. A TBehavior derives from this class with itself as the second type
 * argument. Setting IsEnabledForStyle on a UIElement adds a new TBehavior to its Interaction
 * behaviors when the value turns true and removes the existing one when it turns false.
 */
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;

namespace Pelnolia.Controls.Behaviors
{
    /// <summary>
    /// This class allows you to use Blend Behaviors with styles 
    /// 
    /// you can use your behavior with styles like
    ///   <Style TargetType="{x:Type TextBox}" >     
    ///       <Setter Property="behaviors:VPAttachableBehaviorInStyle`TextBox, SomeControlBehavior`IsEnabledForStyle" Value="True"/>  
    ///   </Style>
    /// </summary>
    public class VPAttachableBehaviorInStyle<TComponent, TBehavior> : Behavior<TComponent>
    where TComponent : DependencyObject
    where TBehavior : VPAttachableBehaviorInStyle<TComponent, TBehavior>, new()
    {
        /// <summary>
        /// Static fields are per closed generic type, so each TComponent and TBehavior pair
        /// registers its own IsEnabledForStyle property, defaulting to false.
        /// </summary>
        public static DependencyProperty IsEnabledForStyleProperty = DependencyProperty.RegisterAttached("IsEnabledForStyle", typeof(bool), typeof(VPAttachableBehaviorInStyle<TComponent, TBehavior>), new FrameworkPropertyMetadata(false, OnIsEnabledForStyleChanged));
        public bool IsEnabledForStyle
        {
            get
            {
                var val = GetValue(IsEnabledForStyleProperty);
                return val != null && (bool)val;
            }
            set { SetValue(IsEnabledForStyleProperty, value); }
        }

        private static void OnIsEnabledForStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Targets that are not UIElements are ignored.
            if (d is UIElement control)
	        {
		        var behaviors = Interaction.GetBehaviors(control);
		        // Matches on the exact type, so a subclass instance of TBehavior already in the
		        // collection is not found here.
		        var existingBehavior = behaviors.FirstOrDefault(b => b.GetType() == typeof(TBehavior)) as TBehavior;
		        // Adding only when none exists keeps a single TBehavior per element, even if one
		        // was attached by other means first.
		        if ((bool)e.NewValue == false && existingBehavior != null) behaviors.Remove(existingBehavior);
		        else if ((bool)e.NewValue && existingBehavior == null) behaviors.Add(new TBehavior());
	        }
        }
    }
}
