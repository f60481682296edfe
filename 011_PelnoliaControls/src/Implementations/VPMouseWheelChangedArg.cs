/*
 * Pairs a CVPScrollViewer with an integer wheel delta; both properties have private setters and
 * are set only by the constructor.
 */
namespace Pelnolia.Controls.Implementations
{
    ///<summary>Translator im Binding von MouseWheelCommands.</summary>
    public class VPMouseWheelChangedArg
    {
        public CVPScrollViewer Source { get; private set; }
        public int Delta { get; private set; }

        public VPMouseWheelChangedArg( CVPScrollViewer source, int delta)
        {
            this.Source = source;
            this.Delta = delta;
        }
        
	}
}
