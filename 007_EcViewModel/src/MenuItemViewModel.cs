using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using EcViewResources;

namespace EcViewModel
{
    /// <summary>
    /// One entry of a menu or context menu, with its sub entries. The text comes from the
    /// language table by LanguageId; FallbackText stands where the table has no such text.
    /// </summary>
    public class MenuItemViewModel : ViewModelBase
    {
        private string _text;
        private bool _isChecked;
        private Visibility _visibility = Visibility.Visible;

        public MenuItemViewModel()
        {
            MenuItems = new ObservableCollection<MenuItemViewModel>();
        }

        /// <summary>
        /// A new separator entry.
        /// </summary>
        public static MenuItemViewModel Separator
        {
            get { return new MenuItemViewModel { IsSeperator = true }; }
        }

        public ObservableCollection<MenuItemViewModel> MenuItems { get; private set; }

        public bool IsSeperator { get; set; }

        public int LanguageId { get; set; }

        public string FallbackText { get; set; }

        public string Text
        {
            get
            {
                if (_text != null || LanguageId <= 0)
                    return _text ?? FallbackText;
                string text = LangMan[LanguageId].Text;
                return text == string.Format("Text [{0}]", LanguageId) && FallbackText != null ? FallbackText : text;
            }
            set
            {
                _text = value;
                OnPropertyChanged("Text");
            }
        }

        public override string DisplayName
        {
            get { return Text; }
        }

        public string InputGestureText { get; set; }

        /// <summary>
        /// File name of the icon (EcIconManager).
        /// </summary>
        public string MenuIconFromRessources { get; set; }

        public BitmapImage MenuIcon
        {
            get { return EcIconManager.Instance[MenuIconFromRessources]; }
        }

        public ICommand Command { get; set; }

        /// <summary>
        /// Run when the sub menu of this entry opens.
        /// </summary>
        public ICommand OpenCommand { get; set; }

        public object Param { get; set; }

        public bool IsCheckable { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                _visibility = value;
                OnPropertyChanged("Visibility");
            }
        }

        /// <summary>
        /// Re-reads the texts of this entry and its sub entries after a language switch.
        /// </summary>
        public void OnLanguageSwitch()
        {
            OnPropertyChanged("Text");
            foreach (var item in MenuItems)
                item.OnLanguageSwitch();
        }
    }
}
