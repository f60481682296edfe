/*
 * Caption-only command that shows an empty placeholder image and has no action.
 */
namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    using System;
    using System.Windows.Controls;

    public class VPCommandHeader : VPCommand
    {
        private Func<string> _getCaption;

        public VPCommandHeader(Func<string> getCaption = null) : base(null, null)
        {
            this.Title.ImagePath = "/Pelnolia.Icons;component/Environment/Empty_16.png";
            _getCaption = getCaption;
        }

        /// <summary>
        /// Reads the caption from the delegate on each call, or returns empty without one; setting
        /// it replaces the delegate with one returning the fixed value.
        /// </summary>
        public override string Caption
        {
            get
            {
                if (_getCaption != null)
                {
                    return _getCaption();
                }

                return string.Empty;
            }
            set
            {
                _getCaption = () => value;
            }
        }
    }
}
