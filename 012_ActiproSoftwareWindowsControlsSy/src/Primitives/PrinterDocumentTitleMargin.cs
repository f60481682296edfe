using System;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Margins;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives {

	/// <summary>
	/// Provides a printer view margin with a document title.
	/// </summary>
    [DesignTimeVisible(false)]
    public class PrinterDocumentTitleMargin : Control, IPrinterViewMargin {

		/// <summary>
		/// Identifies the <see cref="DocumentTitle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DocumentTitleProperty;

		/// <summary>
		/// Initializes static members of the <see cref="PrinterDocumentTitleMargin"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static PrinterDocumentTitleMargin() {
			// Defaults to null; a null or empty title collapses the margin in the constructor.
			DocumentTitleProperty = DependencyProperty.Register("DocumentTitle", typeof(string), typeof(PrinterDocumentTitleMargin), new FrameworkPropertyMetadata(null));

			// Points the default style key at this type so the theme style defined for it is used
			// rather than the plain Control style.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PrinterDocumentTitleMargin), new FrameworkPropertyMetadata(typeof(PrinterDocumentTitleMargin)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PrinterDocumentTitleMargin"/> class.
		/// </summary>
		/// <param name="view">An <see cref="IPrinterView"/> implementation.</param>
		public PrinterDocumentTitleMargin(IPrinterView view) {
			if (view == null)
				throw new ArgumentNullException("view");

			// Initialize data
			if ((view.SyntaxEditor != null) && (view.SyntaxEditor.PrintSettings != null)) {
				// The title is copied once here, so later changes to PrintSettings.DocumentTitle
				// do not reach this instance. If the editor or its print settings are null, the
				// title stays null but the margin is left visible.
				this.DocumentTitle = view.SyntaxEditor.PrintSettings.DocumentTitle;
				// Collapsed when the setting is off or when there is no text to show.
				if ((!view.SyntaxEditor.PrintSettings.IsDocumentTitleMarginVisible) || String.IsNullOrEmpty(this.DocumentTitle))
					this.Visibility = Visibility.Collapsed;
			}
		}

		#region IKeyedObject Implementation

		/// <summary>
		/// Gets the unique key that identifies this object.
		/// </summary>
		/// <value></value>
		/// <returns>A <see cref="String"></see> containing the unique key that identifies this object.</returns>
		string ActiproSoftware.Text.Utility.IKeyedObject.Key { get { return "Document Title"; } }

		#endregion

		#region IOrderable Implementation

		/// <summary>
		/// Gets the orderings for this object.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// An <see cref="T:System.Collections.Generic.IEnumerable`1"></see> containing a set of named
		/// values.
		/// </returns>
		public virtual IEnumerable<ActiproSoftware.Text.Utility.Ordering> Orderings { get { return null; } }

		#endregion

		#region IPrinterViewMargin Implementation

		/// <summary>
		/// Gets the <see cref="PrinterViewMarginPlacement"/>.
		/// </summary>
		/// <value></value>
		/// <returns>A <see cref="PrinterViewMarginPlacement"/> value.</returns>
		public virtual PrinterViewMarginPlacement Placement { get { return PrinterViewMarginPlacement.Top; } }

		/// <summary>
		/// Gets the <see cref="FrameworkElement"/>.
		/// </summary>
		/// <value></value>
		/// <returns>A <see cref="FrameworkElement"/> object.</returns>
		public FrameworkElement VisualElement { get { return this; } }

		#endregion


		/// <summary>
		/// Gets or sets the document title.
		/// </summary>
		public string DocumentTitle {
			get { return (string)this.GetValue(DocumentTitleProperty); }
			set { this.SetValue(DocumentTitleProperty, value); }
		}

	}
}
