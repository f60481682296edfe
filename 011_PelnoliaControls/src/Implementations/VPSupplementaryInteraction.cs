/*
 * Attached Behaviors and Triggers properties take a list of interactivity behaviors or triggers
 * and append its items to the element's Interaction collections. This lets such lists be supplied
 * through an ordinary settable attached property. The two list types are non-generic subclasses so
 * that XAML can create them.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;
using ActiproSoftware.Windows.Extensions;

namespace Pelnolia.Controls.Implementations
{
    public class VPBehaviors : List<Behavior>
    {
    }

    public class VPTriggers : List<System.Windows.Interactivity.TriggerBase>
    {
    }

    public static class VPSupplementaryInteraction
    {
        /// <summary>
        /// The change callback does the copying; after that, the stored list and the element's
        /// Interaction collection are separate.
        /// </summary>
        public static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "Behaviors", typeof(VPBehaviors), typeof(VPSupplementaryInteraction),
            new UIPropertyMetadata(null, OnPropertyBehaviorsChanged));

        public static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
            "Triggers", typeof(VPTriggers), typeof(VPSupplementaryInteraction),
            new UIPropertyMetadata(null, OnPropertyTriggersChanged));

        /// <summary>
        /// Gets the Behaviors property.
        /// </summary>
        public static VPBehaviors GetBehaviors(DependencyObject dependencyObject)
        {
            return (VPBehaviors)dependencyObject.GetValue(BehaviorsProperty);
        }

        /// <summary>
        /// Sets the Behaviors property.
        /// </summary>
        public static void SetBehaviors(DependencyObject dependencyObject, VPBehaviors value)
        {
            dependencyObject.SetValue(BehaviorsProperty, value);
        }

        public static VPTriggers GetTriggers(DependencyObject dependencyObject)
        {
            return (VPTriggers)dependencyObject.GetValue(TriggersProperty);
        }

        public static void SetTriggers(DependencyObject dependencyObject, VPTriggers value)
        {
            dependencyObject.SetValue(TriggersProperty, value);
        }

        private static void OnPropertyBehaviorsChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            // Items are only ever added: a later value appends again, and a cleared value removes
            // nothing.
            if (e.NewValue != null)
                Interaction.GetBehaviors(dependencyObject).AddRange((VPBehaviors)e.NewValue);
        }

        private static void OnPropertyTriggersChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            // AddRange here is an extension from the Actipro library; it adds each trigger in list
            // order.
            if (e.NewValue != null)
                Interaction.GetTriggers(dependencyObject).AddRange((VPTriggers)e.NewValue);
        }
    }
}
