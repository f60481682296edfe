using System;

namespace Pelnolia.Controls.Implementations
{
    /// <summary>
    /// Passed along when an item of a group button is selected; both properties are set by whoever
    /// creates it.
    /// </summary>
    public class VPGroupButtonItemChangedArgs
    {
        /// <summary>Button, dessen Item ausgewählt wurde.</summary>
        public CVPGroupButton GroupButton { get; set; }
        /// <summary>Ausgewähltes Item.</summary>
        public Object         GroupButtonItem { get; set; }
    }
}
