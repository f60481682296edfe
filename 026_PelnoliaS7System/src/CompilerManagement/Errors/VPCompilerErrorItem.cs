/*
 * Holds one compiler diagnostic together with the action that produced it, its position (network,
 * line, column) and its message data. ToString renders it as one tab-separated line.
 */
using System;
using Pelnolia.S7System.CompilerManagement.Enumeration;
using Pelnolia.VPSystem.VPObjects;

namespace Pelnolia.S7System.CompilerManagement.Errors
{
    public class VPCompilerErrorItem
    {
        public EVPCompilerAction Context { get; private set; }
        public IVPItem Source { get; set; }
        public Int32 Network { get; set; }
        public Int32 LineAbsolut { get; set; }
        public Int32 Line { get; set; }
        public Int32 Column { get; set; }
        public Int32 ErrorNumber { get; set; }
        public String ErrorDescription { get; set; }
        public EVPCompilerStatusFlags CompilerStatusFlags { get; set; }
        public String Block { get; set; }

        /// <summary>
        /// Every value except Context starts empty, null or zero. LineAbsolut is not set here and
        /// keeps its default of 0.
        /// </summary>
        public VPCompilerErrorItem(EVPCompilerAction actionContext)
        {
            Context = actionContext;
            Source = null;
            Network = 0;
            Line = 0;
            Column = 0;
            ErrorNumber = 0;
            Block = String.Empty;
            ErrorDescription = String.Empty;
            CompilerStatusFlags = EVPCompilerStatusFlags.None;
        }

        public override string ToString()
        {
            // Prints Block under "Source" rather than the Source item, and Network and LineAbsolut
            // are not shown.
            return String.Format("Source: {0}\tLine: {1}\tPos: {2}\tError: {3}\tMessage: {4}", Block, Line, Column, ErrorNumber, ErrorDescription);
        }
    }
}
