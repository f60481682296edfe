namespace Pelnolia.VPSystem.VPManagement.Themes
{
    /// <summary>
    /// Implements a skeleton mechanism for defining color themes
    /// </summary>
    public class VPTheme
    {
        /// <summary>
        /// the unique name of the theme
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Uri to the xaml file with the theme. Use a pack like that :
        /// /Arctic;component/Arctic.xaml
        /// </summary>
        public string XamlUri { get; set; }

        /// <summary>
        /// the value you want the final menu to display so the user can easily pick the theme
        /// </summary>
        public int DisplayValue { get; set; }
    }
}
