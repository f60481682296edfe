using Pelnolia.S7System.Enumeration;
using System.Xml.Serialization;

namespace Pelnolia.S7System.Interfaces
{
   /// <summary>
   /// Describes a single boolean filter item
   /// </summary>
    public interface IVPS7ReferenceListBooleanFilterItem
    {
      /// <summary>
      /// Describes the boolean filter item type <see cref="EVPS7ReferenceListBoolenFilterItemType"/>
      /// </summary>
       EVPS7ReferenceListBoolenFilterItemType FilterItemType { get; set; }

      /// <summary>
      /// Determines the if this filter ist active <see cref="bool"/>.
      /// </summary>
      bool IsFilterEnabled { get; set; }
    }
}
