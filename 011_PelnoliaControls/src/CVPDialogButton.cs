using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Controls
{
    /// <summary>
    /// Button of a dialog's button tray: it shows its image and label side by side and reports its
    /// EVPDialogButtonTypes. Setting ImageSource to an image path loads that image.
    /// </summary>
    public class CVPDialogButton : CVPButton, IVPDialogButton
    {
        /// <summary>
        /// Empty label and a 16 by 16 image by default.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(nameof(Label), typeof(string), typeof(CVPDialogButton), new FrameworkPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register(nameof(Image), typeof(ImageSource), typeof(CVPDialogButton), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Changing this path loads the image into Image through OnDpImageSourceChanged.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(nameof(ImageSource), typeof(string), typeof(CVPDialogButton), new FrameworkPropertyMetadata(null, OnDpImageSourceChanged));
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register(nameof(ImageWidth), typeof(double), typeof(CVPDialogButton), new FrameworkPropertyMetadata(16.0));
        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register(nameof(ImageHeight), typeof(double), typeof(CVPDialogButton), new FrameworkPropertyMetadata(16.0));
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(nameof(IsChecked), typeof(bool), typeof(CVPDialogButton), new FrameworkPropertyMetadata(false));

        public CVPDialogButton()
        {
            var image = new Image { Margin = new Thickness(0, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center };
            // The bindings use the button itself as source, so they do not depend on its
            // DataContext.
            image.SetBinding(System.Windows.Controls.Image.SourceProperty, new Binding(nameof(Image)) { Source = this });
            image.SetBinding(WidthProperty, new Binding(nameof(ImageWidth)) { Source = this });
            image.SetBinding(HeightProperty, new Binding(nameof(ImageHeight)) { Source = this });
            var label = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            label.SetBinding(TextBlock.TextProperty, new Binding(nameof(Label)) { Source = this });
            // Image left of the label, 4 units apart.
            Content = new StackPanel { Orientation = Orientation.Horizontal, Children = { image, label } };
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public ImageSource Image
        {
            get => (ImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        /// <summary>
        /// Path of the image, such as "/Pelnolia.Icons;component/Basic/OK_16.png".
        /// </summary>
        public string ImageSource
        {
            get => (string)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public double ImageWidth
        {
            get => (double)GetValue(ImageWidthProperty);
            set => SetValue(ImageWidthProperty, value);
        }

        public double ImageHeight
        {
            get => (double)GetValue(ImageHeightProperty);
            set => SetValue(ImageHeightProperty, value);
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public EVPDialogButtonTypes DialogButtonType { get; set; }

        /// <summary>
        /// A hidden button takes no room in the tray.
        /// </summary>
        bool IVPDialogButton.IsVisible
        {
            get => Visibility == Visibility.Visible;
            set => Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Drops the command, so the button no longer holds the dialog that created it.
        /// </summary>
        public void Dispose()
        {
            // Dispose only drops the command; the button stays usable as a control.
            Command = null;
        }

        /// <summary>
        /// An image that cannot be loaded, for example because its assembly is missing, leaves the
        /// button without image.
        /// </summary>
        private static void OnDpImageSourceChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and registered only on this type, so the check only guards
            // against other targets.
            if (!(target is CVPDialogButton button))
                return;

            var path = e.NewValue as string;
            // A null or empty path clears the image instead of trying to load it.
            if (string.IsNullOrEmpty(path))
            {
                button.Image = null;
                return;
            }

            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                // Accepts relative paths as well as absolute URIs; a malformed string throws here
                // and ends in the catch below.
                image.UriSource = new Uri(path, UriKind.RelativeOrAbsolute);
                image.EndInit();
                button.Image = image;
            }
            catch (Exception)
            {
                button.Image = null;
            }
        }
    }
}
