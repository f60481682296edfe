/*
 * Column counterpart of the horizontal splitter: a drag resizes the columns on either side. The
 * RightBtn and LeftBtn elements, dispatched by Name through SplitterAction, collapse or restore
 * columns 0 and 2 of the grid found from the clicked element. It keeps no state or ratio and
 * reports nothing; only column widths change.
 */
using System.Windows;
using System.Windows.Controls;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.Controls
{
    public class CVPGridSplitterVertical : CVPGridSplitterBase
    {
        public CVPGridSplitterVertical()
        {
            ResizeBehavior = GridResizeBehavior.PreviousAndNext;
            ResizeDirection = GridResizeDirection.Columns;
            VerticalAlignment = VerticalAlignment.Stretch;

            SplitterAction = new VPDelegateCommand<object>(can => true, OnSplitterActionExecuted);
        }

        private void OnSplitterActionExecuted(object source)
        {
            var element = source as FrameworkElement;
            switch(element?.Name)
            {
                case "RightBtn": OnRightBtnMouseDown(source); break;
                case "LeftBtn": OnLeftBtnMouseDown(source); break;
            }
        }

        /// <summary>
        /// If column 0 is collapsed, it is restored by copying column 2's width, which gives an
        /// even split when both are star-sized. Otherwise column 2 collapses to 0 pixels and column
        /// 0 takes 2 star.
        /// </summary>
        private void OnRightBtnMouseDown(object sender)
        {
            Grid parentGrid = GetParentGrid(sender as FrameworkElement);

            if (parentGrid != null)
            {
                if (parentGrid.ColumnDefinitions[0].Width.Value <= 0)
                {
                    parentGrid.ColumnDefinitions[0].Width = parentGrid.ColumnDefinitions[2].Width;
                }
                else
                {
                    parentGrid.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Pixel);
                    parentGrid.ColumnDefinitions[0].Width = new GridLength(2, GridUnitType.Star);
                }
            }
        }

        /// <summary>
        /// Mirror image: restores a collapsed column 2 or collapses column 0.
        /// </summary>
        private void OnLeftBtnMouseDown(object sender)
        {
            Grid parentGrid = GetParentGrid(sender as FrameworkElement);

            if (parentGrid != null)
            {
                if (parentGrid.ColumnDefinitions[2].Width.Value <= 0)
                {
                    parentGrid.ColumnDefinitions[2].Width = parentGrid.ColumnDefinitions[0].Width;
                }
                else
                {
                    parentGrid.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Pixel);
                    parentGrid.ColumnDefinitions[2].Width = new GridLength(2, GridUnitType.Star);
                }
            }
        }
    }
}
