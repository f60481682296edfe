/*
 * Produces the text streams that the SCL compiler reads: a symbol stream, built by the project's
 * SCL symbol manager, and interface streams that describe blocks. Each block becomes one line of
 * text. The line holds the block type, number and name, its return type, and a semicolon-separated
 * list of its variables. The lines are cached in the context's system or user StringBuilder.
 * CreateInterfaceStream fills the buffer completely when it is empty, or otherwise rewrites only
 * the lines of the given source block. It builds each line with CreateInterfaceOutStream, which
 * walks variables recursively through CreateVariableStructureInterface and takes each variable's
 * prefix from GetInterfacePrefix. Exceptions are logged against the context and reported as false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Extension.Compiler;
using Pelnolia.S7System.Extension.VariableTable;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Properties;
using Pelnolia.S7System.S7Block;
using Pelnolia.S7System.Types;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects.VPFolders;
using Pelnolia.VPSystem.VPTypes.Constants;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.Extension {

  /// <summary>
  /// Provides extension methods for working with the SCL compiler.
  /// </summary>
  public static class VPCompilerSclExtension {

    /// <summary>
    /// Creates a symbol stream for the SCL compiler.
    /// </summary>
    /// <param name="context">The SCL compiler context.</param>
    /// <returns>True if the symbol stream is created successfully; otherwise, false.</returns>
    public static bool CreateSymbolStream(this IVPCompilerScl context) {
      try {
        if ((context != null) && (context.CompilerOwner is IVPS7Project)) {
          // SymbolManagerSclInstance can yield null, in which case nothing is updated and the
          // method returns false.
          IVPSymbolManager manager = (context.CompilerOwner as IVPS7Project).SymbolManagerSclInstance();

          if (manager != null) {
            // The symbol manager's update result becomes this method's result unchanged.
            return manager.UpdateSclSymbolCache(false);
          }
        }
      }
      catch (System.Exception e) {
        VPLoggingFunctions.Error(context, e.Message);
      }
      // Reached when the context is null, the owner is not an IVPS7Project, no manager exists, or
      // an exception was logged.
      return false;
    }

    /// <summary>
    /// Creates an interface stream for the SCL compiler.
    /// </summary>
    /// <param name="context">The SCL compiler context.</param>
    /// <param name="source">The source code unit.</param>
    /// <param name="isSystem">True if the interface is for a system library; otherwise, false.</param>
    /// <returns>True if the interface stream is created successfully; otherwise, false.</returns>
    public static bool CreateInterfaceStream(this IVPCompilerScl context, IVPCodeUnit source, Boolean isSystem) {
      try {
        if ((context != null) && (context.CompilerOwner is IVPS7Project)) {
          // The buffer is owned by the context, so its content persists between calls and acts as
          // a cache.
          StringBuilder buffer = isSystem ? context.SystemInterfaceBuffer : context.UserInterfaceBuffer;

          // The system buffer is rebuilt when the IEC library holds more units than the buffer has
          // lines; for example, 12 library units against 10 cached lines clears the buffer, and it
          // is refilled below.
          if (isSystem && (context.CompilerOwner as IVPS7Project).SystemLibraryIec.Count > buffer.CountOfCodeLines()) {
            buffer.Clear();
          }

          // An empty buffer triggers a full rebuild, and in that case the source argument is not
          // used.
          if (buffer.Length == 0) {
            if (isSystem) {
              // Only IEC-family units of the system library are written, one newline-terminated
              // line each.
              foreach (IVPCodeUnit codeUnit in
                    (context.CompilerOwner as IVPS7Project).SystemLibraryIec.Where(
                   delegate(IVPCodeUnit codeUnit) { return codeUnit.Family.Equals("IEC"); })) {
                buffer.Append(string.Format("{0}\n", CreateInterfaceOutStream(context.CompilerOwner as IVPS7Project, codeUnit, isSystem)));
              }
            }
            else {
              foreach (IVPCodeUnit block in
                  (context.CompilerOwner as IVPS7Project).Blocks.OfType<IVPCodeUnit>()
                      .Where(
                          delegate(IVPCodeUnit blk) {
                            // Only UDT, DB, DI, VPSystem13_SFB_DB1, OB, FB and FC blocks get an
                            // interface line; IEC-family blocks are excluded here because they
                            // belong in the system buffer.
                            return ((blk.Header.BlockType == EVPBlockTypes.UDT) ||
                                    (blk.Header.BlockType == EVPBlockTypes.DB) ||
                                    (blk.Header.BlockType == EVPBlockTypes.DI) ||
                                    (blk.Header.BlockType == EVPBlockTypes.VPSystem13_SFB_DB1) ||
                                    (blk.Header.BlockType == EVPBlockTypes.OB) ||
                                    (blk.Header.BlockType == EVPBlockTypes.FB) ||
                                    (blk.Header.BlockType == EVPBlockTypes.FC));
                          })
                      .Where(delegate(IVPCodeUnit block) { return !block.Family.Equals("IEC"); })) {
                buffer.Append(string.Format("{0}\n", CreateInterfaceOutStream(context.CompilerOwner as IVPS7Project, block, isSystem)));
              }
            }
          }
          else if (source != null) {
            // With a filled buffer, only lines starting with the source's "type; number;" prefix
            // are regenerated, so a single changed block does not force a full rebuild.
            foreach (VPCodeLine codeLine in buffer.ExtractLinesOfStream(VPEncodings.CompilerEncoding)
                                                  .Where(
                                                      delegate(VPCodeLine ln) {
                                                        return
                                                            ln.Text.StartsWith(string.Format("{0}; {1};", S7BlockTypes.Parse(source.Header.BlockType), source.Header.BlockNumber));
                                                      })) {
              // StringBuilder.Replace swaps every occurrence of the old line text in the buffer
              // for the freshly built interface text.
              buffer.Replace(codeLine.Text, CreateInterfaceOutStream(context.CompilerOwner as IVPS7Project, source, isSystem));
            }
          }
        }
        // True is also returned when the context is null or the owner is not a project, even
        // though no work was done.
        return true;
      }
      catch (System.Exception e) {
        VPLoggingFunctions.Error(context, e.Message);
      }
      return false;
    }

    /// <summary>
    /// Creates the interface out stream for a given code unit.
    /// </summary>
    /// <param name="context">The S7 compiler owner context.</param>
    /// <param name="block">The code unit.</param>
    /// <param name="isSystem">A flag indicating if the code unit is a system library.</param>
    /// <returns>The created interface out stream.</returns>
    private static String CreateInterfaceOutStream(IVPS7CompilerOwner context, IVPCodeUnit block, Boolean isSystem) {
      // Remains empty when either the context or the block is null.
      var result = String.Empty;

      if ((context != null) && (block != null)) {
        var blockNumber = block.Header.BlockNumber;

        // A system unit keeps its own number only when a project block has that IEC number, or
        // when an IEC-linked project block has the same header number; otherwise the number is
        // shifted to IEC_BLOCKNUMBER_OFFSET plus the header number.
        if (isSystem && (!context.Blocks.OfType<IVPCodeUnit>().Any(delegate(IVPCodeUnit cu) {
          return (cu.IecBlockNumber == blockNumber) || ((cu.IecBlockNumber > 0) && (cu.Header.BlockNumber == blockNumber));
        }))) {
          blockNumber = (UInt16)(S7ConstNames.IEC_BLOCKNUMBER_OFFSET + block.Header.BlockNumber);
        }

        String blockType = S7BlockTypes.Parse(block.Header.BlockType);

        // Starts the line as "type; number; name; ", which is the prefix that
        // CreateInterfaceStream later matches when replacing a block's line.
        result = String.Format("{0}; {1}; {2}; ", blockType, blockNumber, block.Name);

        var variables = block.SymbolTable.UnionOfVariables<S7Variable.S7Variable>().ToList();
        // Only the first RETURN variable counts; with none, the line gets "R:VOID; ".
        var returnVariable = variables.FirstOrDefault(v => v.GroupType == EVPS7VariableGroupType.RETURN);

        result += string.Format("R:{0}; ", returnVariable != null ? returnVariable.DataType.ToString() : "VOID");

        // The return variable is left out here because it is already written as the R: entry.
        result += CreateVariableStructureInterface(variables.Where(v => v.GroupType == EVPS7VariableGroupType.IN ||
                                                                        v.GroupType == EVPS7VariableGroupType.OUT ||
                                                                        v.GroupType == EVPS7VariableGroupType.IN_OUT ||
                                                                        v.GroupType == EVPS7VariableGroupType.STAT ||
                                                                        v.GroupType == EVPS7VariableGroupType.VAR));
      }
      return result;
    }

    /// <summary>
    /// Creates a variable structure interface.
    /// </summary>
    /// <param name="variables">The collection of S7 variables.</param>
    /// <returns>The created variable structure interface.</returns>
    private static String CreateVariableStructureInterface(IEnumerable<S7Variable.S7Variable> variables) {
      // Each variable appends "prefix:name:type;", and structured variables add their members in
      // parentheses after the type.
      var result = string.Empty;

      foreach (var s7Variable in variables) {
        // VIEW variables are skipped completely, together with any sub-items they have.
        if (s7Variable.DataType.DataTypeSpecification.Type != S7Datatype.Base.S7DataTypeBaseDefinition.EVPS7DataTypes.VIEW) {
          // Non-fixed structures recurse into SubItems, so nesting depth in the text follows the
          // structure's depth.
          if (s7Variable.DataType.DataTypeSpecification.IsStructure && !(s7Variable.DataType.DataTypeSpecification.IsFixed)) {
            result += string.Format(
              "{0}:{1}:{2}({3});",
              GetInterfacePrefix(s7Variable),
              s7Variable.Name,
              s7Variable.DataType,
              CreateVariableStructureInterface(s7Variable.SubItems));
          }
          else if (s7Variable.DataType.OfType != null && s7Variable.DataType.OfType.DataTypeSpecification.IsStructure && !(s7Variable.DataType.OfType.DataTypeSpecification.IsFixed)) {
            // The same nesting applies when the element type given by OfType is a non-fixed
            // structure, with members again taken from the variable's SubItems.
            result += string.Format(
              "{0}:{1}:{2}({3});",
              GetInterfacePrefix(s7Variable),
              s7Variable.Name,
              s7Variable.DataType,
              CreateVariableStructureInterface(s7Variable.SubItems));
          }
          else {
            // Fixed or scalar types produce a flat entry with no parentheses.
            result += string.Format("{0}:{1}:{2};", GetInterfacePrefix(s7Variable), s7Variable.Name, s7Variable.DataType);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Gets the interface prefix for a given variable.
    /// </summary>
    /// <param name="variable">The S7 variable.</param>
    /// <returns>The interface prefix.</returns>
    private static String GetInterfacePrefix(S7Variable.S7Variable variable) {
      // "I" is the fallback for a null variable and for any group type not listed below.
      var result = "I";

      if (variable != null) {
        switch (variable.GroupType) {
          case EVPS7VariableGroupType.IN:
            result = "I";
            break;
          case EVPS7VariableGroupType.OUT:
            result = "O";
            break;
          case EVPS7VariableGroupType.IN_OUT:
            result = "IO";
            break;
          // STAT and VAR are both written as "S", so the stream does not tell them apart.
          case EVPS7VariableGroupType.STAT:
            result = "S";
            break;
          case EVPS7VariableGroupType.VAR:
            result = "S";
            break;
        }
      }
      return result;
    }
  }
}
