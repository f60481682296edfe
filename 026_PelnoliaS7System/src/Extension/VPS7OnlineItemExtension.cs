using System;
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.S7System.AddressManagement.Calculator;
using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.S7Value.Interface;
using Pelnolia.S7System.Types;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.Extension {

  /// <summary>
  /// Provides extension methods for S7 online item interfaces.
  /// </summary>
  public static class VPS7OnlineItemExtension {

    /// <summary>
    /// Creates a telegram value based on the provided S7 online item and communication object.
    /// </summary>
    /// <param name="onlineItem">The S7 online item.</param>
    /// <param name="commObject">The communication object.</param>
    /// <param name="isWriting">Indicates whether the value is being written or read.</param>
    /// <returns>A telegram value object.</returns>
    public static IVPValue CreateTelegramValue(
        this IVPS7OnlineItem onlineItem,
        IVPCommunicationObjectExtended commObject,
        Boolean isWriting) {

      // Returns null rather than throwing when either argument is missing, so callers must check
      // the result before sending it.
      if (onlineItem == null || commObject == null) {
        return null;
      }

      var value = new VPValue {
        HashCode = onlineItem.HashCode,
        Operant = (EVPValueOperants)onlineItem.OperandType,
        ValueType = EVPValueTypes.VALUE,
        DataType = SubstituateVapDataType(onlineItem, isWriting)
      };

      // The size comes from the shared address calculator, the same one CalcSize uses, so both
      // always agree on an item's length.
      var size = (UInt16)VPS7VariableAddressCalculator.Instance.GetSize(onlineItem as IVPAddressOwner);
      // A calculated size of zero is raised to one, so the telegram never carries a zero-length
      // value.
      value.ValueLength = size > 0U ? size : (UInt16)1;

      // Writing takes its data from WriteValue and reading from OnlineValue;
      // SubstituateVapDataType makes the same choice, so type and data come from one source.
      IVPS7VariableValue val = isWriting ? onlineItem.WriteValue : onlineItem.OnlineValue;
      var data = val?.ValueDisplayFormat == EVPS7VariableValueDisplayFormat.RealFormat ? val.ValueAsRealFormat : val?.Value;

      // Only data block and instance data block operands get a block number; other operand areas
      // leave DBNumber unset.
      if (onlineItem.OperandType == EVPS7VariableOperandType.DataBlock ||
         onlineItem.OperandType == EVPS7VariableOperandType.DataInstanceBlock) {
        value.DBNumber = onlineItem.AddressInfo.OperantAddress;
      }

      value.ByteIndex = (UInt16)onlineItem.AddressInfo.ByteAddress;
      value.BitIndex = (UInt16)onlineItem.AddressInfo.BitAddress;

      // Plain types are encoded straight from the value. Object and DateTime types, or an
      // undefined operand, fall through to the raw byte-stream branches below.
      if (value.DataType != TypeCode.Object &&
          value.DataType != TypeCode.DateTime &&
          value.Operant != EVPValueOperants.V_UNDEFINED) {
        value.Content = commObject.CreateContent(value.DataType, data);
      }
      else if (isWriting && val != null) {
        // A TIMER write is encoded with the S5 time definition; any other write uses its own
        // type's encoding of the value string.
        value.Content = commObject.CreateContent(value.DataType,
            onlineItem.WriteValue.S7DataTypeSubstituation == S7DataTypeBaseDefinition.EVPS7DataTypes.TIMER
            ? S7DataTypeBaseDefinition.DT_S5_TIME.RawToByteStream(onlineItem.WriteValue.ValueAsString)
            : onlineItem.WriteValue.Owner.DataType.DataTypeSpecification.RawToByteStream(onlineItem.WriteValue.ValueAsString));
      }
      else if (value.Operant == EVPValueOperants.V_UNDEFINED && val != null) {
        // A read with an undefined operand and an Object or DateTime type is always encoded as S5
        // time. A read with a defined operand and such a type, or an item without its value, gets
        // no Content at all.
        value.Content = commObject.CreateContent(value.DataType,
            S7DataTypeBaseDefinition.DT_S5_TIME.RawToByteStream(onlineItem.OnlineValue.ValueAsString));
      }

      return value;
    }

    /// <summary>
    /// Calculates the size of the S7 online item.
    /// </summary>
    /// <param name="onlineItem">The S7 online item.</param>
    /// <returns>The size of the S7 online item.</returns>
    public static UInt16 CalcSize(this IVPS7OnlineItem onlineItem) {
      // Unlike CreateTelegramValue, this returns zero as it is and does not raise it to one.
      return (UInt16)VPS7VariableAddressCalculator.Instance.GetSize(onlineItem as IVPAddressOwner);
    }

    /// <summary>
    /// Substitutes the VAP data type based on the value and writing mode.
    /// </summary>
    /// <param name="value">The S7 online item.</param>
    /// <param name="isWriting">Indicates whether the value is being written or read.</param>
    /// <returns>The substituted VAP data type.</returns>
    private static TypeCode SubstituateVapDataType(IVPS7OnlineItem value, Boolean isWriting) {
      var valueItem = isWriting ? value.WriteValue : value.OnlineValue;
      // Object is the fallback when the chosen value is null, which also sends CreateTelegramValue
      // into its raw byte-stream branches.
      var result = TypeCode.Object;

      if (valueItem != null) {
        result = valueItem.ValueTypeCode;
        switch (valueItem.S7DataTypeSubstituation) {
          // ANY, POINTER and TIMER map to Object, so their content is built from the value string
          // rather than the raw value.
          case S7DataTypeBaseDefinition.EVPS7DataTypes.ANY:
          case S7DataTypeBaseDefinition.EVPS7DataTypes.POINTER:
            result = TypeCode.Object;
            break;
          case S7DataTypeBaseDefinition.EVPS7DataTypes.CHAR:
            // CHAR is carried as a single byte.
            result = TypeCode.Byte;
            break;
          case S7DataTypeBaseDefinition.EVPS7DataTypes.TIMER:
            result = TypeCode.Object;
            break;
          default: {
            // A value shown in real format but not held as a Single is still sent as Single.
            if (valueItem.ValueDisplayFormat == EVPS7VariableValueDisplayFormat.RealFormat && !(valueItem.Value is Single)) {
              result = TypeCode.Single;
            }
          } break;
        }
      }
      return result;
    }
  }
}
