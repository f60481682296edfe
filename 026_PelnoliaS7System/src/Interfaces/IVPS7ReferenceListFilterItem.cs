using System.Xml.Serialization;
using Pelnolia.S7System.Enumeration;

namespace Pelnolia.S7System.Interfaces
{
   /// <summary>
   /// Describes a single filter item
   /// </summary>
    public interface IVPS7ReferenceListFilterItem
    {
      /// <summary>
      /// Describes the filter item type <see cref="EVPS7VariableOperandType"/>
      /// </summary>
       [XmlAttribute]
       EVPS7VariableOperandType FilterItemType { get; set; }

      /// <summary>
      /// Determines the if this filter ist active <see cref="bool"/>.
      /// </summary>
      [XmlAttribute]
      bool IsFilterEnabled { get; set; }

      /// <summary>
      /// Gets or sets the minimum value <see cref="ushort"/>.
      /// </summary>
      /// <value>
      /// The min value.
      /// </value>
      [XmlAttribute]
      ushort MinValue { get; set; }

      /// <summary>
      /// Gets or sets the max value <see cref="ushort"/>.
      /// </summary>
      /// <value>
      /// The max value.
      /// </value>
      [XmlAttribute]
      ushort MaxValue { get; set; }
    }
}
