/*
 * Gives validation rules the controls language manager and a helper that resolves a binding's
 * source value; the base Validate accepts any input.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using Pelnolia.Controls.Language;
using Pelnolia.VPSystem.VPManagement.Language;

namespace Pelnolia.Controls.ValidationRules.Base
{
    public class VPValidationRuleBase : ValidationRule
    {
        public IVPLanguageManager LanguageManager => VPControlsLanguageManager.Instance;

        /// <summary>
        /// WPF passes a BindingExpression to rules whose ValidationStep is UpdatedValue or
        /// CommittedValue. This walks the binding path from DataItem by reflection, so
        /// "Device.Name" reads DataItem.Device and then its Name. A segment that is not a public
        /// property yields null, and a null part way along ends the walk with null.
        /// </summary>
        protected object GetBoundValue(object value)
        {
            BindingExpression binExpr = value as BindingExpression;
            if (binExpr == null)
            {
                return value;
            }

            object source = binExpr.DataItem;

            var splitPath = binExpr.ParentBinding.Path.Path.Split('.');

            foreach (var prop in splitPath)
            {
                var pi = source.GetType().GetProperty(prop);

                if (pi == null)
                {
                    source = null;
                    break;
                }

                source = pi.GetValue(source, null);

                if (source == null)
                {
                    break;
                }
            }

            return source;
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            return ValidationResult.ValidResult;
        }
    }
}
