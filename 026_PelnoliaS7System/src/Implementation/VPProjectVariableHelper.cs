/*
 * Static helpers that check and adjust project variables. SubstituateAddress copies details from a
 * parsed address onto the variable. ValidateAddress and ValidateVariableName wrap the Test methods
 * and always record the resulting error code on the owner. The Test methods only compute a pass
 * result plus an error code, where zero means no error.
 */
#region Directives

using System;
using System.Linq;

using Pelnolia.S7System.Contracts.Variables;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Variable;
using Pelnolia.S7System.Types;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPTypes;
#endregion

namespace Pelnolia.S7System.Implementation
{
  public static class VPProjectVariableHelper
  {
    #region methods

    /// <summary>
    /// The operand type is always copied; the data type tag is replaced only under the size or type
    /// rules below. Example: a variable typed INT (2 bytes) with an address whose base type is 4
    /// bytes falls into the default branch, and its tag is replaced.
    /// </summary>
    public static void SubstituateAddress(this IVPProjectVariableAddressOrNameOwner owner)
    {
      VPVariableAddressInfo info = owner?.AddressInfo;
      if( info != null )
      {
        owner.OperandType = info.OperandType;
        if( info.DataTypeBase != null )
        {
          switch( info.OperandType )
          {
            case EVPS7VariableOperandType.PInput:
            case EVPS7VariableOperandType.POutput:
              {
                // For these operand types only the type identity is compared, not the size.
                if( info.DataTypeBase.Type != owner.DataType.DataTypeSpecification.Type )
                  owner.DataTypeTag = info.DataTypeBase.Tag;
                break;
              }
            default:
              {
                if( info.DataTypeBase.SizeInByte != owner.DataType.DataTypeSpecification.SizeInByte )
                {
                  owner.DataTypeTag = info.DataTypeBase.Tag;
                  break;
                }
                // Same size but the current type is COUNTER or TIMER: the tag is still replaced by
                // the address's base type.
                if( owner.DataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.COUNTER
                   || owner.DataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.TIMER )
                  owner.DataTypeTag = info.DataTypeBase.Tag;
                break;
              }
          }
        }
      }

    }

    public static bool ValidateAddress(IVPProjectVariableAddressOrNameOwner owner)
    {
      int error = 0;
      try
      {
        // The finally block runs after this return, so the error code is recorded on the owner
        // whether the test passes or fails.
        return TestVariableAddress(owner.AddressInfo, out error);
      }
      catch (System.Exception ex)
      {
        // Reached only when the test throws; the result then comes from whatever error code had
        // been set before the throw.
        VPLoggingFunctions.Error( owner, ex );
      }
      finally
      {
        owner.SetError( EVPVariableErrorType.AddressError, true, error);
      }
      return error == 0;
    }

    public static bool TestVariableAddress(IVPS7AddressInfo address, out int error)
    {
      error = 0;
      if (string.IsNullOrEmpty(address?.RawAddress))
      {
        error = 20010008;
        return false;
      }
      if (!address.IsValid)
      {
        error = 20010012;
        return false;
      }
      // Flags characters that are neither letter, digit, punctuation nor whitespace. For example
      // '+' or '>' are symbols, not punctuation, so "A+B" fails. A raw address containing "->" is
      // exempt, since its '>' would otherwise always trip this check.
      if (address.RawAddress.Any(t => !char.IsLetterOrDigit(t)
                                                && !char.IsPunctuation(t)
                                                && !char.IsWhiteSpace(t)))
      {
        error = address.RawAddress.Contains( "->" ) ? 0 : 20010009;
      }
      return error == 0;
    }
    /// <summary>
    /// Unlike ValidateAddress there is no catch: exceptions propagate, but the finally block still
    /// records the error and marks symbol generation as required on the project owner.
    /// </summary>
    public static bool ValidateVariableName(IVPProjectVariableNameOwner owner, EVPRestrictLevel restrictLevel, bool withTestOwnerStruct)
    {
      int error = 0;
      try
      {
        return TestVariableName( owner, out error, restrictLevel, withTestOwnerStruct );
      }
      finally
      {
        owner.SetError( EVPVariableErrorType.NameError, true, error );
        if( owner.Owner?.ProjectOwner != null )
        ((IVPS7CompilerOwner)owner.Owner.ProjectOwner).SymbolGenerationRequired = true;
      }
    }

    /// <summary>
    /// Here result means "name rejected", and the method returns its negation. With restrict level
    /// None no syntax check runs. The duplicate check runs only when the syntax check passed and
    /// withTestOwnerStruct is set. The trimmed name is what gets checked.
    /// </summary>
    public static bool TestVariableName(IVPProjectVariableNameOwner owner, out int error, EVPRestrictLevel restrictLevel, bool withTestOwnerStruct)
    {
      error = 0;
      bool result = false;
      // A null owner returns false with error 0.
      if (owner == null) return result;
      string name = owner.Name;
      if (string.IsNullOrWhiteSpace(name))
      {
        error = ( 100101001 );
        return false;
      }
      name = name.Trim();
      switch (restrictLevel)
      {
        case EVPRestrictLevel.Smart:
          result = !VPSymbolNameExpression.Instance.Interpret(name, out error);
          break;
        case EVPRestrictLevel.Strong:
          result = !VPNameExpressionRestricted.Instance.Interpret( name, out error );
          break;
        case EVPRestrictLevel.None:
          break;
      }
      if (!result && withTestOwnerStruct && owner.Owner != null && owner.Owner.IsVariableNameExist( owner, name ) )
      {
        error = ( 20010000);
        result = true;
      }
      return !result;
    }

    /// <summary>
    /// Builds a dotted path by recursing up the Parent chain. Example: a variable Speed whose
    /// parent is Motor, which has no parent, gives "Motor.Speed"; a blank parent path yields just
    /// the name.
    /// </summary>
    public static string GetVariablePath(S7Variable.S7Variable variable)
    {
      string temp = string.Empty;

      if (variable is null)
        return string.Empty;
      if (variable.Parent != null)
        temp = GetVariablePath(variable.Parent);
      if (!string.IsNullOrWhiteSpace(temp))
        return temp + "." + variable.Name;
      return variable.Name;
    }

    public static void SetTableIdForS7Variable(IVPS7AliasVariableTable projecVariableTable, IVPS7SymbolVariable symbolVariable)
    {
      // A missing table gives Guid.Empty as the target table id.
      symbolVariable.TargetTableId = projecVariableTable?.TableId ?? Guid.Empty;
    }

    #endregion
  }
}
