namespace Pelnolia.VPSystem.VPManagement.CompilerManagement
{
    using System;
    using System.Threading.Tasks;
    using Pelnolia.VPSystem.VPObjects;
    using Pelnolia.VPSystem.VPTypes.Interfaces;

    /// <summary>
    /// This interface should implemented by all comoilers
    /// </summary>
    public interface IVPCompiler : IDisposable
    {
        /// <summary>
        /// The owner that receives compiler callbacks.
        /// </summary>
        IVPCompilerOwner CompilerOwner { get; set; }

        /// <summary>
        /// Gets the  associate <see cref="IVPCompilerManager"/>
        /// </summary>
        /// <value>
        /// The controller manager.
        /// </value>
        IVPCompilerManager CompilerManager { get; }

        /// <summary>
        /// Because the <see cref="IVPCompiler"/> is send through all compile module for
        /// controlling and callback, this member store the compiler module identifier for identification of the 
        /// compiler module as task path
        /// </summary>
        string TagName { get; set; }


		/// <summary>
		/// Passes a compiler error or message on for display.
		/// </summary>
		void InvokeCompilerMessage(IVPException error);

        /// <summary>
        /// Calling this method trigger this instance to compile some target.
        /// </summary>
        /// <param name="arg">The compiler argument.</param>
        /// <returns>
        /// <c>TRUE</c> when compiled successful , otherwise <c>FALSE</c>.
        /// </returns>
        bool Call(IVPCompilerArgument arg);

        /// <summary>
        /// Calling this method trigger this instance to compile some target as a background task.
        /// </summary>
        /// <param name="arg">The compiler argument.</param>
        /// <returns>
        /// <c>TRUE</c> when compiled successful , otherwise <c>FALSE</c>.
        /// </returns>
        Task<bool> CallAsync(IVPCompilerArgument arg);

        /// <summary>
        /// Gets the caption for outputwindow from the specified source item.
        /// </summary>
        /// <param name="source">The source item.</param>
        /// <returns>Return the caption for outputwindow.</returns>
        string GetOutputCaption(IVPItem source);
    }
}
