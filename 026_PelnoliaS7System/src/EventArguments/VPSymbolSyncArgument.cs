/*
 * Immutable bundle for a symbol synchronisation between a project, a source variable owner and a
 * target alias table. It also carries a context id and the kind of sync. Every value is set once
 * by the single constructor and exposed through get-only properties, so a receiver sees exactly
 * what the caller supplied.
 */
#region Directives

using System;
using Pelnolia.S7System.Contracts.Enumeration;
using Pelnolia.S7System.Interfaces;
#endregion

namespace Pelnolia.S7System.EventArguments
{
  public class VPSymbolSyncArgument
  {
    #region properties

    public IVPS7Project S7ProjectContext { get;}

    public IVPS7VariableOwner SourceTable { get;}

    public IVPS7AliasVariableTable TargetTable { get;}

    public Guid SymbolTableContextId { get;}

    public EVPSynchronisationType SyncType { get;}

    #endregion

    #region constructors

    public VPSymbolSyncArgument( IVPS7Project s7Project, IVPS7VariableOwner sourceTable, IVPS7AliasVariableTable targetTable, Guid symbolTableId, EVPSynchronisationType kindOfSync )
    {
      S7ProjectContext = s7Project;
      SourceTable = sourceTable;
      TargetTable = targetTable;
      SymbolTableContextId = symbolTableId;
      SyncType = kindOfSync;
    }

    #endregion
  }
}
