using System;
using System.Collections.Generic;

using Pelnolia.S7System.S7Block;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Source code of one block, tied to its block, compiler owner and network.
    /// </summary>
    public interface IVPS7Code : IVPItem, IVPGlobalEventCacheOwner
    {
        /// <summary>
        /// Time of the last edit to this code, which lets callers tell stale compiled data from
        /// current code.
        /// </summary>
        DateTime LastCodeChange { get; }

        /// <summary>
        /// The block this code belongs to.
        /// </summary>
        IVPS7Block CodeUnit { get; }

        IVPS7CompilerOwner CompilerOwner { get; }

        /// <summary>
        /// The network that holds this code.
        /// </summary>
        IVPS7CodeNetwork Network { get; }

        IList<IVPCodeNoteTag> NoteTags { get; }

        /// <summary>
        /// Returns all labels that might serve as the target of a jump instruction.
        /// These are labels prefixed with # as well as - and + if the block compile option refbasedjumps is set.
        /// </summary>
        ISet<string> JumpMarkNames { get; }

        /// <summary>
        /// Symbol provider used by the text editor view.
        /// </summary>
        IVPCodeSymbolProvider SourceCodeProvider { get; }

        /// <summary>
        /// Symbol provider used by the graphical editor view.
        /// </summary>
        IVPCodeSymbolProvider SourceCodeProviderGraphical { get; }

        /// <summary>
        /// Write-only flag that marks the source as edited.
        /// </summary>
        bool SourceCodeChanged { set; }

        void ExchangeDocumentNotes();
    }
}
