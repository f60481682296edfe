/*
 * Assigns a named property on an object when a WPF interactivity trigger fires. Target, property
 * name and value are bindable dependency properties. Invoke resolves the target, finds the
 * property by reflection, converts the value through the property type's TypeConverter where
 * possible, then sets it.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Interactivity;

namespace Pelnolia.Controls.TriggerActions
{
    public class VPSetPropertyAction : TriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty PropertyNameProperty =
            DependencyProperty.Register("PropertyName", typeof(string), typeof(VPSetPropertyAction));

        public string PropertyName
        {
            get { return (string)this.GetValue(PropertyNameProperty); }
            set { this.SetValue(PropertyNameProperty, value); }
        }

        public static readonly DependencyProperty PropertyValueProperty =
            DependencyProperty.Register("PropertyValue", typeof(object), typeof(VPSetPropertyAction));

        public object PropertyValue
        {
            get { return this.GetValue(PropertyValueProperty); }
            set { this.SetValue(PropertyValueProperty, value); }
        }

        public static readonly DependencyProperty TargetObjectProperty =
            DependencyProperty.Register("TargetObject", typeof(object), typeof(VPSetPropertyAction));

        public object TargetObject
        {
            get { return this.GetValue(TargetObjectProperty); }
            set { this.SetValue(TargetObjectProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            // An explicitly set TargetObject takes precedence; otherwise the element this action
            // is attached to is the target.
            object targetObject = this.TargetObject ?? this.AssociatedObject;
            PropertyInfo propertyInfo = targetObject.GetType().GetProperty(PropertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod);

            // A null value has no runtime type, so the property's own type stands in for the
            // converter check below.
            Type propertyValueType = PropertyValue?.GetType() ?? propertyInfo.PropertyType;
            object propertyValue = this.PropertyValue;

            TypeConverter typeConverter = TypeDescriptor.GetConverter(propertyInfo.PropertyType);
            // For example, the XAML string "True" aimed at a bool property passes
            // BooleanConverter's check and becomes true; a type the converter rejects is assigned
            // unchanged.
            if (typeConverter.CanConvertFrom(propertyValueType))
            {
                propertyValue = typeConverter.ConvertFrom(PropertyValue);
            }

            propertyInfo.SetValue(targetObject, propertyValue);
        }
    }
}
