using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Pelnolia.Controls
{
    /// <summary>
    /// Content of a structured tooltip: an optional image beside the header, the message, a
    /// description and a remark. Parts that are empty are not shown.
    /// </summary>
    public class CVPTooltipContent : ContentControl
    {
        /// <summary>
        /// A change to any part rebuilds every part through Refresh.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(string), typeof(CVPTooltipContent), new FrameworkPropertyMetadata(null, OnDpPartChanged));
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(nameof(Message), typeof(string), typeof(CVPTooltipContent), new FrameworkPropertyMetadata(null, OnDpPartChanged));
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(nameof(Description), typeof(string), typeof(CVPTooltipContent), new FrameworkPropertyMetadata(null, OnDpPartChanged));
        public static readonly DependencyProperty RemarkProperty = DependencyProperty.Register(nameof(Remark), typeof(string), typeof(CVPTooltipContent), new FrameworkPropertyMetadata(null, OnDpPartChanged));
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(nameof(ImageSource), typeof(string), typeof(CVPTooltipContent), new FrameworkPropertyMetadata(null, OnDpPartChanged));

        private readonly Image _image = new Image { Width = 32, Height = 32, Margin = new Thickness(0, 0, 6, 0), VerticalAlignment = VerticalAlignment.Top };
        private readonly TextBlock _header = new TextBlock { FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap };
        private readonly TextBlock _message = new TextBlock { TextWrapping = TextWrapping.Wrap };
        private readonly TextBlock _description = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 0) };
        private readonly TextBlock _remark = new TextBlock { TextWrapping = TextWrapping.Wrap, FontStyle = FontStyles.Italic, Margin = new Thickness(0, 4, 0, 0) };

        public CVPTooltipContent()
        {
            // Together with the wrapping text blocks, long texts wrap at 400 instead of widening
            // the tooltip.
            MaxWidth = 400;
            var texts = new StackPanel { Children = { _header, _message, _description, _remark } };
            DockPanel.SetDock(_image, Dock.Left);
            Content = new DockPanel { Children = { _image, texts } };
            // This runs once at construction so that parts still empty start collapsed.
            Refresh();
        }

        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        public string Remark
        {
            get => (string)GetValue(RemarkProperty);
            set => SetValue(RemarkProperty, value);
        }

        /// <summary>
        /// Path of the image, such as "/Pelnolia.Icons;component/Basic/CriticalError_48.png".
        /// </summary>
        public string ImageSource
        {
            get => (string)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        private static void OnDpPartChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            (target as CVPTooltipContent)?.Refresh();
        }

        private void Refresh()
        {
            Show(_header, Header);
            Show(_message, Message);
            Show(_description, Description);
            Show(_remark, Remark);

            // Cleared first so that an empty or unloadable path does not keep the previous image.
            _image.Source = null;
            if (!string.IsNullOrEmpty(ImageSource))
            {
                try
                {
                    // RelativeOrAbsolute accepts component paths such as the one in the
                    // ImageSource example as well as absolute URIs.
                    _image.Source = new BitmapImage(new Uri(ImageSource, UriKind.RelativeOrAbsolute));
                }
                catch (Exception)
                {
                    // An image that cannot be loaded leaves the tooltip without image.
                }
            }
            // A collapsed image gives the texts the full width.
            _image.Visibility = _image.Source == null ? Visibility.Collapsed : Visibility.Visible;
        }

        private static void Show(TextBlock block, string text)
        {
            block.Text = text ?? string.Empty;
            // Null and empty text both collapse the block.
            block.Visibility = string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
