using System;
using System.Windows;
using System.Windows.Media;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPManagement.DialogFactory
{
	
	/// <summary>
	///   <para>Button of a dialog window.
	/// </para>
	/// </summary>
	public interface IVPDialogButton : IDisposable, IInputElement
	{
        #region Concrete Methods

        /// <summary>
        /// Focus reports its outcome as bool, so callers that need focus should check it.
        /// </summary>
        bool Focus();
        #endregion Concrete Methods

        #region Properties

        /// <summary>
        ///   <para>Gets or sets the image for this dialog button.
        /// </para>
        /// </summary>
        /// <returns>
        ///   <para>ImageSource.
        /// </para>
        /// </returns>
        ImageSource Image { get; set; }

        /// <summary>
        ///   <para>Gets or sets with of the image.
        /// </para>
        /// </summary>
        /// <returns>
        ///   <para>double.
        /// </para>
        /// </returns>
        double ImageWidth { get; set; }
        /// <summary>
        /// Gets or sets height of the image.
        /// </summary>
        /// <returns>double.</returns>
        double ImageHeight { get; set; }
        
        /// <summary>
        ///   <para>Gets or sets the label.
        /// </para>
        /// </summary>
        /// <returns>
        ///   <para>string.
        /// </para>
        /// </returns>
        string Label { get; set; }
        /// <summary>
        /// Gets or sets the image source.
        /// </summary>
        /// <value>The string.</value>
        string ImageSource { get; set; }

        /// <summary>
        ///   <para>Gets or sets type of dialog button. (fe. apply, yes, no...).
        /// </para>
        /// </summary>
        /// <returns>
        ///   <para>EVPDialogButtonTypes.
        /// </para>
        /// </returns>
        EVPDialogButtonTypes DialogButtonType { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is checked.
        /// </summary>
        /// <value><c>true</c> if this instance is checked; otherwise, <c>false</c>.</value>
        bool IsChecked { get; set; }

        /// <summary>
        ///   <para>Gets or sets value determines whether this dialog button is default.
        /// </para>
        /// </summary>
        /// <returns>
        ///   <para>bool.
        /// </para>
        /// </returns>
        bool IsDefault { get; set; }

        /// <summary>
        ///   <para>Gets or sets value determines whether this dialog button functions as cancel.
        /// </para>
        /// </summary>
        /// <returns>
        ///   <para>bool.
        /// </para>
        /// </returns>
        bool IsCancel { get; set; }

        /// <summary>
        ///   <para>Gets value determines whether this dialog button is default.
        /// </para>
        /// </summary>
        /// <returns>
        ///   <para>bool.
        /// </para>
        /// </returns>
        bool IsDefaulted { get; }

        /// <summary>
        ///   <para>Gets or sets value determines whether this dialog button is visible.
        /// </para>
        /// </summary>
        /// <returns>
        ///   <para>bool.
        /// </para>
        /// </returns>
        bool IsVisible { get; set; }

        /// <summary>
        ///   <para>Gets or sets value determines whether this dialog button is enabled.
        /// </para>
        /// </summary>
        /// <returns>
        ///   <para>bool.
        /// </para>
        /// </returns>
        bool IsEnabled { get; set; }

        #endregion Properties
    }
}
