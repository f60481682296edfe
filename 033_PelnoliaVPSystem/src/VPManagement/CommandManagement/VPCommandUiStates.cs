/*
 * Check, visibility and multi-select state for a command, each raising PropertyChanged only when
 * its value actually changes. The class is internal, so outside code reaches it only through
 * IVPCommandUiStates.
 */
namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    using System.Runtime.CompilerServices;

    internal class VPCommandUiStates : VPCommandPropertyChanged, IVPCommandUiStates
    {
        private bool _isCheckable;
        private bool _isChecked;
        /// <summary>
        /// Commands start visible; DisableComplete is the shown path that hides them.
        /// </summary>
        private bool _isVisible = true;
        private bool _isMultiSelect;

        public bool IsCheckable
        {
            get { return _isCheckable; }
            set
            {
                if (_isCheckable == value)
                {
                    return;
                }
                _isCheckable = value;
                RaisePropertyChanged("IsCheckable");
            }
        }
        /// <summary>
        /// IsChecked is not tied to IsCheckable here; each is set on its own.
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked == value)
                {
                    return;
                }
                _isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
              if (_isVisible == value)
              {
                 return;
              }
              _isVisible = value;
              RaisePropertyChanged("IsVisible");
            }
        }

        public bool IsMultiSelect
        {
            get { return _isMultiSelect; }
            set
            {
                if (_isMultiSelect == value)
                {
                    return;
                }
                _isMultiSelect = value;
                RaisePropertyChanged("IsMultiSelect");
            }
        }
    }
}
