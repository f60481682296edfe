using System.Linq.Expressions;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.VPSystem.VPManagement.Language
{
    /// <summary>
    /// Text item for language key
    /// </summary>
    public class VPLanguageTextItem : VPObject{
        private string _text;
        private string _tooltipCaption;
        private string _tooltip;
        private int _id;

        /// <summary>
        /// Get or Sets the text
        /// </summary>
        public string Text{
            get{
                return _text;
            }
            set{
                if (_text != value){
                    _text = value;
                    this.RaisePropertyChanged(p => p.Text);
                }
            }
        }
        /// <summary>
        /// Get or Sets the text for the tooltip caption
        /// </summary>
        public string TooltipCaption{
            get{
                // An unset caption shows its id, e.g. "Tooltip Caption [ID:42]", so missing
                // tooltip texts are visible.
                return string.IsNullOrEmpty(_tooltipCaption) ? string.Format(@"Tooltip Caption [ID:{0}]", _id) : _tooltipCaption;
            }
            set
            {
                if (_tooltipCaption != value){
                    _tooltipCaption = value;
                    this.RaisePropertyChanged(p => p.TooltipCaption);
                }
            }
        }
        /// <summary>
        /// Get or Sets the text for the tooltip
        /// </summary>
        public string Tooltip
        {
            get{
                // An unset tooltip shows as "Tooltip [ID:42]" for id 42.
                return string.IsNullOrEmpty(_tooltip) ? string.Format(@"Tooltip [ID:{0}]", _id) : _tooltip;
            }
            set
            {
                if (_tooltip != value){
                    _tooltip = value;
                    this.RaisePropertyChanged(p => p.Tooltip);
                }
            }
        }

        /// <summary>
        /// Gets or sets the identifier for this VPLanguageTextItem.
        /// </summary>
        /// <value>
        /// The language item identifier.
        /// </value>
        public int Id
        {
            get{
                return _id;
            }
            set { 
                // Id raises no change notification; it is set once when the item is created.
                _id = value; 
            }
        }

        /// <summary>
        /// Gets or sets whether the language text is missing
        /// </summary>
        public bool IsNonExisting { get; set; }
    }
}
