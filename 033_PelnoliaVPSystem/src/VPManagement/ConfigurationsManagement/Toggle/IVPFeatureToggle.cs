using System;

namespace Pelnolia.VPSystem.VPManagement.ConfigurationsManagement.Toggle
{
	
	/// <summary>
	///   <para>A feature toggle that can be used to turn features on and off at runtime.
	/// </para>
	/// </summary>
	public interface IVPFeatureToggle
	{
        #region Public Methods

        /// <summary>
        ///   <para>Executes a method if toggle is off.
        /// </para>
        /// </summary>
        /// <param name="offAction">
        ///   <para>The delegate action.
        /// </para>
        /// </param>
        /// <returns>
        ///   <para>void.
        /// </para>
        /// </returns>
        void RunActionIfOff(Action offAction);

        /// <summary>
        ///   <para>Executes a method if toggle is off.
        /// </para>
        /// </summary>
        /// <param name="offFunc">
        ///   <para>The func delegate.
        /// </para>
        /// </param>
        /// <returns>
        ///   <para>TResult.
        /// </para>
        /// </returns>
        TResult RunActionIfOff<TResult>(Func<TResult> offFunc);

        /// <summary>
        ///   <para>Executes a method if toggle is on.
        /// </para>
        /// </summary>
        /// <param name="onAction">
        ///   <para>The delegate action.
        /// </para>
        /// </param>
        /// <returns>
        ///   <para>void.
        /// </para>
        /// </returns>
        void RunActionIfOn(Action onAction);

        /// <summary>
        ///   <para>Executes a method if toggle is on.
        /// </para>
        /// </summary>
        /// <param name="onAction">
        ///   <para>The func delegate.
        /// </para>
        /// </param>
        /// <returns>
        ///   <para>TResult.
        /// </para>
        /// </returns>
        TResult RunActionIfOn<TResult>(Func<TResult> onAction);

        #endregion //Public Methods

        #region Properties

        /// <summary>
        ///   <para>Gets value indicating if toggle is on.
        /// </para>
        /// </summary>
        /// <returns>
        ///   <para>bool.
        /// </para>
        /// </returns>
        bool IsOn { get; }

        #endregion Properties
    }
}
