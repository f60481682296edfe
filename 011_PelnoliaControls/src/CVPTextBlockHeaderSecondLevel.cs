using System.Windows;

namespace Pelnolia.Controls
{
    /// <summary>
    /// Text of a second level header, such as the caption of a hover container.
    /// </summary>
    public class CVPTextBlockHeaderSecondLevel : CVPTextBlock
    {
        public CVPTextBlockHeaderSecondLevel()
        {
            FontWeight = FontWeights.SemiBold;
        }
    }
}
