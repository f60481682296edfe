namespace Pelnolia.VPSystem.VPManagement.CompilerManagement
{
    /// <summary>
    /// Marks an object that a disassembler can fill from a block's binary (see VPCompilerDisassembleSource).
    /// </summary>
    public interface IVPDisassembleTarget
    {
    }
}
