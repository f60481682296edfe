namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation
{
    using ActiproSoftware.Text;
    using ActiproSoftware.Windows.Controls.SyntaxEditor.TextFormatting;

    /// <summary>
    /// Represents a line of printer text.
    /// </summary>
    internal class PrinterViewLine : TextViewLine, IPrinterViewLine
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PrinterViewLine"/> class.
        /// </summary>
        /// <param name="view">The <see cref="IPrinterView"/> that owns this <see cref="PrinterViewLine"/>.</param>
        /// <param name="layout">The <see cref="TextViewLineLayout"/> that contains the line data.</param>
        public PrinterViewLine(IPrinterView view, TextViewLineLayout layout)
            : base(view, layout)
        {
        }

        #region IPrinterViewLine Members

        /// <summary>
        /// Gets the <see cref="IPrinterView"/> that this <see cref="PrinterViewLine"/> is associated with.
        /// </summary>
        public IPrinterView View
        {
            // The constructor accepts only an IPrinterView, so this cast returns the owning view.
            get { return this.ViewCore as IPrinterView; }
        }

        /// <summary>
        /// Gets a value that indicates the line visibility.
        /// </summary>
        public override TextViewLineVisibility Visibility
        {
            // Print lines are always reported as fully visible, so the hidden-line Y invalidation
            // in the base class never applies to them.
            get { return TextViewLineVisibility.FullyVisible; }
        }

        #endregion
    }
}
