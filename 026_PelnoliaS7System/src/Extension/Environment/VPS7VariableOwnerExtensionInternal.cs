/*
 * Internal helpers for variable owners that find the group holding a variable, map a
 * declaration-section name to a group type, and flag the owner and its block as changed.
 */
namespace Pelnolia.S7System.Extension.Environment
{
  #region Using Directives

  using System;
  using System.Linq;

  using Pelnolia.S7System.Enumeration;
  using Pelnolia.S7System.Extension.Element;
  using Pelnolia.S7System.Extension.VariableTable;
  using Pelnolia.S7System.Interfaces;
  using Pelnolia.S7System.S7Variable;

  #endregion


  internal static class VPS7VariableOwnerExtensionInternal
  {
    #region Methods

    public static S7VariableGroup<TVar> GetVariableGroupOrDefault<TVar>(this IVPS7VariableOwner owner, TVar variable) where TVar : VPS7VariableBase, new()
    {
      // Returns the first group whose Variables contain the variable. If the owner has no groups
      // collection or no group contains it, a new "VAR" group with HasAddress set to true is built
      // on each call.
      return owner.VariableGroups<TVar>()?.FirstOrDefault(g => g.Variables.Contains(variable)) ?? new S7VariableGroup<TVar>(owner, "VAR") { HasAddress = true };
    }

    public static EVPS7VariableGroupType ExtractGroupTypeByName(this IVPS7VariableOwner owner, string name)
    {
      //IN, OUT, IN_OUT, STAT, TEMP, CONST, RETURN
      var varType = EVPS7VariableGroupType.UserDefined;

      // Null, empty or whitespace names fall back to UserDefined.
      if (string.IsNullOrWhiteSpace(name)) return varType;

      // Matching ignores case, so "in_out" maps to IN_OUT; "VAR" is accepted as well, and any
      // other name, such as "MY_GROUP", maps to UserDefined.
      switch (name.ToUpper())
      {
        case "IN":
          varType = EVPS7VariableGroupType.IN;
          break;
        case "OUT":
          varType = EVPS7VariableGroupType.OUT;
          break;
        case "IN_OUT":
          varType = EVPS7VariableGroupType.IN_OUT;
          break;
        case "STAT":
          varType = EVPS7VariableGroupType.STAT;
          break;
        case "VAR":
          varType = EVPS7VariableGroupType.VAR;
          break;
        case "TEMP":
          varType = EVPS7VariableGroupType.TEMP;
          break;
        case "CONST":
          varType = EVPS7VariableGroupType.CONST;
          break;
        case "RETURN":
          varType = EVPS7VariableGroupType.RETURN;
          break;
        default:
          varType = EVPS7VariableGroupType.UserDefined;
          break;
      }

      return varType;
    }

    public static void SetBlockChanged(this IVPS7VariableOwner owner)
    {
      if (owner == null) return;
      // The owner is marked changed first, even when it has no block; the block is flagged only
      // when GetBlock finds one, which needs the owner to be a VPElement.
      owner.IsChanged = true;

      var block = owner.GetBlock();
      if (block == null) return;
      block.SetBlockChanged(true);
    }

    #endregion
  }
}
