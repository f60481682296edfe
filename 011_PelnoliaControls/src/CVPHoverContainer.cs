using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System;
using System.Windows.Input;
using System.Collections.Generic;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.Controls.Implementations;
using System.ComponentModel;

namespace Pelnolia.Controls
{
    /// <summary>
    /// Hover container with a caption header, an expandable content area, an active state and a
    /// tray of activity buttons. Its colour brushes are written into the instance's own Resources
    /// under fixed keys, and its style comes from the application resource looked up in Initialize.
    /// </summary>
    public class CVPHoverContainer : ContentControl
    {
        #region Fields

        /// <summary>
        /// Identifiziert das <see cref="P:HeaderContent"/>Dependency Property.
        /// </summary>
        /// <returns>Das <see cref="P:HeaderContent"/> Dependency Property.</returns>
        public static readonly DependencyProperty HeaderContentProperty = DependencyProperty.Register("HeaderContent", typeof(FrameworkElement), typeof(CVPHoverContainer), new UIPropertyMetadata(null, null));
  
        /// <summary>
        /// Identifiziert das <see cref="P:HeaderMinHeight"/>Dependency Property.
        /// </summary>
        /// <returns>Das <see cref="P:HeaderMinHeight"/> Dependency Property.</returns>
        public static readonly DependencyProperty HeaderMinHeightProperty = DependencyProperty.Register("HeaderMinHeight", typeof(double), typeof(CVPHoverContainer), new UIPropertyMetadata(20.0D, null));
  

        /// <summary>
        /// Identifiziert das <see cref="P:ExpanderContent"/>Dependency Property.
        /// </summary>
        /// <returns>Das <see cref="P:ExpanderContent"/> Dependency Property.</returns>
        public static readonly DependencyProperty ExpanderContentProperty = DependencyProperty.Register("ExpanderContent", typeof(FrameworkElement), typeof(CVPHoverContainer), new UIPropertyMetadata(null));

        /// <summary>
        /// Identifiziert das <see cref="P:ExpanderContentTemplate"/>Dependency Property.
        /// </summary>
        /// <returns>Das <see cref="P:ExpanderContentTemplate"/> Dependency Property.</returns>
        public static readonly DependencyProperty ExpanderContentTemplateProperty = DependencyProperty.Register("ExpanderContentTemplate", typeof(DataTemplate), typeof(CVPHoverContainer), new UIPropertyMetadata(null));

        /// <summary>
        /// Identifiziert das <see cref="P:ExpanderContentVerticalAlignment"/>Dependency Property.
        /// </summary>
        /// <returns>Das <see cref="P:ExpanderContentVerticalAlignment"/> Dependency Property.</returns>
        public static readonly DependencyProperty ExpanderContentVerticalAlignmentProperty = DependencyProperty.Register("ExpanderContentVerticalAlignment", typeof(VerticalAlignment), typeof(CVPHoverContainer), new UIPropertyMetadata(VerticalAlignment.Top));

        /// <summary>
        /// Identifiziert das <see cref="P:ExpanderContentHorizontalAlignment"/>Dependency Property.
        /// </summary>
        /// <returns>Das <see cref="P:ExpanderContentHorizontalAlignment"/> Dependency Property.</returns>
        public static readonly DependencyProperty ExpanderContentHorizontalAlignmentProperty = DependencyProperty.Register("ExpanderContentHorizontalAlignment", typeof(HorizontalAlignment), typeof(CVPHoverContainer), new UIPropertyMetadata(HorizontalAlignment.Stretch));

        /// <summary>
        /// Identifiziert das <see cref="P:IsExpanded"/>Dependency Property.
        /// </summary>
        /// <returns>Das <see cref="P:IsExpanded"/> Dependency Property.</returns>
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(CVPHoverContainer), new FrameworkPropertyMetadata(false, OnDpExpanderStatusChanged));

        /// <summary>
        /// Identifiziert das <see cref="P:IsExpandable"/>Dependency Property.
        /// </summary>
        /// <returns>Das <see cref="P:IsExpandable"/> Dependency Property.</returns>
        public static readonly DependencyProperty IsExpandableProperty = DependencyProperty.Register("IsExpandable", typeof(bool), typeof(CVPHoverContainer), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Identifiziert das <see cref="P:IsActive"/>Dependency Property.
        /// </summary>
        /// <returns>Das <see cref="P:IsActive"/> Dependency Property.</returns>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(CVPHoverContainer), new FrameworkPropertyMetadata(false, OnDpActiveStatusChanged));
  
        /// <summary>
        /// No metadata is given, so the default is null and no change callback runs. The command is
        /// read only when IsActive turns true.
        /// </summary>
        public static readonly DependencyProperty ActiveChangedCommandProperty = DependencyProperty.Register("ActiveChangedCommand", typeof(VPDelegateCommand<bool>), typeof(CVPHoverContainer));

        /// <summary>
        /// Identifiziert das <see cref="P:NormalColor"/>Dependency Property.
        /// </summary>
        /// <returns>Das <see cref="P:NormalColor"/> Dependency Property.</returns>
        public static readonly DependencyProperty NormalColorProperty = DependencyProperty.Register("NormalColor", typeof(Color), typeof(CVPHoverContainer), new UIPropertyMetadata(Colors.Transparent, OnDpNormalColorChanged));

        /// <summary>
        /// Identifiziert das <see cref="P:ExpanderCaption"/> Dependency Property.
        /// </summary>
        public static readonly DependencyProperty ExpanderCaptionProperty = DependencyProperty.Register("ExpanderCaption", typeof(string), typeof(CVPHoverContainer), new FrameworkPropertyMetadata("", OnDpExpanderCaptionChanged));

        /// <summary>
        /// Stored as a path string rather than an ImageSource. The default refers to an image
        /// inside the Pelnolia.Icons assembly.
        /// </summary>
        public static readonly DependencyProperty ExpandedImageSourceProperty = DependencyProperty.Register("ExpandedImageSource", typeof(string), typeof(CVPHoverContainer), new UIPropertyMetadata("/Pelnolia.Icons;component/Basic/ExpanderMinus_16.png"));

        /// <summary>
        /// Collapsed counterpart of ExpandedImageSource, kept in the same string form.
        /// </summary>
        public static readonly DependencyProperty CollapsedImageSourceProperty = DependencyProperty.Register("CollapsedImageSource", typeof(string), typeof(CVPHoverContainer), new UIPropertyMetadata("/Pelnolia.Icons;component/Basic/ExpanderPlus_16.png"));

        /// <summary>
        /// Identifiziert das <see cref="P:ExpanderBorderThickness"/>Dependency Property.
        /// </summary>
        /// <returns>Das <see cref="P:ExpanderBorderThickness"/> Dependency Property.</returns>
        public static readonly DependencyProperty ExpanderBorderThicknessProperty = DependencyProperty.Register("ExpanderBorderThickness", typeof(Thickness), typeof(CVPHoverContainer), new UIPropertyMetadata(new Thickness(0)));

        /// <summary>
        /// Identifiziert das <see cref="P:ExpanderBorderBrush"/>Dependency Property.
        /// </summary>
        /// <returns>Das <see cref="P:ExpanderBorderBrush"/> Dependency Property.</returns>
        public static readonly DependencyProperty ExpanderBorderBrushProperty = DependencyProperty.Register("ExpanderBorderBrush", typeof(Brush), typeof(CVPHoverContainer), new UIPropertyMetadata(Brushes.Black));

        /// <summary>
        /// Identifiziert das <see cref="P:ExpanderBorderCornerRadius"/>Dependency Property.
        /// </summary>
        /// <returns>Das <see cref="P:ExpanderBorderCornerRadius"/> Dependency Property.</returns>
        public static readonly DependencyProperty ExpanderBorderCornerRadiusProperty = DependencyProperty.Register("ExpanderBorderCornerRadius", typeof(CornerRadius), typeof(CVPHoverContainer), new UIPropertyMetadata(new CornerRadius(0)));

        /// <summary>
        /// Identifiziert das <see cref="P:ActivityContainer"/>Dependency Property.
        /// </summary>
        /// <returns>Das <see cref="P:ActivityContainer"/> Dependency Property.</returns>
        public static readonly DependencyProperty ActivityContainerProperty = DependencyProperty.Register("ActivityContainer", typeof(CVPHoverButtonTray), typeof(CVPHoverContainer), new UIPropertyMetadata(null, null));

        /// <summary>
        /// Identifiziert das <see cref="P:Activities"/>Dependency Property.
        /// </summary>
        /// <returns>Das <see cref="P:Activities"/> Dependency Property.</returns>
        public static readonly DependencyProperty ActivitiesProperty = DependencyProperty.Register("Activities", typeof(List<CVPHoverButton>), typeof(CVPHoverContainer), new UIPropertyMetadata(null, OnDpContainerChanged));
  
        /// <summary>
        /// Identifiziert das <see cref="P:HoverAction"/> Dependency Property.
        /// </summary>
        /// <returns>Das <see cref="P:HoverAction"/> Dependency Property.</returns>
        public static readonly DependencyProperty HoverActionProperty = DependencyProperty.Register("HoverAction", typeof(ICommand), typeof(CVPHoverContainer));

        /// <summary>
        /// Identifiziert das <see cref="P:BringIntoViewCommand"/>Dependency Property.
        /// </summary>
        /// <returns>Das <see cref="P:BringIntoViewCommand"/> Dependency Property.</returns>
        public static readonly DependencyProperty BringIntoViewCommandProperty = DependencyProperty.Register("BringIntoViewCommand", typeof(ICommand), typeof(CVPHoverContainer));

        #endregion

        #region Constants

        /// <summary>
        /// Der Style für den Content-Presenter der später gezeichnet wird.
        /// </summary>
        const string StyleKey = "PELNOLIA_StandardHoverContentTray";

        /// <summary>
        /// Farbe der Statusleiste für den Container (Ebene 1).
        /// </summary>
        const string NormalColorResource = "#normal_color";

        #endregion

        #region Properties

        /// <summary>
        /// Initialisiert oder setzt den Content für den Header
        /// </summary>
        public FrameworkElement HeaderContent
        {
            get
            {
                return (FrameworkElement)this.GetValue(HeaderContentProperty);
            }
            set
            {
                this.SetValue(HeaderContentProperty, value);
            }
        }

        /// <summary>
        /// Initialisiert oder setzt die min Höhe des Headers
        /// </summary>
        public double HeaderMinHeight
        {
            get
            {
                return (double)this.GetValue(HeaderMinHeightProperty);
            }
            set
            {
                this.SetValue(HeaderMinHeightProperty, value);
            }
        }
        /// <summary>
        /// Initialisiert oder setzt den Inhalt des Aufklappers
        /// </summary>
        public FrameworkElement ExpanderContent
        {
            get
            {
                return (FrameworkElement)this.GetValue(ExpanderContentProperty);
            }
            set
            {
                this.SetValue(ExpanderContentProperty, value);
            }
        }

        /// <summary>
        /// Initialisiert oder setzt den Inhalt des Aufklappers
        /// </summary>
        public DataTemplate ExpanderContentTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(ExpanderContentTemplateProperty);
            }
            set
            {
                this.SetValue(ExpanderContentTemplateProperty, value);
            }
        }

        /// <summary>
        /// Initialisiert oder setzt die vertikale Ausrichtung des Aufklappers
        /// </summary>
        public VerticalAlignment ExpanderContentVerticalAlignment
        {
            get
            {
                return (VerticalAlignment)this.GetValue(ExpanderContentVerticalAlignmentProperty);
            }
            set
            {
                this.SetValue(ExpanderContentVerticalAlignmentProperty, value);
            }
        }
        /// <summary>
        /// Initialisiert oder setzt die horizontale Ausrichtung des Aufklappers
        /// </summary>
        public HorizontalAlignment ExpanderContentHorizontalAlignment
        {
            get
            {
                return (HorizontalAlignment)this.GetValue(ExpanderContentHorizontalAlignmentProperty);
            }
            set
            {
                this.SetValue(ExpanderContentHorizontalAlignmentProperty, value);
            }
        }

        /// <summary>
        /// Initialisiert oder setzt den Status des Aufklappers.
        /// </summary>
        /// <seealso>
        ///     <cref>P:Pelnolia.CVPHoverContainer.IsExpandable</cref>
        /// </seealso>
        public bool IsExpanded
        {
            get
            {
                return (bool)this.GetValue(IsExpandedProperty);
            }
            set
            {
                this.SetValue(IsExpandedProperty, value);
            }
        }
        private static void OnDpExpanderStatusChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {


        }

        /// <summary>
        /// Initialisiert oder setzt den Expander Status.
        /// Default ist true => jeder Container ist aufklappbar und zeigt den Inhalt
        /// </summary>
        public bool IsExpandable
        {
            get
            {
                return (bool)this.GetValue(IsExpandableProperty);
            }
            set
            {
                this.SetValue(IsExpandableProperty, value);
            }
        }

        /// <summary>
        /// Initialisiert oder setzt den Aktiv-Status.
        /// Ist der Status geändert wird der definierte Befehl ausgeführt.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return (bool)this.GetValue(IsActiveProperty);
            }
            set
            {
                this.SetValue(IsActiveProperty, value);
            }
        }
        /// <summary>
        /// Runs the command only on a change to true, passing true. Becoming inactive runs nothing.
        /// The callback fires only when the value really changes, so setting IsActive to true while
        /// it is already true does not run the command again.
        /// </summary>
        private static void OnDpActiveStatusChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            CVPHoverContainer container = target as CVPHoverContainer;
            if (container == null)
            {
                return;
            }

            if (container.ActiveChangedCommand != null && (bool)e.NewValue)
            {
                container.ActiveChangedCommand.Execute(true);
            }
        }

        public VPDelegateCommand<bool> ActiveChangedCommand
        {
            get
            {
                return (VPDelegateCommand<bool>)this.GetValue(ActiveChangedCommandProperty);
            }
            set
            {
                this.SetValue(ActiveChangedCommandProperty, value);
            }
        }

        /// <summary>
        /// Zeichenfarbe für den Aktiv-Status (Ebene 1)
        /// </summary>
        public Color NormalColor
        {
            get
            {
                return (Color)this.GetValue(NormalColorProperty);
            }
            set
            {
                this.SetValue(NormalColorProperty, value);
            }
        }
        private static void OnDpNormalColorChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            CVPHoverContainer container = target as CVPHoverContainer;
            if (container == null)
            {
                return;
            }

            // Horizontal gradient, since both points share y = 0.5. It runs from NormalColor at
            // the left edge to white at the right edge.
            LinearGradientBrush normalBrush = new LinearGradientBrush() { StartPoint = new Point(0.0, 0.5), EndPoint = new Point(1.0, 0.5) };
            normalBrush.GradientStops.Add(new GradientStop((Color)e.NewValue, 0.0));
            normalBrush.GradientStops.Add(new GradientStop(Colors.White, 1.0));

            // Stored under NormalColorResource in this instance's own resources, so it reaches
            // only this container and its children.
            container.SetColor(normalBrush, NormalColorResource);
        }

        /// <summary>
        /// Initialisiert oder setzt den Übertitel
        /// </summary>
        public string ExpanderCaption
        {
            get
            {
                return (string)this.GetValue(ExpanderCaptionProperty);
            }
            set
            {
                this.SetValue(ExpanderCaptionProperty, value);
            }
        }
        private static void OnDpExpanderCaptionChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            CVPHoverContainer container = target as CVPHoverContainer;
            if (container == null)
            {
                return;
            }

            // Convert.ToString turns a null caption into an empty string, which
            // OnHeaderCaptionChanged ignores.
            container.OnHeaderCaptionChanged(Convert.ToString(e.NewValue));
        }

        public string ExpandedImageSource
        {
            get
            {
                return (string)this.GetValue(ExpandedImageSourceProperty);
            }
            set
            {
                this.SetValue(ExpandedImageSourceProperty, value);
            }
        }

        public string CollapsedImageSource
        {
            get
            {
                return (string)this.GetValue(CollapsedImageSourceProperty);
            }
            set
            {
                this.SetValue(CollapsedImageSourceProperty, value);
            }
        }

        /// <summary>
        /// Initialisiert oder setzt die Border-Breite
        /// </summary>
        public Thickness ExpanderBorderThickness
        {
            get
            {
                return (Thickness)this.GetValue(ExpanderBorderThicknessProperty);
            }
            set
            {
                this.SetValue(ExpanderBorderThicknessProperty, value);
            }
        }

        /// <summary>
        /// Initialisiert oder setzt den BorderBrush
        /// </summary>
        public Brush ExpanderBorderBrush
        {
            get
            {
                return (Brush)this.GetValue(ExpanderBorderBrushProperty);
            }
            set
            {
                this.SetValue(ExpanderBorderBrushProperty, value);
            }
        }

        /// <summary>
        /// Initialisiert oder setzt den CornerRadius
        /// </summary>
        public CornerRadius ExpanderBorderCornerRadius
        {
            get
            {
                return (CornerRadius)this.GetValue(ExpanderBorderCornerRadiusProperty);
            }
            set
            {
                this.SetValue(ExpanderBorderCornerRadiusProperty, value);
            }
        }

        /// <summary>
        /// Container der Activity-Buttons
        /// </summary>
        public CVPHoverButtonTray ActivityContainer
        {
            get
            {
                return (CVPHoverButtonTray)this.GetValue(ActivityContainerProperty);
            }
            set
            {
                this.SetValue(ActivityContainerProperty, value);
            }
        }

        /// <summary>
        /// Liste der Activity-Buttons
        /// </summary>
        public List<CVPHoverButton> Activities
        {
            get
            {
                return (List<CVPHoverButton>)this.GetValue(ActivitiesProperty);
            }
            set
            {
                this.SetValue(ActivitiesProperty, value);
            }
        }

        /// <summary>
        /// Adding buttons to the same List instance does not reach this callback. Only assigning a
        /// different list does, because the property value itself is unchanged.
        /// </summary>
        private static void OnDpContainerChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            CVPHoverContainer container = target as CVPHoverContainer;
            if (container == null)
            {
                return;
            }

            container.InitializeActivities();

            // Visibility follows the new list, and a null or empty list collapses the tray.
            // InitializeActivities returns early on null, so the previous buttons stay in the tray
            // and are only hidden.
            List<CVPHoverButton> buttons = e.NewValue as List<CVPHoverButton>;
            if (buttons != null && buttons.Count > 0)
            {
                container.ActivityContainer.Visibility = Visibility.Visible;
            }
            else
            {
                container.ActivityContainer.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// execute, if the top level shell is clicked 
        /// </summary>
        public ICommand HoverAction
        {
            get
            {
                return (ICommand)this.GetValue(HoverActionProperty);
            }
            set
            {
                this.SetValue(HoverActionProperty, value);
            }
        }

        public ICommand BringIntoViewCommand
        {
            get
            {
                return (ICommand)this.GetValue(BringIntoViewCommandProperty);
            }
            set
            {
                this.SetValue(BringIntoViewCommandProperty, value);
            }
        }

        #endregion

        public CVPHoverContainer()
            : base()
        {
            Initialize();
        }

        /// <summary>
        /// Order matters here. The tray must exist before Activities is assigned, because the
        /// Activities callback uses it without a null check. _worker must exist before
        /// InitializeActivities runs from that callback or from Loaded.
        /// </summary>
        private void Initialize()
        {
            // Both values equal the registered defaults, so no change callbacks fire for them
            // here.
            IsActive = false;
            ExpanderCaption = "";

            // This differs from the Transparent default, so OnDpNormalColorChanged runs here and
            // the gradient resource exists from construction on.
            NormalColor = new Color() { A = 255, R = 245, G = 245, B = 63 };

            ActivityContainer = new CVPHoverButtonTray() { MinHeight = 25.0 };
            // Replaces the registered default of 20 for every instance. ClearValue would bring
            // back 20.
            HeaderMinHeight = 22.0D;

            // style laden
            if(Application.Current != null)
            {
				// Application.Current is null when no WPF Application object exists.
				// TryFindResource returns null instead of throwing when the key is missing, which
				// leaves the default style in place. The cast throws if the resource under
				// StyleKey is not a Style.
				var style = Application.Current.TryFindResource(StyleKey);
                if (style != null)
                {
					Style = (Style)style;
                }
            }

            // Both commands are always executable.
            HoverAction = new VPDelegateCommand<EVPHoverAction>(can => true, OnHoverActionExecuted);
            BringIntoViewCommand = new VPDelegateCommand(can => true, OnBringIntoViewExecuted);

            InitializeBackgroundWorker();

            // Loaded can fire more than once, for example when the control is added to the visual
            // tree again. Each time, the tray is rebuilt from Activities.
            Loaded += (sender, args) =>
            {
                InitializeActivities();
            };
        }

        private void InitializeBackgroundWorker()
        {
            _worker = new VPBackgroundWorker();
            // The BackgroundWorker ReportProgress call in DoWork requires this flag to be true.
            _worker.Instance.WorkerReportsProgress = true;
            _worker.Instance.WorkerSupportsCancellation = true;
            _worker.DoWork += (DoWorkEventArgs obj) =>
            {
                // Reports progress only while running and not cancelled. DoWork does nothing else.
                if (_worker.Instance.IsBusy && !_worker.Instance.CancellationPending)
                {
                    _worker.Instance.ReportProgress(1);
                }
            };

            _worker.DoProcessing += (args) =>
            {
                // Clearing first keeps repeated runs from adding the same buttons twice. A null
                // Activities leaves the tray empty.
                this.ActivityContainer.Clear();
                if (this.Activities == null)
                {
                    return;
                }

                foreach (CVPHoverButton hoverButton in Activities)
                {
                    this.ActivityContainer.Add(hoverButton);
                }
            };
        }

        private VPBackgroundWorker _worker;
        
        /// <summary>
        /// Verarbeitet die HoverAction 
        /// </summary>
        /// <param name="action">Das auszuführende Ereignis</param>
        public virtual void OnHoverActionExecuted(EVPHoverAction action)
        {
            // Select and Expand set IsActive to whether ActiveChangedCommand is assigned. Without
            // a command, a hover action never makes the container active.
            switch (action)
            {
                case EVPHoverAction.Select:
                    // ActiveStatus an rufenden pasen
                    IsActive = ActiveChangedCommand != null;
                    break;
                case EVPHoverAction.Expand:
                    // Toggles only when expandable, but the active state is updated either way.
                    if (IsExpandable)
                    {
                        IsExpanded = !IsExpanded;
                    }
                    // ActiveStatus an rufenden pasen
                    IsActive = ActiveChangedCommand != null;
                    break;
                // wird nicht ausgewertet
                case EVPHoverAction.None:
                case EVPHoverAction.LeftClick:
                case EVPHoverAction.RightClick:
                    break;
            }
        }

        /// <summary>
        /// execute bring into view bubbling
        /// </summary>
        /// <param name="arg">argmuments</param>
        public virtual void OnBringIntoViewExecuted(object arg)
        {
            this.BringIntoView();
        }

        private void OnHeaderCaptionChanged(string caption)
        {
            // A null or empty caption leaves the current header text as it is.
            if (string.IsNullOrEmpty(caption))
            {
                return;
            }

            // A default header is created only when none was supplied. A supplied header is kept.
            if (HeaderContent == null)
            {
                HeaderContent = new CVPTextBlockHeaderSecondLevel()
                {
                    Visibility = Visibility.Visible,
                    Margin = new Thickness(0.0),
                    Padding = new Thickness(0.0),
                    Background = Brushes.Transparent,
                    Foreground = Brushes.Black,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Stretch
                };
            }

            // The caption is written only into a TextBlock or TextBox header. Any other header
            // element keeps its own content.
            TextBlock block = HeaderContent as TextBlock;
            if (block != null)
            {
                block.Text = caption;
                return;
            }

            TextBox box = HeaderContent as TextBox;
            if (box != null)
            {
                box.Text = caption;
                return;
            }
        }

        private void InitializeActivities()
        {
            // At most one run happens at a time. A request made while the worker is busy is
            // dropped, not queued, and a null Activities skips the run.
            if (_worker.Instance.IsBusy || this.Activities == null)
            {
                 return;
            }

            _worker.Start();
        }
        /// <summary>
        /// Ändert die gewünschte Farbe für einen Seitenbereich des Containers.
        /// </summary>
        private void SetColor(Brush brush, string resourceKey)
        {
            // ResourceDictionary.Add throws on a key already present, so a replaced brush is
            // removed first. The lookup also finds keys held by ancestors, and those entries are
            // not touched by Remove on the local dictionary.
            if(TryFindResource(resourceKey) != null)
            {
                Resources.Remove(resourceKey);
            }
            Resources.Add(resourceKey, brush);
        }
    }
}
