/*
 * Holds the argument objects passed to grid command, grid action and custom-draw tooltip handlers.
 * Grid commands and grid actions both carry a settable Cancel flag, which the handler writes and
 * the code raising the event can read afterwards. The generic action argument is a WPF
 * RoutedEventArgs whose Content is fixed when it is created. The tooltip argument names a cell by
 * row and column and gets its reply through Tooltip.
 */
using System;
using System.Reactive.Linq;
using System.Windows;

namespace Pelnolia.Controls.Implementations
{
    #region GridActionCommands

    public class VPGridActionCommandEventArgs
    {
        public bool Cancel { get; set; }
        public EVPGridActionCommands Action { get; set; }
        public object OriginalSource { get; set; }
        public CVPGrid Grid { get; set; }
        /// <summary>
        /// Only Grid and Action are set here, so OriginalSource stays null and Cancel stays false
        /// until someone sets them.
        /// </summary>
        public VPGridActionCommandEventArgs(CVPGrid source, EVPGridActionCommands action)
        {
            Grid = source;
            Action = action;
        }
    }
    #endregion
    
    
    #region GridActions

    public class VPGridActionEventArgs<T> : RoutedEventArgs
    {
        public bool Cancel { get; set; }
        public T Content { get; private set; }
        public Infragistics.Controls.Grids.InvokeAction GridAction { get; set; }

        public VPGridActionEventArgs(T content)
        {
            Content = content;
        }
    }

    #endregion

    #region CustomDraw

    public class VPCustomDrawTooltipArg
    {
        public CVPCustomDrawingContent Source { get; private set; }
        public int Row { get; private set; }
        public int Column { get; private set; }
        public object Tooltip { get; set; }

        /// <summary>
        /// Source, Row and Column cannot change after construction; Tooltip is the only writable
        /// member, so a handler returns its tooltip by setting it.
        /// </summary>
        public VPCustomDrawTooltipArg(CVPCustomDrawingContent source, int row, int col)
        {
            this.Source = source;
            Row = row;
            Column = col;
        }
    }

    #endregion
}
