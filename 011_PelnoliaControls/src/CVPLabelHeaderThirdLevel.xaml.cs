namespace Pelnolia.Controls
{
    /// <summary>
    /// Interaktionslogik für CVPLabelHeaderThirdLevel.xaml
    /// </summary>
    public class CVPLabelHeaderThirdLevel : System.Windows.Controls.Label
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CVPLabelHeaderThirdLevel"/> class.
        /// </summary>
        public CVPLabelHeaderThirdLevel()
        {
        }
    }
}
