/*
 * A TextBlock subclass that adds no members of its own.
 */
using System.Windows.Controls;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Controls
{
    public class CVPTextBlock : TextBlock
    {
    }
}
