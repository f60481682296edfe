/*
 * Holds the text and styling of a project status message as bindable properties. Each setter
 * stores its value and then raises a property-changed notification through an expression naming
 * that property, so bound views pick up the change. The setters do not compare old and new values,
 * so assigning the same value still notifies.
 */
using System.Windows;
using System.Windows.Media;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.VPSystem.VPObjects.VPProjectManagement
{
    public class VPProjectStatusMessage : VPObject
    {
        #region fields

        private string _message;

        private Brush _textForeground;

        private FontWeight _textWeight;

        private Brush _foreground;
        
        private Brush _background;
        #endregion

        #region public properties

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                // The lambda names the property, so renaming it keeps the notification in step
                // without a string literal.
                this.RaisePropertyChanged(p => p.Message);
            }
        }

        public Brush TextForeground
        {
            get { return _textForeground; }
            set
            {
                _textForeground = value;
                this.RaisePropertyChanged(p => p.TextForeground);
            }
        }

        public FontWeight TextWeight
        {
            get { return _textWeight; }
            set
            {
                _textWeight = value;
                this.RaisePropertyChanged(p => p.TextWeight);
            }
        }

        public Brush Foreground
        {
            get { return _foreground; }
            set
            {
                _foreground = value;
                this.RaisePropertyChanged(p => p.Foreground);
            }
        }

        public Brush Background
        {
            get { return _background; }
            set
            {
                _background = value;
                this.RaisePropertyChanged(p => p.Background);
            }
        }
        #endregion
    }
}
