/*
 * A syntax editor that sizes itself to its content for short documents and switches to its own
 * scroll bars once the line count passes CachedLinesMaximum. On load it finds the vertical scroll
 * bar in the view's visual tree, applies the current line count and hooks that bar's value
 * changes, which it forwards through the dynamic event manager while the bar is visible. Unloading
 * unhooks the handler. Text changes recompute scroll-bar visibility and height limits only when
 * the line count differs. Ctrl+J and Ctrl+Alt+P run bound commands, and JumpToCodeLine moves the
 * caret and scrolls the surrounding ScrollViewer toward the target line.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Margins;
using Pelnolia.Controls.Extensions;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.Controls
{
    public class CVPSyntaxEditorControl : SyntaxEditor, VPSystem.VPTypes.Interfaces.IVPGlobalEventCacheOwner
    {
        /// <summary>
        /// Executed with the active view when Ctrl+J is released.
        /// </summary>
        public static readonly DependencyProperty MakeSymbolCommandBindingProperty = DependencyProperty.Register("MakeSymbolCommandBinding", typeof(VPDelegateCommand<IEditorView>), typeof(CVPSyntaxEditorControl));
        /// <summary>
        /// Executed with the active view when Ctrl+Alt+P is released.
        /// </summary>
        public static readonly DependencyProperty ReEvaluateParameterStructureCommandProperty = DependencyProperty.Register("ReEvaluateParameterStructureCommand", typeof(VPDelegateCommand), typeof(CVPSyntaxEditorControl));

        /// <summary>
        /// Added once to ViewMarginFactories by InitMargin after loading.
        /// </summary>
        public static readonly DependencyProperty MarginFactoryProperty =
            DependencyProperty.Register("MarginFactory", typeof(IEditorViewMarginFactory), typeof(CVPSyntaxEditorControl), new PropertyMetadata(null));

        /// <summary>
        /// Starts at 0 and is compared against each new snapshot so the layout is recomputed only
        /// when the line count changes.
        /// </summary>
        private int _lastLineCount;
        /// <summary>
        /// Guards the one-time setup in OnPrepareAwlEditor.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Holds the most recent result of IsInternalScroll.
        /// </summary>
        private bool _isInternalScroll;

        public VPDelegateCommand<IEditorView> MakeSymbolCommandBinding
        {
            get { return (VPDelegateCommand<IEditorView>)GetValue(MakeSymbolCommandBindingProperty); }
            set { SetValue(MakeSymbolCommandBindingProperty, value); }
        }

        public VPDelegateCommand ReEvaluateParameterStructureCommand
        {
            get { return (VPDelegateCommand)GetValue(ReEvaluateParameterStructureCommandProperty); }
            set { SetValue(ReEvaluateParameterStructureCommandProperty, value); }
        }

        public IEditorViewMarginFactory MarginFactory
        {
            get { return (IEditorViewMarginFactory)GetValue(MarginFactoryProperty); }
            set { SetValue(MarginFactoryProperty, value); }
        }

        /// <summary>
        /// Looked up on load and on unload; null when the view has no vertical scroll bar.
        /// </summary>
        public ScrollBar VScrollBar { get; private set; }

        public CVPSyntaxEditorControl()
        {
            this.IsOverwriteModeActive = false;
            this.VerticalAlignment = VerticalAlignment.Top;
            this.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.IsViewLineMeasureEnabled = true;
            // Both bars start hidden so the editor measures its lines and grows with its text;
            // OnDocumentTextChanged revises this.
            this.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            this.MinHeight = 150d;

            this.ActiveView.SyntaxEditor.IsCurrentLineHighlightingEnabled = true;

            this.AllowCacheAllways = true;
            // This limit also serves as the line-count threshold above which OnDocumentTextChanged
            // shows the scroll bars.
            this.CachedLinesMaximum = 1000;

            // InitMargin also runs in OnPrepareAwlEditor's finally block; its containment check
            // keeps the factory from being added twice.
            Loaded += (o, args) =>
                       {
                           OnPrepareAwlEditor(ActiveView);
                           InitMargin();
                       };
            Unloaded += (o, args) =>
                         {
                             // The scroll bar is looked up again here so the handler is removed
                             // from the bar that is currently in the tree.
                             Dispose(ActiveView);
                         };

            this.DocumentTextChanged += (o, args) =>
                                         {
                                             OnDocumentTextChanged(args.NewSnapshot);
                                         };
        }    

        /// <summary>
        /// lineNumber is 1-based and clamped, so 0 or a negative value both go to the first line.
        /// columnNumber is added to the line's start offset. A line past the end is ignored. An
        /// offset that raises ArgumentOutOfRangeException stops before any scrolling.
        /// </summary>
        public void JumpToCodeLine(int lineNumber, int columnNumber)
        {
            // The third grid row is enlarged before scrolling, so the offsets below are taken with
            // the final layout.
            SetGridSplitter();

            int line = Math.Max(0, lineNumber - 1);
            if (line < ActiveView.CurrentSnapshot.Lines.Count)
            {
                try
                {
                    ActiveView.SyntaxEditor.Caret.Offset = ActiveView.CurrentSnapshot.Lines[line].StartOffset + columnNumber;
                    ActiveView.Scroller.ScrollToCaret();
                    ActiveView.Focus();

                    // wegen der hohe des errorCodeControls muesse ich die Differenz zum "sinnvollen" scrollen nachhohlen;
                    var rasterHeight = GetRasterHeight(lineNumber, ActiveView);
                    // Adds the height of the visible lines above the target to the outer scroll.
                    ScrollToEditor(rasterHeight);
                }
                catch (ArgumentOutOfRangeException)
                {
                }
            }
        }

        private static double GetRasterHeight(int linenumber, IEditorView editorView)
        {
            try
            {
                return editorView.VisibleViewLines.TakeWhile(t => t.StartPosition.Line < linenumber - 4).Sum(t => t.Bounds.Height);
            }
            catch (Exception ex)
            {
                VPDebugProvider.Fail(ex.Message);
            }

            return 32d;
        }

        /// <summary>
        /// Ctrl+J requires Control alone, while Ctrl+Alt+P also accepts extra modifiers such as
        /// Shift. Command failures are reported rather than thrown, and base.OnKeyUp always runs.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.J && e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                {
                    if (MakeSymbolCommandBinding != null && MakeSymbolCommandBinding.CanExecute(ActiveView))
                    {
                        MakeSymbolCommandBinding.Execute(ActiveView);
                    }
                }
                else if (e.Key == Key.P && e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control) && e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Alt))
                {
                    if (ReEvaluateParameterStructureCommand != null && ReEvaluateParameterStructureCommand.CanExecute(ActiveView))
                    {
                        ReEvaluateParameterStructureCommand.Execute(ActiveView);
                    }
                }
            }
            catch (Exception ex)
            {
                VPDebugProvider.Fail(ex.Message);
            }
            finally
            {
                base.OnKeyUp(e);
            }
        }

        /// <summary>
        /// With hidden bars, the editor measures its lines and may grow from 150 with no upper
        /// limit. With visible bars, measuring is off and the height is fixed at 1600.
        /// </summary>
        private void OnIsViewLineMeasureEnabled()
        {
            this.IsViewLineMeasureEnabled = this.VerticalScrollBarVisibility == ScrollBarVisibility.Hidden;
            MinHeight = IsViewLineMeasureEnabled ? 150 : 1600;
            MaxHeight = IsViewLineMeasureEnabled ? Double.PositiveInfinity : 1600;
        }

        /// <summary>
        /// Reports whether the editor's own bar can still move in the delta's direction. A negative
        /// delta checks for room toward Maximum, any other delta for room toward Minimum. For
        /// example, delta -120 with Value 0 and Maximum 500 gives true. When the bars are hidden or
        /// no bar was found, it returns false.
        /// </summary>
        public bool IsInternalScroll(double delta)
        {
            if (VerticalScrollBarVisibility == ScrollBarVisibility.Hidden || VScrollBar == null)
            {
                return false;
            }

            _isInternalScroll = delta < 0
                                    ? VScrollBar.Value < VScrollBar.Maximum
                                    : VScrollBar.Value > VScrollBar.Minimum;

            return _isInternalScroll;
        }

        /// <summary>
        /// Because the finally block sets _isLoaded even after a failure or a null view, this setup
        /// is never retried on later loads.
        /// </summary>
        private void OnPrepareAwlEditor(IEditorView view)
        {
            try
            {
                if (!_isLoaded && view != null)
                {
                    BorderBrush = new SolidColorBrush(Colors.Transparent);

                    VScrollBar = GetVerticalScrollbar(view.VisualElement);
                    // The document may already hold text before loading, so its line count is
                    // applied here rather than waiting for an edit.
                    if (Document?.CurrentSnapshot != null)
                    {
                        OnDocumentTextChanged(Document.CurrentSnapshot);
                    }

                    if (VScrollBar != null)
                    {
                        VScrollBar.ValueChanged += OnVScrollValueChanged;
                    }

                }
            }
            catch (Exception ex)
            {
                VPDebugProvider.Fail(ex.Message);
            }
            finally
            {
                _isLoaded = true;
                InitMargin();
            }
        }

        private void Dispose(IEditorView view)
        {
            VScrollBar = GetVerticalScrollbar(view.VisualElement);

            if (VScrollBar != null)
            {
                VScrollBar.ValueChanged -= OnVScrollValueChanged;
            }
        }

        /// <summary>
        /// Forwards only while the bar is shown; the string key selects the handler in the dynamic
        /// event manager.
        /// </summary>
        private void OnVScrollValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (VerticalScrollBarVisibility == ScrollBarVisibility.Visible)
            {
                VPDynamicEventManager.Instance.InvokeHandler<RoutedEventArgs>(this, "{6154AA0C-05C3-4834-A806-2B173394BA5F}", e);
            }            
        }

        /// <summary>
        /// The containment check makes repeated calls add the factory at most once.
        /// </summary>
        private void InitMargin()
        {
            if (MarginFactory != null && !ViewMarginFactories.Contains(MarginFactory))
            {
                ViewMarginFactories.Add(MarginFactory);
            }
        }

        /// <summary>
        /// A null snapshot or an unchanged line count does nothing. For example, 1200 lines exceed
        /// 1000, so both bars become visible and the height is fixed at 1600; 1000 or fewer lines
        /// hide them again.
        /// </summary>
        protected virtual void OnDocumentTextChanged(ITextSnapshot snapshot)
        {
            if (snapshot == null)
            {
                return;
            }

            if (_lastLineCount == snapshot.Lines.Count)
            {
                return;
            }
            else
            {
                _lastLineCount = snapshot.Lines.Count;
                VerticalScrollBarVisibility = _lastLineCount > CachedLinesMaximum ? ScrollBarVisibility.Visible : ScrollBarVisibility.Hidden;
                HorizontalScrollBarVisibility = VerticalScrollBarVisibility;
                OnIsViewLineMeasureEnabled();
            }
        }

        /// <summary>
        /// Depth-first search that returns the first vertical ScrollBar found. The fallback at the
        /// end can return a horizontal bar from a subtree, which the orientation check on inner
        /// results discards. At the top level it returns the root only if the root is itself a
        /// ScrollBar.
        /// </summary>
        private static ScrollBar GetVerticalScrollbar(DependencyObject parent)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                if ((child as ScrollBar)?.Orientation == Orientation.Vertical)
                {
                    return child as ScrollBar;
                }

                ScrollBar inner = GetVerticalScrollbar(child);

                if (inner != null && inner.Orientation == Orientation.Vertical)
                {
                    return inner;
                }
            }

            return parent as ScrollBar;
        }

        #region CalculateHeight

        /// <summary>
        /// Steps down from 1 as the count grows: below 20 gives 1, 20 to 49 gives 0.9, and 350 to
        /// 399 gives 0.85. For example, 120 gives 0.875. Counts of 400 or more match no branch and
        /// return 1 again.
        /// </summary>
        public static double GetLineCountFactor(int count)
        {
            double factor = 1;

            if (count >= 20)
            {
                if (count < 50)
                {
                    factor = 0.9;
                }
                else if (count < 100)
                {
                    factor = 0.88;
                }
                else if (count < 150)
                {
                    factor = 0.875;
                }
                else if (count < 200)
                {
                    factor = 0.87;
                }
                else if (count < 250)
                {
                    factor = 0.865;
                }
                else if (count < 300)
                {
                    factor = 0.86;
                }
                else if (count < 350)
                {
                    factor = 0.855;
                }
                else if (count < 400)
                {
                    factor = 0.85;
                }
            }

            return factor;
        }
        #endregion CalculateHeight

        #region ScrollTo

        /// <summary>
        /// Walks visual parents upward and returns the nearest ScrollViewer ancestor, or null at
        /// the tree root.
        /// </summary>
        private ScrollViewer GetScrollViewer(Visual current)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(current);
            if (parent == null)
            {
                return null;
            }

            if (!(parent is ScrollViewer))
            {
                return GetScrollViewer((Visual)parent);
            }

            return (ScrollViewer)parent;
        }

        /// <summary>
        /// The editor's top relative to the viewer plus the current offset gives its absolute
        /// position, to which diff is added. For example, a top of 200, an offset of 300 and a diff
        /// of 96 scroll to 596. The position is computed inside the background action, when it
        /// runs.
        /// </summary>
        private void ScrollToEditor(double diff)
        {
            var scrollViewer = GetScrollViewer(this);

            if (scrollViewer == null)
            {
                return;
            }

            VPApplicationDispatcherContainer.BackgroundAction(() =>
            {
                System.Windows.Rect bounds = TransformToAncestor(scrollViewer)
                    .TransformBounds(new System.Windows.Rect(new System.Windows.Point(0.0, 0.0), RenderSize));

                scrollViewer.ScrollToVerticalOffset(bounds.Top + scrollViewer.VerticalOffset + diff);
            });
        }
        #endregion ScrollTo

        #region SetGridSplitterWidth

        /// <summary>
        /// Needs a grid with at least three rows around the outer ScrollViewer. The 105 it sets is
        /// a star weight relative to the other rows, not a pixel height.
        /// </summary>
        private void SetGridSplitter()
        {
            try
            {
                var scroll = GetScrollViewer(this);
                var grid = scroll?.FindParent<Grid>();

                if (grid == null)
                {
                    return;
                }

                if (grid.RowDefinitions.Count < 3)
                {
                    return;
                }

                if (grid.RowDefinitions[2].ActualHeight < 105)
                {
                    grid.RowDefinitions[2].Height = new GridLength(105, GridUnitType.Star);
                }
            }
            catch (Exception ex)
            {
                VPDebugProvider.Fail(ex.Message);
            }

        }
        #endregion SetGridSplitterWidth

        public bool IsProjectChildren => true;
    }
}
