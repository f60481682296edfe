using Pelnolia.S7System.Enumeration;

namespace Pelnolia.S7System.Interfaces
{
   /// <summary>
   /// Data Provider interface for reference list filter data.
   /// </summary>
   public interface IVPS7ReferenceListFilterDataProvider
   {
      /// <summary>
      /// Sets the enabled value for filter item type <paramref name="filterItemType"/>.
      /// </summary>
      /// <param name="filterItemType">Type of the filter item.</param>
      /// <param name="value">if set to <c>true</c> [value].</param>
      void SetEnabledValueForFilterItemType(EVPS7VariableOperandType filterItemType, bool value);

      /// <summary>
      /// Sets the value for the filter item type <paramref name="filterItemType"/>.
      /// </summary>
      /// <param name="filterItemType">Type of the filter item.</param>
      /// <param name="valueType">Type of the value.</param>
      /// <param name="value">The value.</param>
      void SetValueForFilterItemType(EVPS7VariableOperandType filterItemType, EVPS7ReferenceListItemValueType valueType,
                                     ushort value);

      /// <summary>
      /// Gets the enabled value for filter item type <paramref name="filterItemType"/>.
      /// </summary>
      /// <param name="filterItemType">Type of the filter item.</param>
      bool GetEnabledValueForFilterItemType(EVPS7VariableOperandType filterItemType);

      /// <summary>
      /// Gets the unsigned short value for filter item type <paramref name="filterItemType"/>.
      /// </summary>
      /// <param name="filterItemType">Type of the filter item.</param>
      /// <param name="valueType">Type of the value.</param>
      ushort GetUshortValueForFilterItemType(EVPS7VariableOperandType filterItemType,
                                             EVPS7ReferenceListItemValueType valueType);

      /// <summary>
      /// Sets the enabled value for filter item type <paramref name="filterItemType"/>.
      /// </summary>
      /// <param name="filterItemType">Type of the filter item.</param>
      /// <param name="value">if set to <c>true</c> [value].</param>
      void SetEnabledValueForFilterItemType(EVPS7ReferenceListBoolenFilterItemType filterItemType, bool value);

      /// <summary>
      /// Gets the enabled value for filter item type <paramref name="filterItemType"/>.
      /// </summary>
      /// <param name="filterItemType">Type of the filter item.</param>
      bool GetEnabledValueForFilterItemType(EVPS7ReferenceListBoolenFilterItemType filterItemType);
   }
}
