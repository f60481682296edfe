using System.Text;
using Pelnolia.S7System.Enumeration;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPObjects.VPFolders;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.S7System.S7Block;
using Pelnolia.VPSystem.VPManagement.SettingsManagement;
using System;
using Pelnolia.S7System.S7Datatype;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// A program block together with its symbol table, header, binary and ASCII streams, and its
    /// link to the compiler.
    /// </summary>
    public interface IVPCodeUnit : IS7AsciiSerialize,
        IVPFolderOwner,
		IVPExchangeable,
        IVPGlobalEventCacheOwner,
        IVPTreeItemRename,
        IVPSettingSource
    {
        /// <summary>
        /// Get or set the current addressing type which should be used as default addressing for this code unit.
        /// </summary>
        EVPAddressingType CurrentAddressingType { get; set; }

        /// <summary>
        /// Gets our sets the header name of this code unit
        /// </summary>
        string HeaderName { get; set; }

        /// <summary>
        /// Gets or sets the title of this code unit
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Gets or sets the comment of this code unit
        /// </summary>
        string Comment { get; set; }

        /// <summary>
        /// Gets or sets the family name of this code unit.
        /// </summary>
        string Family { get; set; }
        
        /// <summary>
        /// Gets or sets the block number of this code unit. This property is intended to be the IEC block number.
        /// </summary>
        ushort IecBlockNumber { get; set; }

        /// <summary>
        /// Gets or sets the targeted programming language to be used for this code unit.
        /// </summary>
        EVPS7CompilerType CodeLanguage { get; set; }

        /// <summary>Gets the code unit's symbol table.</summary>
        IVPCodeUnitInterface SymbolTable { get; }

        /// <summary>Gets the code unit's header information.</summary>
        S7BlockHeader Header { get; }

        /// <summary>
        /// Gets or sets the binary stream.
        /// </summary>
        byte[] Stream { get; set; }

        /// <summary>
        /// Gets the parent cpu device of this code unit
        /// </summary>
        IVPCommunicationManagerOwner CpuDevice { get; }

        /// <summary>
        /// Gets or sets the command router used by our methods
        /// </summary>
        IVPCommandRouter CommandRouter { get; set; }

        /// <summary>Gets the symbol id of this code unit. This id can be used to reference this block within other blocks using symbols.</summary>
        Guid SymbolId { get; }

        /// <summary>Gets the unique id of this element in regards of the element's consistency source name.</summary>
        string ConsistencySourceName { get; }

        /// <summary>
        /// Gets the consistency provider.
        /// </summary>
        IVPConsistencyProvider ConsistencyProvider { get; }

        /// <summary>
        /// Gets or sets the ascii stream.
        /// </summary>
        StringBuilder AsciiStream { get; }

        /// <summary>
        /// Gets or sets the the meta ascii stream.
        /// </summary>
        StringBuilder MetaAsciiStream { get; }

        /// <summary>Indicates whether the changenotification methods are disabled.</summary>
        /// <value><b>True</b> to disable changenotification, otherwise <b>false</b>.</value>
        bool IsCodeUnitChangeNotificationSuspended { get; set; }

        /// <summary>Gets or sets a value that indicates if the code Unit is protected.</summary>
        /// <value>
        /// <b>True</b> if a code Unit is protected, otherwise <b>false</b>.
        /// </value>
        bool IsProtected { get; set; }

        /// <summary>
        /// Indicates whether code fragments has changes
        /// </summary>
        /// <value>
        /// True if there are code changes, otherwise false.
        /// </value>
        bool HasCodeChanges { get; }

        /// <summary>
        /// Indicates whether the code fragement timestamp values should be recalculated. Used internally only.
        /// </summary>
        bool CodeTimestampRecalcRequired { get; set; }

        /// <summary>
        /// Gets or sets the code element which contains the networks and the code lines
        /// </summary>
        IVPS7CodeNetworks Networks { get; }

        /// <summary>
        /// Create the binary stream from the current code.
        /// </summary>
        /// <returns>The binary stream of this code unit code, or null if the import failed or not possible.</returns>
        byte[] CreateBinaryStream();

        /// <summary>
        /// Extracts the binary stream to create the code.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <returns><b>True</b> n case of succcess, otherwise <b>false</b>.</returns>
        bool ExtractBinaryStream(byte[] stream);

        /// <summary>
        /// Load the binary stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <returns><b>True</b> in case of success, otherwise <b>false</b>.</returns>
        bool LoadBinaryStream(byte[] stream);

        /// <summary>
        /// Deletes the block from the project
        /// </summary>
        /// <returns>True on success, otherwise false.</returns>
        bool DeleteBlock(IVPProjectTreeActionDeleteArguments projectTreeActionDeleteArguments);

        #region Methods to support the Compiler

        /// <summary>
        /// Call to register all needed code units (this and dependent code units) on the compiler.
        /// </summary>
        void RegisterOnCompiler();

        /// <summary>
        /// Call to compile all needed code units (this and dependent code units) on the compiler.
        /// </summary>
        /// <returns><b>True</b> in case of success, otherwise <b>false</b>.</returns>
        bool CompileOnCompiler();

        /// <summary>
        /// Removes the compiled systeminterface.
        /// </summary>
        /// <returns><b>True</b> in case of success, otherwise <b>false</b>.</returns>
        bool RemoveFromCompilerCache();

        #endregion
        /// <summary>
        /// Gets the line index of the code unit of a given network.
        /// </summary>
        /// <param name="network">The network.</param>
        /// <returns>The absolute line number of a given network, or -1 in case of any error.</returns>
        int GetLineOfNetwork(ushort network, int lineRelative);
    }
}
