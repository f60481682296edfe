/*
 * Status bar item that centres itself and shows its content through a data template found by name.
 * Setting DataTemplateName clears ContentTemplate and then looks the name up in the application
 * resources. The template is assigned only when the lookup returns a DataTemplate.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Pelnolia.Controls
{
    /// <summary>
    /// Provides additional functionality for loading and showing application defined content in the statusbar.
    /// </summary>
    public class CVPStatusbarItemApplicationHost : StatusBarItem
    {
        #region Dependency properties

        /// <summary>
        /// The data template to load on control initialized.
        /// </summary>
        public string DataTemplateName
        {
            get { return (string)GetValue(DataTemplateNameProperty); }
            set { SetValue(DataTemplateNameProperty, value); }
        }
        public static readonly DependencyProperty DataTemplateNameProperty =
            DependencyProperty.Register("DataTemplateName", typeof(string), typeof(CVPStatusbarItemApplicationHost), new UIPropertyMetadata(null, OnDpDataTemplateChanged));
        /// <summary>
        /// Runs on every DataTemplateName change; a target of another type is ignored.
        /// </summary>
        private static void OnDpDataTemplateChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            CVPStatusbarItemApplicationHost cvpStatusbarItemApplicationHost = target as CVPStatusbarItemApplicationHost;

            if (cvpStatusbarItemApplicationHost == null) return;

            // Clearing first means a null, empty or unknown name leaves no template from an
            // earlier value in place.
            cvpStatusbarItemApplicationHost.ContentTemplate = null;

            if (e.NewValue != null && !string.IsNullOrEmpty(e.NewValue.ToString()))
            {
                // A resource under that key that is not a DataTemplate gives null and is ignored.
                DataTemplate dataTemplate = Application.Current.TryFindResource(e.NewValue.ToString()) as DataTemplate;

                if (dataTemplate != null) cvpStatusbarItemApplicationHost.ContentTemplate = dataTemplate;
            }
        }
        #endregion
        
        /// <summary>
        /// Constructor
        /// </summary>
        public CVPStatusbarItemApplicationHost()
        {
            // The item is centred in its slot and centres its content horizontally.
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Center;
            HorizontalContentAlignment = HorizontalAlignment.Center;            
        }
    }
}
