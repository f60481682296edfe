/*
 * Resource dictionary for an animated expander's XAML, with a mouse-button handler that expands
 * the sender when it is an AnimatedExpander. InitializeComponent loads the markup once, guarded by
 * _contentLoaded.
 */
namespace Pelnolia.VPSystem.VPGui.Styles
{
    using ActiproSoftware.Windows.Controls;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;

    public class VPAnimatedExpanderStyleEventHandler : ResourceDictionary, IComponentConnector
    {
        /// <summary>
        /// Once true, later InitializeComponent calls return without loading the markup again.
        /// </summary>
        private bool _contentLoaded;

        public VPAnimatedExpanderStyleEventHandler()
        {
        }

        private void CollapsedContentMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any other sender casts to null and is ignored.
            AnimatedExpander animatedExpander = sender as AnimatedExpander;
            if (animatedExpander != null)
                (animatedExpander as Expander).IsExpanded = true;
        }

        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
                return;
            this._contentLoaded = true;
            Application.LoadComponent((object) this, new Uri("/Pelnolia.VPSystem.VPGui;component/skins/controls_special/vpanimatedexpander.xaml", UriKind.Relative));
        }

        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0"), EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            // Only marks the content loaded; no connection id wires a handler here.
            this._contentLoaded = true;
        }
    }
}
