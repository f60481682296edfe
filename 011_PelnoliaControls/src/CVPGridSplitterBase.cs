namespace Pelnolia.Controls {
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.Windows.Media;

  /// <summary>
  /// Represents a custom GridSplitter that can perform actions when the left mouse button is pressed.
  /// </summary>
  public abstract class CVPGridSplitterBase : GridSplitter {
    /// <summary>
    /// Identifies the SplitterAction dependency property.
    /// </summary>
    public static readonly DependencyProperty SplitterActionProperty =
        DependencyProperty.Register("SplitterAction", typeof(ICommand), typeof(CVPGridSplitterBase));

    /// <summary>
    /// Gets the Grid object that contains the CVPHorizontalSplitter.
    /// </summary>
    /// <param name="frameworkElement">
    /// The FrameworkElement that is either the parent or a
    /// CVPHorizontalSplitter.
    /// </param>
    /// <returns>
    /// Grid object that contained the CVPHorizontalGridSplitter occurrence.
    /// </returns>
    protected Grid GetParentGrid(FrameworkElement frameworkElement) {
      if (frameworkElement == null) {
        return null;
      }

      // The search climbs the visual tree one parent at a time until it meets a GridSplitter.
      DependencyObject target = VisualTreeHelper.GetParent(frameworkElement);

      // Non-splitter ancestors are walked through recursively; reaching the tree root yields null.
      if (!(target is GridSplitter)) {
        // Recusive call to itself.
        Grid parentgrid = this.GetParentGrid(target as FrameworkElement);

        if (parentgrid != null) {
          return parentgrid;
        }
      } else {
        Grid parentgrid = (target as GridSplitter).Parent as Grid;

        // A grid is accepted only if it has row definitions; a splitter in a column-only grid
        // returns null.
        if (parentgrid != null && parentgrid.RowDefinitions.Count > 0) {
          return parentgrid;
        }
      }

      return null;
    }

    /// <summary>
    /// Returns the Grid object that is used by CollapseLeft() and CollapseRight().
    /// </summary>
    /// <param name="frameworkElement">
    /// The current user interface (UI) element whose layout is being
    /// updated.
    /// </param>
    /// <returns>
    /// Grid object that is used by CollapseLeft() and CollapseRight().
    /// </returns>
    protected static Grid GetNextGridOrParent(FrameworkElement frameworkElement) {
      if (frameworkElement == null) {
        return null;
      }

      // An element that is itself a Grid is returned directly, unlike GetParentGrid which always
      // starts from the parent.
      if (frameworkElement is Grid) {
        return (Grid)frameworkElement;
      }

      DependencyObject target = VisualTreeHelper.GetParent(frameworkElement);

      if (!(target is GridSplitter)) {
        // Recusive call to itself.
        Grid parentgrid = GetNextGridOrParent(target as FrameworkElement);

        if (parentgrid != null) {
          return parentgrid;
        }
      } else {
        Grid parentgrid = (target as GridSplitter).Parent as Grid;

        if (parentgrid != null && parentgrid.RowDefinitions.Count > 0) {
          return parentgrid;
        }
      }

      return null;
    }

    /// <summary>
    /// Gets or sets option that defines the command that should be executed when
    /// the left mouse button is pressed on the <see cref="CVPHorizontalGridSplitter"/>
    /// </summary>
    public ICommand SplitterAction {
      get {
        return (ICommand)this.GetValue(SplitterActionProperty);
      }

      set {
        this.SetValue(SplitterActionProperty, value);
      }
    }
  }
}
