namespace Pelnolia.VPSystem.VPManagement.CompilerManagement
{
    /// <summary>
    /// Marks the object that owns a compiler and receives its callbacks (see IVPCompiler.CompilerOwner).
    /// </summary>
    public interface IVPCompilerOwner
    {
    }
}
