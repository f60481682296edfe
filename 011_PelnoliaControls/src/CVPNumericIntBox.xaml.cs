/*
 * A 64-bit integer edit box that, on Ctrl+X, puts the current Value as text on the clipboard
 * through the shared clipboard provider and then passes the key on to the base editor.
 */
using ActiproSoftware.Windows.Controls.Editors;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Pelnolia.Controls.Implementations.ClipboardImpl;
using Pelnolia.VPSystem.VPManagement.Logging;

namespace Pelnolia.Controls

{
    /// <summary>
    /// Interaktionslogik für CVPNumericIntBox.xaml
    /// </summary>
    public class CVPNumericIntBox : Int64EditBox
    {
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Only Control on its own matches, so Ctrl+Shift+X is not caught here.
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.X)
            {
                try
                {
                    VPClipboardProvider.Instance.SetContent(Value.ToString(), true);
                }
                catch (Exception ex)
                {
                    VPLoggingFunctions.Error(this, "OnPreviewKeyDown: " + ex);
                }
            }
            base.OnPreviewKeyDown(e);
        }
    }
}
