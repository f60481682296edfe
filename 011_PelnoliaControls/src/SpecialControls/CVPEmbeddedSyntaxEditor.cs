/*
 * Defines an editor control that derives from the Actipro SyntaxEditor and adds no members or
 * behavior beyond its base class.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using ActiproSoftware.Windows.Controls.SyntaxEditor;
using Pelnolia.VPSystem;
using System.Collections.Concurrent;

namespace Pelnolia.Controls.SpecialControls
{
    public class CVPEmbeddedSyntaxEditor : SyntaxEditor
    {
        public CVPEmbeddedSyntaxEditor()
        {
        }
    }
}
