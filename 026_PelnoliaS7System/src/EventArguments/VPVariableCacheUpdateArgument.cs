/*
 * Describes one variable cache update. Each constructor fills only the payload it takes and sets
 * UpdateType to match, so a consumer should switch on UpdateType to know which of Variable,
 * VariableTable, CodeUnit or CodeUnits is meaningful. The others stay null. The setters are
 * private and only the constructors assign them.
 */
#region Directives

using System.Collections.Generic;
using Pelnolia.S7System.Contracts.Enumeration;
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPTypes.Enumeration;
#endregion

namespace Pelnolia.S7System.EventArguments
{
  public class VPVariableCacheUpdateArgument
  {
    #region auto properties

    public EVPItemStatus State { get; private set; }

    public IVPS7VariableOwner VariableTable { get; private set; }

    public IVPS7Variable Variable { get; private set; }

    public IVPCodeUnit CodeUnit { get; private set; }

    public IList<IVPCodeUnit> CodeUnits { get; private set; }

    public EVPCacheUpdateType UpdateType { get; private set; }
    #endregion

    public VPVariableCacheUpdateArgument( EVPItemStatus state, IVPS7Variable variable )
    {
      State = state;
      Variable = variable;
      UpdateType = EVPCacheUpdateType.Variable;
    }

    public VPVariableCacheUpdateArgument( EVPItemStatus state, IVPS7VariableOwner variableTable )
    {
      State = state;
      VariableTable = variableTable;
      UpdateType = EVPCacheUpdateType.VariableTable;
    }

    /// <summary>
    /// No payload is set here, so every reference property stays null and the type reads
    /// ResetCacheOnly.
    /// </summary>
    public VPVariableCacheUpdateArgument( EVPItemStatus loading )
    {
      State = loading;
      UpdateType = EVPCacheUpdateType.ResetCacheOnly;
    }

    public VPVariableCacheUpdateArgument( EVPItemStatus state, IVPCodeUnit block )
    {
      State = state;
      CodeUnit = block;
      UpdateType = EVPCacheUpdateType.CodeUnit;
    }

    /// <summary>
    /// Chains to the single code unit constructor first, so UpdateType stays CodeUnit even though
    /// Variable is filled as well; consumers of CodeUnit updates may therefore also find a
    /// Variable.
    /// </summary>
    public VPVariableCacheUpdateArgument( EVPItemStatus state, IVPCodeUnit block, IVPS7Variable variable ) : this( state, block )
    {
      Variable = variable;
    }

    public VPVariableCacheUpdateArgument( EVPItemStatus state, IList<IVPCodeUnit> blocks )
    {
      State = state;
      CodeUnits = blocks;
      UpdateType = EVPCacheUpdateType.CodeUnits;
    }
  }
}
