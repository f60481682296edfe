/*
 * Content control that paints a row-and-column grid behind its content and lets a bound view model
 * take over rendering, resizing and tooltips through commands. OnRender first draws the
 * background: a WhiteSmoke strip for row 0, then, when enabled, alternating or selected fills for
 * the further rows and vertical column dividers from ColumnRaster. It then runs RenderCommand and
 * calls the base rendering only when the command leaves the argument unhandled. Mouse movement
 * turns the pointer's Y position into a row index kept in LastHoverRow, which the alternation
 * drawing uses for a hover highlight. Row height comes from RasterHeight, and the number of rows
 * from RowCount or, when that is not positive, from the rendered height.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Pelnolia.Controls.Implementations;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.Controls
{
    /// <summary>
    /// Draws custom control content.
    /// </summary>
    public class CVPCustomDrawingContent : ContentControl
    {
        /// <summary>
        /// Application resource keys, looked up once per instance in the constructor, for the hover
        /// and selection brushes.
        /// </summary>
        private const string HoverBorderBrushSolid                     = "Pelnolia.Grid.HoverBorderBrush";
        private const string HoverBackgroundBrushLinear                = "Pelnolia.Grid.HoverBackgroundBrush";
        private const string SelectedBorderBrushSolid                  = "Pelnolia.Grid.SelectedBorderBrush";
        private const string SelectedBackgroundBrushLinear             = "Pelnolia.Grid.SelectedBackgroundBrush";

        #region Dependency properties
        /// <summary>
        /// Receives the control and drawing context after the background is painted; a Handled flag
        /// set on the argument skips the base rendering.
        /// </summary>
        public static readonly DependencyProperty RenderCommandProperty          = DependencyProperty.Register("RenderCommand", typeof(VPDelegateCommand<VPCustomDrawRenderArg>), typeof(CVPCustomDrawingContent));
        /// <summary>
        /// When set, it receives size changes instead of the base OnRenderSizeChanged handling.
        /// </summary>
        public static readonly DependencyProperty RenderSizeChangedCommandProperty = DependencyProperty.Register("RenderSizeChangedCommand", typeof(VPDelegateCommand<SizeChangedInfo>), typeof(CVPCustomDrawingContent));
        public static readonly DependencyProperty KeyCommandProperty             = DependencyProperty.Register("KeyCommand", typeof(VPDelegateCommand<KeyEventArgs>), typeof(CVPCustomDrawingContent));
        public static readonly DependencyProperty TooltipCommandProperty         = DependencyProperty.Register("TooltipCommand", typeof(VPDelegateCommand<VPCustomDrawTooltipArg>), typeof(CVPCustomDrawingContent));
        public static readonly DependencyProperty ColumnRasterProperty           = DependencyProperty.Register("ColumnRaster", typeof(VPCustomDrawColumns), typeof(CVPCustomDrawingContent), new UIPropertyMetadata(null));
        /// <summary>
        /// Height of one row; every row index is a position divided by this value, so a value of
        /// zero would make that row arithmetic divide by zero.
        /// </summary>
        public static readonly DependencyProperty RasterHeightProperty           = DependencyProperty.Register("RasterHeight", typeof(double), typeof(CVPCustomDrawingContent), new UIPropertyMetadata(12.0));
        public static readonly DependencyProperty AlternateRowProperty           = DependencyProperty.Register("AlternateRow", typeof(bool), typeof(CVPCustomDrawingContent), new UIPropertyMetadata(true));
        /// <summary>
        /// Turns on the highlight of the row under the mouse and the redraws that mouse movement
        /// triggers.
        /// </summary>
        public static readonly DependencyProperty HoverRowProperty               = DependencyProperty.Register("HoverRow", typeof(bool), typeof(CVPCustomDrawingContent), new UIPropertyMetadata(false));
        public static readonly DependencyProperty AlternationColorProperty       = DependencyProperty.Register("AlternationColor", typeof(Brush), typeof(CVPCustomDrawingContent), new UIPropertyMetadata(Brushes.LightGray));
        public static readonly DependencyProperty AlternationColor2Property      = DependencyProperty.Register("AlternationColor2", typeof(Brush), typeof(CVPCustomDrawingContent), new UIPropertyMetadata(Brushes.WhiteSmoke));
        /// <summary>
        /// The default list made once in the metadata is replaced by a list of its own in each
        /// instance's constructor.
        /// </summary>
        public static readonly DependencyProperty SelectedRowsProperty           = DependencyProperty.Register("SelectedRows", typeof(System.Collections.Generic.List<int>), typeof(CVPCustomDrawingContent), new UIPropertyMetadata(new System.Collections.Generic.List<int>()));
        /// <summary>
        /// A value of 0 or less lets the drawing code derive the count from the rendered height.
        /// </summary>
        public static readonly DependencyProperty RowCountProperty               = DependencyProperty.Register("RowCount", typeof(int), typeof(CVPCustomDrawingContent), new UIPropertyMetadata(0));

        public VPDelegateCommand<VPCustomDrawRenderArg> RenderCommand
        {
            get { return (VPDelegateCommand<VPCustomDrawRenderArg>)GetValue(RenderCommandProperty); }
            set { SetValue(RenderCommandProperty, value); }
        }
        public VPDelegateCommand<SizeChangedInfo> RenderSizeChangedCommand
        {
            get { return (VPDelegateCommand<SizeChangedInfo>)GetValue(RenderSizeChangedCommandProperty); }
            set { SetValue(RenderSizeChangedCommandProperty, value); }
        }
        public VPDelegateCommand<KeyEventArgs> KeyCommand
        {
            get { return (VPDelegateCommand<KeyEventArgs>)GetValue(KeyCommandProperty); }
            set { SetValue(KeyCommandProperty, value); }
        }
        public VPDelegateCommand<VPCustomDrawTooltipArg> TooltipCommand
        {
            get { return (VPDelegateCommand<VPCustomDrawTooltipArg>)GetValue(TooltipCommandProperty); }
            set { SetValue(TooltipCommandProperty, value); }
        }
        public VPCustomDrawColumns ColumnRaster
        {
            get { return (VPCustomDrawColumns)(GetValue(ColumnRasterProperty)); }
            set
            {                
                SetValue(ColumnRasterProperty, value);
            }
        }
        public double RasterHeight
        {
            get { return (double)GetValue(RasterHeightProperty); }
            set { SetValue(RasterHeightProperty, value); }
        }
        public bool AlternateRow
        {
            get { return (bool)GetValue(AlternateRowProperty); }
            set { SetValue(AlternateRowProperty, value); }
        }
        public bool HoverRow
        {
            get { return (bool)GetValue(HoverRowProperty); }
            set { SetValue(HoverRowProperty, value); }
        }
        public Brush AlternationColor
        {
            get { return (Brush)GetValue(AlternationColorProperty); }
            set { SetValue(AlternationColorProperty, value); }
        }
        public Brush AlternationColor2
        {
            get { return (Brush)GetValue(AlternationColor2Property); }
            set { SetValue(AlternationColor2Property, value); }
        }
        public System.Collections.Generic.List<int> SelectedRows
        {
            get { return (System.Collections.Generic.List<int>)GetValue(SelectedRowsProperty); }
            set { SetValue(SelectedRowsProperty, value); }
        }
        public int RowCount
        {
            get { return (int)GetValue(RowCountProperty); }
            set { SetValue(RowCountProperty, value); }
        }
        #endregion
        /// <summary>
        /// Each is null when its resource key is missing or holds a brush of another type, because
        /// the lookup uses an as cast.
        /// </summary>
        protected readonly SolidColorBrush HoverBorderBrush;
        protected readonly LinearGradientBrush HoverBackgroundBrush;
        protected readonly SolidColorBrush SelectedBorderBrush;
        protected readonly LinearGradientBrush SelectedBackgroundBrush;
        protected System.Windows.Controls.ToolTip ToolTipInternal { get; private set; }
        protected Point MousePosition;
        protected DispatcherTimer TooltipTimer { get; set; }
        /// <summary>
        /// Row index under the mouse, or -1 after the mouse leaves; it is 0 until the first mouse
        /// move.
        /// </summary>
        protected int LastHoverRow { get; set; }



        public CVPCustomDrawingContent()
        {
            HoverBorderBrush = Application.Current.TryFindResource(HoverBorderBrushSolid) as SolidColorBrush;
            HoverBackgroundBrush = Application.Current.TryFindResource(HoverBackgroundBrushLinear) as LinearGradientBrush;
            SelectedBorderBrush = Application.Current.TryFindResource(SelectedBorderBrushSolid) as SolidColorBrush;
            SelectedBackgroundBrush = Application.Current.TryFindResource(SelectedBackgroundBrushLinear) as LinearGradientBrush;
            // SetCurrentValue gives each instance its own list, so rows selected on one control do
            // not appear on others that share the metadata default.
            SetCurrentValue(SelectedRowsProperty, new System.Collections.Generic.List<int>());
            ToolTipInternal = new System.Windows.Controls.ToolTip() { Placement = System.Windows.Controls.Primitives.PlacementMode.Top, PlacementTarget = this };

            // The tick closes the tooltip and disables the timer, so it fires once each time it is
            // enabled, three seconds later.
            TooltipTimer = new DispatcherTimer(new System.TimeSpan(0,0,3), DispatcherPriority.Background, delegate(object sender, System.EventArgs args)
            {
                ToolTipInternal.IsOpen = false;
                TooltipTimer.IsEnabled = false;
            }, Dispatcher);


            // The tooltip is attached only if TooltipCommand is already set when the control
            // loads; a command set afterwards does not attach it.
            Loaded += delegate(object sender, RoutedEventArgs args)
            {
                if (TooltipCommand != null)
                    ToolTip = ToolTipInternal;
            };
        }

        #region Rendering methods
        /// <summary>
        /// Row 0 is always the WhiteSmoke strip because DrawAlternation starts at row 1; the
        /// dividers are drawn last so they lie on top of the row fills.
        /// </summary>
        public virtual void DrawBackground(System.Windows.Media.DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.WhiteSmoke, null, 
            new Rect(0, 0, RenderSize.Width, RasterHeight));

            if (AlternateRow)
                DrawAlternation(drawingContext);

            if (ColumnRaster != null)
                DrawRaster(drawingContext);
        }
        /// <summary>
        /// The region is ignored, and the full background is redrawn.
        /// </summary>
        public virtual void DrawBackground(System.Windows.Media.DrawingContext drawingContext, Rect region)
        {
            DrawBackground(drawingContext);
        }
        /// <summary>
        /// Empty hook for derived controls; nothing in this class calls it.
        /// </summary>
        public virtual void DrawSelection(VPCustomDrawTextDrawingArg drawingArg, int row, double yOffset)
        {
        }
        #endregion

        /// <summary>
        /// Draws the raster.
        /// </summary>
        protected virtual void DrawRaster(System.Windows.Media.DrawingContext drawingContext)
        {
            // x is the running sum of column widths: widths 30, 40 and 50 give dividers at 30 and
            // 70.
            double x = 0;
            // A line goes after every column but the last, so n columns give n-1 dividers, each as
            // tall as the row count.
            for (int i = 0; i < ColumnRaster.Count - 1; i++)
            {
                x += ColumnRaster[i].Width;
                // The dividers use the selected border brush, with a new pen made for each line.
                Pen pen = new Pen(SelectedBorderBrush, 1.0) { DashStyle = DashStyles.Solid };
                drawingContext.DrawLine(pen, new Point(x, 0), new Point(x, EffectiveRowCount() * RasterHeight));
            }
        }

        /// <summary>
        /// A positive RowCount wins; otherwise the rendered height is divided by RasterHeight and
        /// truncated, so 125 / 12 gives 10 and a partly visible row is left out.
        /// </summary>
        private int EffectiveRowCount()
        {
            return RowCount > 0 ? RowCount : (int)(RenderSize.Height / RasterHeight);
        }

        /// <summary>
        /// Draws a fill on alternative lines.
        /// </summary>
        protected virtual void DrawAlternation(System.Windows.Media.DrawingContext drawingContext)
        {
            // Starting one row height down skips row 0, which DrawBackground has already filled.
            double y = RasterHeight;
            bool row = true;

            // With no row count, it is taken from the height, for example 120 / 12 gives 10; the
            // value is derived again on every render.
            int rowCount = EffectiveRowCount();

            // Row indices 1 to rowCount - 1 are drawn, so a rowCount of 10 gives nine rows.
            while (rowCount > (int)(y / RasterHeight))
            {
                // Selection takes priority over the alternating fill and adds a border.
                if (SelectedRows.Contains((int)(y / RasterHeight)))
                {
                    drawingContext.DrawRectangle(SelectedBackgroundBrush, new Pen(SelectedBorderBrush, 1.0), new Rect(0, y, RenderSize.Width, RasterHeight));
                }
                else
                {
                    // Row 1 gets AlternationColor, row 2 AlternationColor2, and so on; a selected
                    // row still flips the toggle, so the pattern does not shift around it.
                    drawingContext.DrawRectangle(row ? AlternationColor : AlternationColor2, null, new Rect(0, y, RenderSize.Width, RasterHeight));
                }

                // The hover fill is drawn last so it covers both selected and alternating rows.
                if ((int)(y / RasterHeight) == LastHoverRow && HoverRow)
                    drawingContext.DrawRectangle(HoverBackgroundBrush, new Pen(HoverBorderBrush, 1.0), new Rect(0, y, RenderSize.Width, RasterHeight));

                row = !row;
                y += RasterHeight;
            }
        }

        /// <summary>
        /// Draws a fill on alternative lines.
        /// </summary>
        protected virtual void DrawAlternation(System.Windows.Media.DrawingContext drawingContext, Rect region)
        { 
            // Unlike the overload above, this one starts at the row containing region.Top and
            // alternates AlternationColor with the control's Background.
            bool row = true;
            int currentRow = (int)(region.Top / RasterHeight);
            // Example: Top 24, Height 60 and RasterHeight 12 give currentRow 2 and renderRows 5,
            // so rows 2 to 5 are drawn, the last bound included.
            int renderRows = (int)(region.Height / RasterHeight);
            // This writes the dependency property, so from then on EffectiveRowCount and the other
            // DrawAlternation use this value instead of deriving it from the rendered height.
            if (RowCount <= 0)
                RowCount = (int)(region.Height / RasterHeight);
            while (currentRow <= renderRows)
            {
                if (SelectedRows.Contains(currentRow))
                {
                    drawingContext.DrawRectangle(SelectedBackgroundBrush, new Pen(SelectedBorderBrush, 1.0), 
                        new Rect(0, currentRow * RasterHeight, RenderSize.Width, RasterHeight));
                }
                else
                {
                    // The alternating rows here use AlternationColor and Background; this overload
                    // does not use AlternationColor2.
                    drawingContext.DrawRectangle(row ? 
                        AlternationColor : Background, null, 
                        new Rect(0, currentRow * RasterHeight, RenderSize.Width, RasterHeight));
                }
                if (currentRow == LastHoverRow && HoverRow)
                    drawingContext.DrawRectangle(HoverBackgroundBrush, new Pen(HoverBorderBrush, 1.0), 
                        new Rect(0, currentRow * RasterHeight, RenderSize.Width, RasterHeight));
                row = !row;
                currentRow++;
            }
        }

        #region Overriden events
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            // The same argument object goes to RenderCommand, so the Handled flag the command sets
            // is read back below.
            VPCustomDrawRenderArg args = new VPCustomDrawRenderArg(this, drawingContext);

            DrawBackground(drawingContext);

            if (RenderCommand != null)
                RenderCommand.Execute(args);

            if (!args.Handled)
                base.OnRender(drawingContext);
        }
        /// <summary>
        /// A bound command replaces the base handling entirely rather than adding to it.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            if (RenderSizeChangedCommand != null)
                RenderSizeChangedCommand.Execute(sizeInfo);
            else
                base.OnRenderSizeChanged(sizeInfo);
        }
        protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            // Takes keyboard focus on any mouse button press; the base handler is not called.
            Focus();
        }
        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            // -1 matches no row, so no hover highlight is drawn on the next redraw.
            LastHoverRow = -1;

            if (HoverRow)
                InvalidateVisual();
        }
        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {            
            MousePosition = e.GetPosition(this);
            // Example: Y 30 with RasterHeight 12 gives row 2.
            int row = (int)(MousePosition.Y / RasterHeight);

            // The redraw happens only when the pointer crosses into another row and HoverRow is
            // on, not on every move.
            if (row != LastHoverRow)
            {
                LastHoverRow = row;
                if (HoverRow)
                    InvalidateVisual();
            }
        }
        #endregion
    }
}
