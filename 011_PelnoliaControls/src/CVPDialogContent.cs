using System;
using System.Windows;
using System.Windows.Controls;
using Pelnolia.VPSystem.VPManagement.DialogFactory;

namespace Pelnolia.Controls
{
    /// <summary>
    /// Class representing a general dialog view
    /// </summary>
    public class CVPDialogContent : UserControl, IVPDialogContent, IDisposable
    {
        /// <summary>
        /// Identifies the <see cref="MainContentHeader"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MainContentHeaderProperty =
            DependencyProperty.Register("MainContentHeader", typeof(string), typeof(CVPDialogContent));

        /// <summary>
        /// The dependency property MinParentHeight
        /// </summary>
        public static readonly DependencyProperty MinParentHeightProperty =
            DependencyProperty.Register("MinParentHeight", typeof(double), typeof(CVPDialogContent));

        /// <summary>
        /// The dependency property MinParentWidth
        /// </summary>
        public static readonly DependencyProperty MinParentWidthProperty =
            DependencyProperty.Register("MinParentWidth", typeof(double), typeof(CVPDialogContent));

        /// <summary>
        /// The dependency property MainContentFooter
        /// </summary>
        public static readonly DependencyProperty MainContentFooterProperty =
            DependencyProperty.Register("MainContentFooter", typeof(ContentPresenter), typeof(CVPDialogContent));

        /// <summary>
        /// Explicit implementation that forwards the interface's Visibility to the WPF Visibility
        /// property.
        /// </summary>
        Visibility IVPDialogContent.Visibility { get => Visibility; set => Visibility = value; }

        /// <summary>
        /// Gets or sets the header text at the left top corner
        /// </summary>
        public string MainContentHeader
        {
            get { return (string)GetValue(MainContentHeaderProperty); }
            set { SetValue(MainContentHeaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets the header text at the left bottom corner
        /// </summary>
        public ContentPresenter MainContentFooter
        {
            get { return (ContentPresenter)GetValue(MainContentFooterProperty); }
            set { SetValue(MainContentFooterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the minimum height of the parent window
        /// </summary>
        public double MinParentHeight
        {
            get { return (double)GetValue(MinParentHeightProperty); }
            set { SetValue(MinParentHeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the minimum widt of the parent window
        /// </summary>
        public double MinParentWidth
        {
            get { return (double)GetValue(MinParentWidthProperty); }
            set { SetValue(MinParentWidthProperty, value); }
        }

        /// <summary>
        /// Virtual so that derived dialog contents can release their own resources; the base class
        /// holds none.
        /// </summary>
        public virtual void Dispose()
        {
            // nothing to do
        }

        /// <summary>
        /// Hook for derived dialogs to reload their data; it does nothing by default.
        /// </summary>
        public virtual void Refresh()
        {
        }
    }
}
