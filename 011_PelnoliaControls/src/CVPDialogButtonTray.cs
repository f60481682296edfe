/*
 * Holds dialog buttons in a horizontal row anchored to the bottom right. Add skips null and moves
 * an element that is already a child to the end, so each element appears once and the most
 * recently added one sits rightmost. Remove and Clear only act when there is something to remove.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pelnolia.Controls
{
    public class CVPDialogButtonTray : StackPanel
    {
        public CVPDialogButtonTray()
        {
            Name = "_buttonTray";
            Orientation = Orientation.Horizontal;
            HorizontalAlignment = HorizontalAlignment.Right;
            VerticalAlignment = VerticalAlignment.Bottom;
        }

        public void Add(UIElement button)
        {
            if (button==null)
            {
                return;
            }

            if (Children.Contains(button))
            {
                Children.Remove(button);
            }

            Children.Add(button);
        }

        public void Remove(UIElement button)
        {
            if (button==null)
            {
                return;
            }

            if (Children.Contains(button))
            {
                Children.Remove(button);
            }
        }

        public void Clear()
        {
            if (Children.Count>0)
            {
                Children.Clear();
            }
        }
    }
}
