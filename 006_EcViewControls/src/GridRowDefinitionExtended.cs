namespace EcViewControls
{
    using System.Windows;

    /// <summary>
    /// GridRowDefinitionExtended adds a Visible property to the native RowDefinition class.
    /// </summary>
    public class GridRowDefinitionExtended : System.Windows.Controls.RowDefinition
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
        /// Visible defaults to true. Setting it to false shrinks the row to zero height, and the
        /// Height that was set is kept.
        /// </summary>
        public bool Visible
        {
            get { return (bool)this.GetValue(VisibleProperty); }
            set { this.SetValue(VisibleProperty, value); }
        }

        /// <summary>
        /// Registers Visible and attaches the Height coercion before any row is created.
        /// </summary>
        static GridRowDefinitionExtended()
        {
            // The change callback is needed because Height is only coerced again when it changes
            // or when a coercion is asked for.
            VisibleProperty = DependencyProperty.Register("Visible",
                                                          typeof(bool),
                                                          typeof(GridRowDefinitionExtended),
                                                          new PropertyMetadata(true, new PropertyChangedCallback(OnVisibleChanged)));

            // This is another way to add a dependency property to the native classes Height property.
            // By OverrideMetadata to the existing height property, we can add the call back function "CoerceHeight"
            // for setting the height property to 0 if Visible = false.
            // see GridColumnDefinitionExtended.CoerceWidth
            HeightProperty.OverrideMetadata(typeof(GridRowDefinitionExtended),
                                           new FrameworkPropertyMetadata(new GridLength(1, GridUnitType.Star),
                                                                         null, new CoerceValueCallback(CoerceHeight)));
        }

        /// <summary>
        /// These static accessors mirror the Visible property.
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
            // Runs the coercion again so a change of Visible shows at once.
            obj.CoerceValue(HeightProperty);
        }

        // If Visible = false, set the height to zero pixel.
        private static object CoerceHeight(DependencyObject obj, object nValue)
        {
            // The cast assumes it is registered only for this class.
            var xGridRow = (GridRowDefinitionExtended)obj;
            if (!xGridRow.Visible)
                return new GridLength(0);
            // The base Height, for example Auto, returns once Visible is true again.
            return nValue;
        }
        #endregion

        #endregion
    }
}
