using System.Threading.Tasks;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;

namespace Pelnolia.VPSystem.VPObjects.VPProjectManagement
{
	/// <summary>
	/// Defines the interface to access the interaction with the Compiler
	/// </summary>
	public interface IVPExternalCompilerProvider
	{
		/// <summary>
		/// Compile method 
		/// </summary>
		/// <param name="arg">IVPCompilerArgument</param>
		void Compile(IVPCompilerArgument arg);

		/// <summary>
		/// Awaitable compile of a whole project, where the synchronous Compile takes a compiler
		/// argument instead. The bool result is the outcome of the compile.
		/// </summary>
		Task<bool> CompileAsync(IVPProject project);

        /// <summary>
        /// When true, the hardware configuration is skipped during compile, as the name states.
        /// </summary>
        bool SkipHardwareConfigDuringCompile { get; }


    }
}
