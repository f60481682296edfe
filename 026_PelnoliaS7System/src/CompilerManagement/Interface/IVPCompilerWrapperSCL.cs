/*
 * Disposable SCL wrapper: symbols and interfaces are set per file name, TranslateSclToStl
 * translates a source, and STL text, line mappings, variable mappings and errors are read back per
 * instance handle.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Pelnolia.S7System.CompilerManagement.Arguments;
using Pelnolia.S7System.CompilerManagement.Errors;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.S7System.CompilerManagement.Interface
{
    public interface IVPCompilerWrapperSCL : IVPCompilerWrapper, IDisposable
    {
        string OutputPath { get; set; }

        IList<VPCompilerErrorItem> GetLastCompilerErrors(int instanceHandle);

        bool HasError(int instanceHandle);

        bool HasAnyErrors(int instanceHandle);

        bool IsConnected(int instanceHandle);

        void ClearErrors(int instanceHandle);

        /// <summary>
        /// Because stlSource is passed by ref, an implementation may hand the caller a different
        /// builder instead of filling the one passed in.
        /// </summary>
        bool GetStlSource(int instanceHandle, ref StringBuilder stlSource);

        VPResult<List<VPSclToStlLineMapping>> GetSclToStlLineMappingList(int instanceHandle, int numberOfStlLines);

        VPResult<List<VPCompilerSclLineToVariablesMapping>> GetSclLineToVariablesMapping(int instanceHandle);

        bool SetSymbols(int instanceHandle, string fileName, StringBuilder symbols);

        bool SetInterfaces(int instanceHandle, string fileName, StringBuilder interfaces, bool isSystem);

        bool TranslateSclToStl(int instanceHandle, string fileName, StringBuilder sclSource, string options);

        /// <summary>
        /// Unlike the other members, this one takes no instance handle.
        /// </summary>
        bool SetMessageLanguage(int language);
    }
}
