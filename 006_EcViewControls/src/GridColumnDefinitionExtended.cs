namespace EcViewControls
{
    using System.Windows;

    /// <summary>
    /// GridColumnDefinitionExtended adds a Visible property to the native ColumnDefinition class.
    /// </summary>
    public class GridColumnDefinitionExtended : System.Windows.Controls.ColumnDefinition
    {
        #region Custom dependency properties

        #region Visible

        /// <summary>
        /// Simple dependency property wrapper to the "Visibility" property.  There is no enum in Visibility (i.e. Visible/Collapsed)
        /// so I had to extended it otherwise it will conflict with the existing ".Visibility" property.  I decided to change 
        /// "Visibility" to "Visible" for more description/clarity.
        /// </summary>
        public static DependencyProperty VisibleProperty;

        /// <summary>
        /// Visible defaults to true. Setting it to false shrinks the column to zero width, and the
        /// Width that was set is kept.
        /// </summary>
        public bool Visible
        {
            get { return (bool)this.GetValue(VisibleProperty); }
            set { this.SetValue(VisibleProperty, value); }
        }

        /// <summary>
        /// Registers Visible and hooks the Width coercion. Both must be in place before any column
        /// exists, so they live in the static constructor.
        /// </summary>
        static GridColumnDefinitionExtended()
        {
            // The change callback is needed because Width is only coerced again when it changes or
            // when a coercion is asked for.
            VisibleProperty = DependencyProperty.Register("Visible",
                                                          typeof(bool),
                                                          typeof(GridColumnDefinitionExtended),
                                                          new PropertyMetadata(true, new PropertyChangedCallback(OnVisibleChanged)));

            // This is another way to add a dependency property to the native classes Width property.
            // By OverrideMetadata to the existing width property, we can add the call back function "CoerceWidth"
            // for setting the width property to 0 if Visible = false.
            WidthProperty.OverrideMetadata(typeof(GridColumnDefinitionExtended),
                                           new FrameworkPropertyMetadata(new GridLength(1, GridUnitType.Star),
                                                                         null, new CoerceValueCallback(CoerceWidth)));
        }

        /// <summary>
        /// These static accessors mirror the Visible property for use from code or markup.
        /// </summary>
        public static void SetVisible(DependencyObject obj, bool nVisible)
        {
            obj.SetValue(VisibleProperty, nVisible);
        }

        public static bool GetVisible(DependencyObject obj)
        {
            return (bool)obj.GetValue(VisibleProperty);
        }

        // Call coerce value when Visible property value is changed.
        private static void OnVisibleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Runs CoerceWidth again so a change of Visible takes effect at once.
            obj.CoerceValue(WidthProperty);
        }

        // If Visible = false, set the width to zero pixel.
        private static object CoerceWidth(DependencyObject obj, object nValue)
        {
            // The cast assumes this coercion is registered only for this class.
            var xGridColumn = (GridColumnDefinitionExtended)obj;
            if (!xGridColumn.Visible)
                return new GridLength(0);
            // Returning the incoming value restores the base Width. For example, 2* comes back
            // when Visible goes from false to true.
            return nValue;
        }
        #endregion

        #endregion
    }
}
