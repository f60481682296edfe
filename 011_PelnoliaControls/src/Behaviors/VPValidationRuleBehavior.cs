/*
 * Mirrors an element's WPF validation state into an attached IsValid bool that binds two-way by
 * default and defaults to true. The coerce callback does the work. Once IsValid is data bound, it
 * watches Validation.HasError through a property descriptor, hooks Loaded and Unloaded, and forces
 * the value to the opposite of HasError. HasError changes then set IsValid again, which re-runs
 * coercion. Unloading drops the watcher, and loading calls CoerceValue to restore it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Pelnolia.Controls.Behaviors
{
    public static class VPValidationRuleBehavior
    {
        public static readonly DependencyProperty IsValidProperty =
            DependencyProperty.RegisterAttached("IsValid", typeof(bool), typeof(VPValidationRuleBehavior),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, CoerceIsValid));

        public static void SetIsValid(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(IsValidProperty, value);
        }
        private static object CoerceIsValid(DependencyObject d, object baseValue)
        {
            // Unbound uses keep whatever was set; only a bound IsValid follows validation.
            if (!BindingOperations.IsDataBound(d, IsValidProperty)) return (bool) baseValue;
            var dpd = DependencyPropertyDescriptor.FromProperty(Validation.HasErrorProperty, d.GetType());
            // Coercion runs on every set and on each Loaded, so removing before adding keeps at
            // most one watcher per element.
            dpd.RemoveValueChanged(d, OnIsValidChanged);
            dpd.AddValueChanged(d, OnIsValidChanged);
            if (d is FrameworkElement element)
            {
                // The change handler is dropped while unloaded and restored when loaded again.
                element.Unloaded -= OnElementUnloaded;
                element.Unloaded += OnElementUnloaded;
                element.Loaded -= OnElementLoaded;
                element.Loaded += OnElementLoaded;
            }
            // The base value is ignored once bound: if the source supplies true while HasError is
            // true, the effective value is still false.
            return !Validation.GetHasError(d);
        }
        private static void OnIsValidChanged(object sender, EventArgs e)
        {
            if (!(sender is DependencyObject dependencyObject))
            {
                return;
            }
            // Setting the value re-runs CoerceIsValid, which returns the same negation of
            // HasError. For example, HasError turning true leads to IsValid false.
            dependencyObject.SetValue(IsValidProperty, !(bool)dependencyObject.GetValue(Validation.HasErrorProperty));
        }       
        private static void OnElementUnloaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is DependencyObject d)) return;
            // Looking the descriptor up by the same property and d.GetType() as coercion did lets
            // RemoveValueChanged find the handler added there.
            DependencyPropertyDescriptor.FromProperty(Validation.HasErrorProperty, d.GetType())
                .RemoveValueChanged(d, OnIsValidChanged);
        }
        private static void OnElementLoaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is DependencyObject d)) return;
            // Coercion re-adds the change handler when still bound and refreshes the value.
            d.CoerceValue(IsValidProperty);
        }
    }
}
