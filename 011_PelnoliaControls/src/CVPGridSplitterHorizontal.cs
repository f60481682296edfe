/*
 * Grid splitter that resizes the rows above and below it and can collapse either of them. It works
 * on rows 0 and 2 of the grid it finds, so that grid needs at least three row definitions. Two
 * two-way properties drive it from outside: SplitterState collapses or reopens a pane, and
 * SplitterRatio sets the top row's share as a percentage, with near-zero and 100-or-more values
 * turning into pane toggles. Drags, the UpBtn and DownBtn toggles reached through SplitterAction,
 * and state changes all rewrite row heights and report a percentage through
 * ViewSplitterChangedCommand.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Pelnolia.Controls.Implementations;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.Controls
{
    public class CVPGridSplitterHorizontal : CVPGridSplitterBase
    {
        public enum EVPSplitterState
        {
            Open,   // open
            Top,    // top panel = 0
            Bottom  // bottom panel = 0
        }

        /// <summary>
        /// Its change callback rewrites row heights. Setting the state from code, a binding or the
        /// toggles below therefore also collapses or reopens panes and reports a ratio.
        /// </summary>
        public static readonly DependencyProperty SplitterStateProperty = DependencyProperty.Register(nameof(SplitterState), typeof(EVPSplitterState), typeof(CVPGridSplitterHorizontal), new FrameworkPropertyMetadata(EVPSplitterState.Open, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SplitterStatePropertyPropertyChanged));
        public static readonly DependencyProperty PullUpProperty = DependencyProperty.Register(nameof(PullUp), typeof(ICommand), typeof(CVPGridSplitterHorizontal));
        public static readonly DependencyProperty PullDownProperty = DependencyProperty.Register(nameof(PullDown), typeof(ICommand), typeof(CVPGridSplitterHorizontal));
        public static readonly DependencyProperty ViewSplitterChangedCommandProperty = DependencyProperty.Register(nameof(ViewSplitterChangedCommand), typeof(VPDelegateCommand<double>), typeof(CVPGridSplitterHorizontal), new PropertyMetadata(null));
        /// <summary>
        /// Only non-negative values are acted on, so the negative default leaves the layout alone.
        /// </summary>
        public static readonly DependencyProperty SplitterRatioProperty = DependencyProperty.Register(nameof(SplitterRatio), typeof(double), typeof(CVPGridSplitterHorizontal), new FrameworkPropertyMetadata(-999.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnChangedRatio));

        public EVPSplitterState SplitterState
        {
            get { return (EVPSplitterState) GetValue(SplitterStateProperty); }
            set { SetValue(SplitterStateProperty, value); }
        }

        public ICommand PullUp
        {
            get { return (ICommand) GetValue(PullUpProperty); }
            set { SetValue(PullUpProperty, value); }
        }

        public ICommand PullDown
        {
            get { return (ICommand) GetValue(PullDownProperty); }
            set { SetValue(PullDownProperty, value); }
        }

        public VPDelegateCommand<double> ViewSplitterChangedCommand
        {
            get { return (VPDelegateCommand<double>) GetValue(ViewSplitterChangedCommandProperty); }
            set { SetValue(ViewSplitterChangedCommandProperty, value); }
        }

        public double SplitterRatio
        {
            get { return (double) GetValue(SplitterRatioProperty); }
            set { SetValue(SplitterRatioProperty, value); }
        }

        private static void OnChangedRatio(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var grid = sender as CVPGridSplitterHorizontal;
            if (grid == null)
            {
                return;
            }

            // Ratio changes do nothing while the splitter cannot find its grid.
            Grid splitGrid = GetNextGridOrParent(grid);
            if (splitGrid == null)
            {
                return;
            }

            if (!(e.NewValue is double))
            {
                return;
            }

            // Below 0.05 runs the up-button toggle, and 100 or more runs the down-button toggle.
            // The opposite row is given a height first, so the toggle collapses the requested row.
            var temp = (double) e.NewValue;
            if (temp >= 0)
            {
                if (Math.Abs(temp) < 0.05)
                {
                    var button = VPWpfHelpers.GetChildOfType<Button>(grid);
                    if (button != null)
                    {
                        if (splitGrid.RowDefinitions[2].Height.Value <= 0)
                        {
                            splitGrid.RowDefinitions[2].Height = new GridLength(2, GridUnitType.Star);
                        }
                        // The toggle resolves its grid from the button through GetParentGrid
                        // rather than using splitGrid. It also sets SplitterState and reports 0.
                        grid.OnUpBtnMouseDown(button);
                    }
                }
                else if (temp >= 100)
                {
                    var button = VPWpfHelpers.GetChildOfType<Button>(grid);
                    if (button != null)
                    {
                        if (splitGrid.RowDefinitions[0].Height.Value <= 0)
                        {
                            splitGrid.RowDefinitions[0].Height = new GridLength(2, GridUnitType.Star);
                        }
                        grid.OnDownBtnMouseDown(button);
                    }
                }
                else
                {
                    // Setting Open first lets the state callback reopen a collapsed pane; the next
                    // two lines then overwrite both heights anyway. Example: ActualHeight 600 and
                    // ratio 25 give row 0 a fixed 150 pixels and row 2 a star share of 450. Before
                    // layout ActualHeight is 0, so row 0 gets 0 pixels.
                    grid.SplitterState = EVPSplitterState.Open;
                    var cst = splitGrid.ActualHeight * temp / 100.0;
                    splitGrid.RowDefinitions[0].Height = new GridLength(cst);
                    splitGrid.RowDefinitions[2].Height = new GridLength(splitGrid.ActualHeight - cst, GridUnitType.Star);
                }
            }
        }

        public CVPGridSplitterHorizontal()
        {
            // PreviousAndNext with Rows makes a drag resize the rows directly above and below the
            // splitter.
            ResizeBehavior = GridResizeBehavior.PreviousAndNext;
            ResizeDirection = GridResizeDirection.Rows;
            HorizontalAlignment = HorizontalAlignment.Stretch;
            DragCompleted += OnDragCompleted;

            // SplitterAction receives the clicked element and dispatches on its Name.
            SplitterAction = new VPDelegateCommand<object>(can => true, OnSplitterActionExecuted);
        }

        private void OnViewSplitterChangedCommandExecute(double ratio)
        {
            ViewSplitterChangedCommand?.Execute(ratio);
        }

        private void OnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // 50 and 50 are the fallback that reports a ratio of 50 when there is no vertical
            // change or no grid is found.
            var topRowHeight = 50.0;
            var bottomRowHeight = 50.0;

            // A downward drag may leave the bottom row no more room than row 1's height; the
            // bottom row is then collapsed to 0 pixels and the top row set to 2 star. Example: a
            // 600 grid with row 0 at 590 pixels and row 1 at 10 gives 600 - 590 = 10, which is not
            // above 10, so the bottom collapses.
            if (e.VerticalChange > 0)
            {
                var grid = GetNextGridOrParent((sender as FrameworkElement)) ?? sender as Grid;
                if (grid != null)
                {
                    if (grid.RowDefinitions[0].Height.GridUnitType == GridUnitType.Pixel)
                    {
                        if (grid.ActualHeight - grid.RowDefinitions[0].Height.Value <= grid.RowDefinitions[1].ActualHeight)
                        {
                            grid.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Pixel);
                            grid.RowDefinitions[0].Height = new GridLength(2, GridUnitType.Star);
                        }
                    }

                    topRowHeight = grid.RowDefinitions[0].ActualHeight;
                    bottomRowHeight = grid.RowDefinitions[2].ActualHeight;
                }
            }

            if (Math.Abs(e.VerticalChange) > 0)
            {
                var grid = GetNextGridOrParent((sender as FrameworkElement)) ?? sender as Grid;
                if (grid != null)
                {
                    // Any vertical move classifies the result, checking the bottom row before the
                    // top. Assigning SplitterState here runs its change callback whenever the
                    // value differs.
                    if (Math.Abs(grid.RowDefinitions[2].ActualHeight) <= 0 || grid.RowDefinitions[2].Height.Value <= 0)
                    {
                        SplitterState = EVPSplitterState.Bottom;
                        topRowHeight = double.NaN;
                        bottomRowHeight = 0.0;
                    }
                    else if (Math.Abs(grid.RowDefinitions[0].ActualHeight) <= 0)
                    {
                        SplitterState = EVPSplitterState.Top;
                        topRowHeight = 0.0;
                        bottomRowHeight = double.NaN;
                    }
                    else
                    {
                        SplitterState = EVPSplitterState.Open;
                        topRowHeight = grid.RowDefinitions[0].ActualHeight;
                        bottomRowHeight = grid.RowDefinitions[2].ActualHeight;
                    }
                }
            }

            if (double.IsNaN(topRowHeight))
            {
                OnViewSplitterChangedCommandExecute(0.0);
            }
            else if (double.IsNaN(bottomRowHeight))
            {
                OnViewSplitterChangedCommandExecute(100);
            }
            else
            {
                // Example: top 300 and bottom 100 report 300 * 100 / 400 = 75.
                OnViewSplitterChangedCommandExecute(topRowHeight * 100.0 / (topRowHeight + bottomRowHeight));
            }
        }

        private void OnSplitterActionExecuted(object source)
        {
            var element = source as FrameworkElement;
            // Elements with other names, and a null source, are ignored.
            switch(element?.Name)
            {
                case "UpBtn": OnUpBtnMouseDown(source); break;
                case "DownBtn": OnDownBtnMouseDown(source); break;
            }
        }

        /// <summary>
        /// Toggles the top pane. When the bottom row is collapsed, it restores it by copying the
        /// top row's height and reports 50. Otherwise it collapses the top row to 0 pixels, gives
        /// the bottom 2 star and reports 0.
        /// </summary>
        public void OnUpBtnMouseDown(object sender)
        {
            Grid parentGrid = GetParentGrid(sender as FrameworkElement);

            if (parentGrid != null)
            {
                if (parentGrid.RowDefinitions[2].Height.Value <= 0)
                {
                    // Copying the height means two equal star values share the space evenly; a
                    // pixel top row gives the bottom the same pixel height.
                    parentGrid.RowDefinitions[2].Height = parentGrid.RowDefinitions[0].Height;
                    SplitterState = EVPSplitterState.Open;
                    OnViewSplitterChangedCommandExecute(50.0);
                }
                else
                {
                    parentGrid.RowDefinitions[0].Height = new GridLength(0, GridUnitType.Pixel);
                    parentGrid.RowDefinitions[2].Height = new GridLength(2, GridUnitType.Star);
                    SplitterState = EVPSplitterState.Top;
                    OnViewSplitterChangedCommandExecute(0.0);
                }
            }
        }

        /// <summary>
        /// Mirror of OnUpBtnMouseDown for the bottom pane. It either restores a collapsed top row
        /// from the bottom row's height and reports 50, or collapses the bottom row and reports
        /// 100.
        /// </summary>
        public void OnDownBtnMouseDown(object sender)
        {
            // Unlike the up toggle, the sender may also be the grid itself.
            Grid parentGrid = GetParentGrid(sender as FrameworkElement) ?? sender as Grid;
            if (parentGrid != null)
            {
                if (parentGrid.RowDefinitions[0].Height.Value <= 0)
                {
                    parentGrid.RowDefinitions[0].Height = parentGrid.RowDefinitions[2].Height;
                    SplitterState = EVPSplitterState.Open;
                    OnViewSplitterChangedCommandExecute(50.0);
                }
                else
                {
                    parentGrid.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Pixel);
                    parentGrid.RowDefinitions[0].Height = new GridLength(2, GridUnitType.Star);
                    SplitterState = EVPSplitterState.Bottom;
                    OnViewSplitterChangedCommandExecute(100);
                }
            }
        }

        private static void SplitterStatePropertyPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var split = (CVPGridSplitterHorizontal) dependencyObject;

            Grid grid = GetNextGridOrParent(split);
            if (grid == null)
            {
                return;
            }

            // Top only rewrites heights while the top row still has actual height, so a pane that
            // is already collapsed is not reported again.
            if ((EVPSplitterState) dependencyPropertyChangedEventArgs.NewValue == EVPSplitterState.Top)
            {
                if (Math.Abs(grid.RowDefinitions[0].ActualHeight) > 0)
                {
                    grid.RowDefinitions[0].Height = new GridLength(0, GridUnitType.Pixel);
                    grid.RowDefinitions[2].Height = new GridLength(2, GridUnitType.Star);
                    split.OnViewSplitterChangedCommandExecute(0);
                }
            }
            else if ((EVPSplitterState) dependencyPropertyChangedEventArgs.NewValue == EVPSplitterState.Bottom)
            {
                // Bottom rewrites the heights and reports 100 unconditionally.
                grid.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Pixel);
                grid.RowDefinitions[0].Height = new GridLength(2, GridUnitType.Star);
                split.OnViewSplitterChangedCommandExecute(100);
            }
            else if ((EVPSplitterState) dependencyPropertyChangedEventArgs.NewValue == EVPSplitterState.Open)
            {
                // Open acts only when a pane is collapsed, giving both rows 2 star for an even
                // split and reporting 50. An open layout with custom heights is kept.
                if (Math.Abs(grid.RowDefinitions[0].ActualHeight) <= 0 || Math.Abs(grid.RowDefinitions[2].ActualHeight) <= 0)
                {
                    grid.RowDefinitions[0].Height = new GridLength(2, GridUnitType.Star);
                    grid.RowDefinitions[2].Height = new GridLength(2, GridUnitType.Star);
                    split.OnViewSplitterChangedCommandExecute(50);
                }
            }
        }
    }
}
