/*
 * Picks the context menu content for the project tree. If any bound value is still
 * DependencyProperty.UnsetValue, it returns null. If the project tree action manager has more than
 * one selected item, it returns that manager's command provider menu items and ignores the bound
 * values. Otherwise it returns the first bound value.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Pelnolia.VPSystem.VPManagement;

namespace Pelnolia.Controls.Converters
{
    /// <summary>
    /// MultiValueConverter handling overriding of context menu
    /// </summary>
    public class VPContextMenuMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(value => value == DependencyProperty.UnsetValue))
            {
                return null;
            }

            //override context menu if more than one item is selected
            if (VPBindingManager.Instance?.ProjectTreeActionManager != null)
            {
                // With zero or one selected item this test is false, so the first bound value is
                // used.
                if (VPBindingManager.Instance?.ProjectTreeActionManager.SelectedTreeItems.Count > 1)
                {
                    return VPBindingManager.Instance.ProjectTreeActionManager.ProjectTreeActionManagerCommandProvider.GetContextMenuItems();
                }
            }

            return values.FirstOrDefault();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
