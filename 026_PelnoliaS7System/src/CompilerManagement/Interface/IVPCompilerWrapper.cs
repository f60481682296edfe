/*
 * Base wrapper contract: Connect yields an instance handle, which SetLanguage, GetLanguage and
 * Exit then take to address that same instance.
 */
using Pelnolia.S7System.CompilerManagement.Enumeration;
using Pelnolia.S7System.Types;

namespace Pelnolia.S7System.CompilerManagement.Interface
{
    public interface IVPCompilerWrapper
    {
        EVPCompilerWrapperType WrapperType { get; }

        bool Connect(out int instanceHandle);

        bool SetLanguage(int instanceHandle, EVPMnemonicId mnemonicId);

        EVPMnemonicId GetLanguage(int instanceHandle);

        bool Exit(int instanceHandle);
    }
}
