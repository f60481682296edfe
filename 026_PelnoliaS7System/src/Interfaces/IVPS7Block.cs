using System.Text;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.S7System.S7Block;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Types;
using Pelnolia.S7System.Contracts.Blocks;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// A compiled block, with its compile state, download flags and ASCII stream.
    /// </summary>
    public interface IVPS7Block : 
        IS7BinarySerialize,
        IS7BinaryComparer,
        IVPDisassembleTarget, 
        IVPGlobalEventCacheOwner,
        IVPBinaryContentOwner, 
        IVPConsistencyMemberBlock,
        IVPS7ProjectOwner
    {
        /// <summary>
        /// Gets the currently targeted compiler which will be used for processing compilation calls.
        /// </summary>
        VPItem CompilerOwner
        {
            // The compiler owner currently targeted for compilation calls.
            get;
            // Changing this value switches the compiler used for later compile calls.
            set;
        }

        /// <summary>
        /// Gets the block header.
        /// </summary>
        S7BlockHeader Header { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the block is selected for download.
        /// </summary>
        /// <value>
        ///   <c>true</c> if selected for download; otherwise, <c>false</c>.
        /// </value>
        bool IsSelectedForDownload { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the block is selectable for download.
        /// </summary>
        /// <value>
        /// True if the block is selectable for download
        /// </value>
        bool IsSelectableForDownload { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the codeunit has compiler changes (= is dirty).
        /// </summary>
        /// <value>
        /// <c>True</c> if compiler changes left for this codeunit, otherwise <c>false</c>.
        /// </value>
        bool IsCompileRequired { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the codeunit has a compiling error.
        /// </summary>
        /// <value>
        /// <c>True</c> if this codeunit has a compile error, otherwise <c>false</c>.
        /// </value>
        bool HasCompileError { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this codeunit has compile warning.
        /// </summary>
        /// <value>
        ///   <c>True</c> if this codeunit has compile warning; otherwise, <c>false</c>.
        /// </value>
        bool HasCompileWarning { get; set; }


        /// <summary>
        /// Gets a value indicating whether this instance is online.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is online; otherwise, <c>false</c>.
        /// </value>
        bool IsOnline { get; }

        /// <summary>
        /// The length of each stream
        /// </summary>
        long FileLength { get; }

        /// <summary>
        /// Gets or sets the ascii stream.
        /// </summary>
        StringBuilder AsciiStream { get; }

        /// <summary>
        /// Indicates whether a new ascii stream should be generated for the codeunit.
        /// </summary>
        /// <value>The need to create ascii stream.</value>
        bool NeedToCreateAsciiStream { get; set; }

        /// <summary>
        /// Gets the code language of the block.
        /// </summary>
        EVPS7CompilerType CodeLanguage { get; }

        /// <summary>
        /// A longer text form of the block than ToString gives.
        /// </summary>
        string ToExtendedString();

        /// <summary>
        /// The block type of this instance.
        /// </summary>
        IVPS7BlockType TypeOfInstance { get; }
    }
}
