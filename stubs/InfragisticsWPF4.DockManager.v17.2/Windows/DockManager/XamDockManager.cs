// Stand-in for the Infragistics XamDockManager, written from its callers in this project:
// a plain WPF items control that shows its panes one below the other. Panes do not float or move
// here, so the saved layout holds each named pane's visibility, and loading it restores that.
namespace Infragistics.Windows.DockManager
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml.Linq;

    public class XamDockManager : ItemsControl
    {
        public ItemCollection Panes => Items;

        public void SaveLayout(Stream stream)
        {
            new XElement("xamDockManager", NamedPanes().Select(pane =>
                new XElement("pane", new XAttribute("name", pane.Name), new XAttribute("visibility", pane.Visibility))))
                .Save(stream);
        }

        public void LoadLayout(Stream stream)
        {
            var panes = NamedPanes().ToDictionary(pane => pane.Name);
            foreach (XElement saved in XElement.Load(stream).Elements("pane"))
            {
                if (panes.TryGetValue((string)saved.Attribute("name") ?? "", out FrameworkElement pane)
                    && Enum.TryParse((string)saved.Attribute("visibility"), out Visibility visibility))
                    pane.Visibility = visibility;
            }
        }

        private IEnumerable<FrameworkElement> NamedPanes()
        {
            var pending = new Stack<object>(Items.Cast<object>());
            while (pending.Count > 0)
            {
                if (!(pending.Pop() is FrameworkElement pane))
                    continue;
                if (!string.IsNullOrEmpty(pane.Name) && (pane is SplitPane || pane is ContentPane))
                    yield return pane;
                if (pane is SplitPane split)
                    foreach (UIElement child in split.Children)
                        pending.Push(child);
            }
        }
    }
}
