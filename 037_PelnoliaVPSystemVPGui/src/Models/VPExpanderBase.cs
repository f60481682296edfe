/*
 * A ContentControl that exposes expander state as dependency properties: header and body content,
 * colours, toggle caption and image, and border settings, for a template to render. Three change
 * callbacks pass new values to instance methods. A caption change writes text into a header Label,
 * which is created on demand. An expansion change swaps the toggle caption between "+" and "-"
 * when no toggle image is set. A radius change derives the inner radius and its offset. The
 * OnExpanderAction command flips IsExpanded, and the constructor assigns defaults through the
 * setters, so the callbacks already run during construction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.VPSystem.VPGui.Models
{
    /* Dieses Control verhält sich wie ein regulärer Expander mit Property's für 
     * HeaderContent & ExpanderContent. 
     */
    public class VPExpanderBase : ContentControl
    {
        #region Fields

        /// <summary>
        /// Created on first read of OnExpanderAction and cached, so every binding gets the same
        /// command instance.
        /// </summary>
        VPDelegateCommand _expanderAction;

        //Templated content
        public static readonly DependencyProperty HeaderContentProperty =
            DependencyProperty.Register(
                "HeaderContent",
                typeof (Control),
                typeof (VPExpanderBase),
                new UIPropertyMetadata(null));
        /// <summary>
        /// Typed as any Control, but OnHeaderCaptionChanged only writes captions into a Label or
        /// TextBox. Any other control keeps its own content.
        /// </summary>
        public Control HeaderContent
        {
            get { return (Control) GetValue(HeaderContentProperty); }
            set { SetValue(HeaderContentProperty, value); }
        }

        public static readonly DependencyProperty ExpanderContentProperty =
            DependencyProperty.Register(
                "ExpanderContent",
                typeof (Control),
                typeof (VPExpanderBase),
                new UIPropertyMetadata(null));
        public Control ExpanderContent
        {
            get { return (Control) GetValue(ExpanderContentProperty); }
            set { SetValue(ExpanderContentProperty, value); }
        }

        /// <summary>
        /// WPF runs the callback only when the value actually changes. Setting false while already
        /// collapsed does not touch ToggleCaption.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register(
                "IsExpanded",
                typeof(bool),
                typeof (VPExpanderBase),
                new FrameworkPropertyMetadata(
                    false,
                    new PropertyChangedCallback(OnDpExpanderStatusChanged)));
        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }
        private static void OnDpExpanderStatusChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var vpObject = target as VPExpanderBase;
            if (vpObject == null) return;

            vpObject.OnToggleCaptionChanged(Convert.ToBoolean(e.NewValue));
        }

        public static readonly DependencyProperty HoverColorProperty =
            DependencyProperty.Register(
                "HoverColor",
                typeof(Color),
                typeof(VPExpanderBase),
                new UIPropertyMetadata(default(Color)));
        public Color HoverColor
        {
            get { return (Color) GetValue(HoverColorProperty); }
            set { SetValue(HoverColorProperty, value); }
        }

        public static readonly DependencyProperty NormalColorProperty =
            DependencyProperty.Register(
                "NormalColor",
                typeof(Color),
                typeof(VPExpanderBase),
                new UIPropertyMetadata(default(Color)));
        public Color NormalColor
        {
            get { return (Color)GetValue(NormalColorProperty); }
            set { SetValue(NormalColorProperty, value); }
        }

        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register(
                "SelectedColor",
                typeof(Color),
                typeof(VPExpanderBase),
                new UIPropertyMetadata(default(Color)));
        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        /// <summary>
        /// Defaults to "", so the constructor's first assignment is a real change and fires the
        /// callback. That call creates the Label header.
        /// </summary>
        public static readonly DependencyProperty ExpanderCaptionProperty = 
            DependencyProperty.Register(
                "ExpanderCaption",
                typeof(string),
                typeof(VPExpanderBase),
                new FrameworkPropertyMetadata(
                    "",
                    new PropertyChangedCallback(OnDpExpanderCaptionChanged)));
        public string ExpanderCaption
        {
            get { return (string)GetValue(ExpanderCaptionProperty); }
            set { SetValue(ExpanderCaptionProperty, value); }
        }
        private static void OnDpExpanderCaptionChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var vpObject = target as VPExpanderBase;
            if (vpObject == null) return;

            vpObject.OnHeaderCaptionChanged(Convert.ToString(e.NewValue));
        }
        
        //Toggle Button Item properties
        public static readonly DependencyProperty ToggleImageSourceProperty =
            DependencyProperty.Register(
                "ToggleImageSource",
                typeof (string),
                typeof (VPExpanderBase),
                new UIPropertyMetadata(null));
        public string ToggleImageSource
        {
            get { return (string)GetValue(ToggleImageSourceProperty); }
            set { SetValue(ToggleImageSourceProperty, value); }
        }

        /// <summary>
        /// "+" matches the collapsed default of IsExpanded.
        /// </summary>
        public static readonly DependencyProperty ToggleCaptionProperty = 
            DependencyProperty.Register(
                "ToggleCaption",
                typeof(string),
                typeof(VPExpanderBase),
                new UIPropertyMetadata("+"));
        public string ToggleCaption
        {
            get { return (string)GetValue(ToggleCaptionProperty); }
            set { SetValue(ToggleCaptionProperty, value); }
        }

        /// <summary>
        /// Because the constructor assigns the same 15 as the default, the callback does not fire
        /// then. ToggleInnerRadius and its offset keep their registered defaults of 10 and 5, which
        /// equal 15 - 5 and 10 / 2.
        /// </summary>
        public static readonly DependencyProperty ToggleRadiusProperty = 
            DependencyProperty.Register(
                "ToggleRadius",
                typeof(double),
                typeof(VPExpanderBase),
                new FrameworkPropertyMetadata(
                    15.0d, 
                    new PropertyChangedCallback(OnDpToggleRadiusChanged)));
        public double ToggleRadius
        {
            get { return (double)GetValue(ToggleRadiusProperty); }
            set { SetValue(ToggleRadiusProperty, value); }
        }
        private static void OnDpToggleRadiusChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var vpObject = target as VPExpanderBase;
            if (vpObject == null) return;

            vpObject.OnToggleRadiusChanged(Convert.ToDouble(e.NewValue));
        }

        public static readonly DependencyProperty ToggleInnerRadiusProperty =
            DependencyProperty.Register(
                "ToggleInnerRadius",
                typeof(double),
                typeof(VPExpanderBase),
                new UIPropertyMetadata(
                    10.0d));
        /// <summary>
        /// The private setter means only OnToggleRadiusChanged changes this value from code.
        /// </summary>
        public double ToggleInnerRadius
        {
            get { return (double)GetValue(ToggleInnerRadiusProperty); }
            private set { SetValue(ToggleInnerRadiusProperty, value); }
        }

        public static readonly DependencyProperty ToggleInnerRadiusOffsetProperty =
            DependencyProperty.Register(
                "ToggleInnerRadiusOffset",
                typeof(double),
                typeof(VPExpanderBase),
                new UIPropertyMetadata(
                    5.0d));
        public double ToggleInnerRadiusOffset
        {
            get { return (double)GetValue(ToggleInnerRadiusOffsetProperty); }
            private set { SetValue(ToggleInnerRadiusOffsetProperty, value); }
        }

        //Expander Border properties
        public static readonly DependencyProperty ExpanderBorderThicknessProperty =
            DependencyProperty.Register(
                "BorderThickness",
                typeof(Thickness),
                typeof(VPExpanderBase),
                new UIPropertyMetadata(new Thickness(0.3, 0.3, 0.3, 1)));
        /// <summary>
        /// The default draws a heavier bottom edge: 0.3 on the left, top and right, and 1 at the
        /// bottom.
        /// </summary>
        public Thickness ExpanderBorderThickness
        {
            get { return (Thickness)GetValue(ExpanderBorderThicknessProperty); }
            set { SetValue(ExpanderBorderThicknessProperty, value); }
        }

        public static readonly DependencyProperty ExpanderBorderBrushProperty =
            DependencyProperty.Register(
                "ExpanderBorderBrush",
                typeof(Brush),
                typeof(VPExpanderBase),
                new UIPropertyMetadata(Brushes.Black));
        public Brush ExpanderBorderBrush
        {
            get { return (Brush)GetValue(ExpanderBorderBrushProperty); }
            set { SetValue(ExpanderBorderBrushProperty, value); }
        }

        public static readonly DependencyProperty ExpanderBorderCornerRadiusProperty =
            DependencyProperty.Register(
                "ExpanderBorderCornerRadius",
                typeof(CornerRadius),
                typeof(VPExpanderBase),
                new UIPropertyMetadata(new CornerRadius(0.0)));
        public CornerRadius ExpanderBorderCornerRadius
        {
            get { return (CornerRadius)GetValue(ExpanderBorderCornerRadiusProperty); }
            set { SetValue(ExpanderBorderCornerRadiusProperty, value); }
        }

        #endregion

        #region ctor

        public VPExpanderBase()
        {
            Initialize();
        }

        /// <summary>
        /// Each assignment goes through the dependency property setters. The ExpanderCaption change
        /// builds the Label header here, while the ToggleRadius assignment fires nothing because it
        /// equals the default.
        /// </summary>
        void Initialize()
        {
            ExpanderCaption = "Click to expand me";
            ToggleRadius = 15.0d;
            // Because an image source is set, OnToggleCaptionChanged leaves ToggleCaption alone.
            // The "+"/"-" text only switches after ToggleImageSource is cleared to null or "".
            ToggleImageSource = @"/Pelnolia.Icons;component/Basic/Down_16.png";
            // Opaque colours given as ARGB byte components; all three can be overridden after
            // construction.
            HoverColor = new Color { A = 255, R = 186, G = 186, B = 41 };
            NormalColor = new Color { A = 255, R = 245, G = 245, B = 63 };
            SelectedColor = new Color { A = 255, R = 209, G = 235, B = 100 };
        }

        #endregion

        public ICommand OnExpanderAction
        {
            get
            {
                return _expanderAction ?? (_expanderAction = new VPDelegateCommand(CanExecute, Execute));
            }
        }

        /// <summary>
        /// Always true, so the command is never disabled.
        /// </summary>
        public bool CanExecute(object obj)
        {
            return true;
        }

        /// <summary>
        /// A null parameter counts as "left", so a plain command invocation toggles. Any parameter
        /// whose ToString() is "left" or "right" toggles. Anything else, such as "up", does
        /// nothing.
        /// </summary>
        public void Execute(object parameter)
        {
            var direction = "left";

            if (parameter != null)
                direction = parameter.ToString();
           
            if(direction == "left" || direction == "right")
                IsExpanded = !IsExpanded;
        }

        #region Viewmodel-dependend behaviour logic

        /// <summary>
        /// Null or empty captions return early. Clearing ExpanderCaption therefore leaves the old
        /// header text showing.
        /// </summary>
        void OnHeaderCaptionChanged(string caption)
        {
            if (string.IsNullOrEmpty(caption)) return;

            // A Label is built only when no header exists. If HeaderContent is later replaced, the
            // current caption is not copied into the new control until ExpanderCaption changes
            // again.
            if(HeaderContent == null)
            {
                HeaderContent = new Label
                {
                    Visibility = Visibility.Visible,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0, 0, 0, 0),
                    FontWeight = FontWeights.Normal,
                    Background = Brushes.Transparent,
                    Foreground = Brushes.Black,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Stretch
                };
            }

            // A Label takes the caption as Content and a TextBox as Text.
            if (HeaderContent is Label)
                ((Label)HeaderContent).Content = caption;

            else if (HeaderContent is TextBox)
                ((TextBox)HeaderContent).Text = caption;

            else return;
        }

        /// <summary>
        /// Consulted on each IsExpanded change. Expanded gives "-" and collapsed gives "+", but
        /// only while ToggleImageSource is null or empty.
        /// </summary>
        void OnToggleCaptionChanged(bool isExpanded)
        {
            if(string.IsNullOrEmpty(ToggleImageSource))
                ToggleCaption = isExpanded ? "-" : "+";
        }

        void OnToggleRadiusChanged(double radius)
        {
            // The value is not clamped. Radius 20 gives an inner radius of 15 and an offset of
            // 7.5, while radius 4 gives -1 and -0.5.
            ToggleInnerRadius = radius - 5.0d;
            ToggleInnerRadiusOffset = ToggleInnerRadius / 2;
        }
        #endregion
    }
}
