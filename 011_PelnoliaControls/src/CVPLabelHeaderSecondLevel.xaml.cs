namespace Pelnolia.Controls
{
    /// <summary>
    /// Interaktionslogik für CVPLabelHeaderSecondLevel.xaml
    /// </summary>
    public class CVPLabelHeaderSecondLevel : System.Windows.Controls.Label
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CVPLabelHeaderSecondLevel"/> class.
        /// </summary>
        public CVPLabelHeaderSecondLevel()
        {
        }

        #endregion
    }
}
