using System.Collections.Generic;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Notification;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.Interfaces
{
   /// <summary>
   /// IVPS7VariableEnumeratorExtension
   /// </summary>
   public interface IVPS7VariableEnumeratorExtension : IVPGlobalEventCacheOwner, IVPMultiThreaded
   {
      /// <summary>
      /// Raised when the table context changes.
      /// </summary>
      event DVPVariableTableChangeDelegate VariableTableContextChanged;

      /// <summary>
      /// Gets the owner of the Variable Table.
      /// </summary>
      /// <value>
      /// The owner.
      /// </value>
      IVPS7VariableOwner Owner { get; }

      /// <summary>
      /// Gets the variable enumerator items.
      /// </summary>
      /// <value>
      /// The content.
      /// </value>
      IEnumerable<IVPS7VariableEnumeratorItem> Content { get; }

      /// <summary>
      /// Gets or sets a value indicating whether this instance is online.
      /// </summary>
      /// <value>
      /// <c>true</c> if this instance is online; otherwise, <c>false</c>.
      /// </value>
      bool IsOnline { get; set; }

      /// <summary>
      /// Determines if plotter required.
      /// </summary>
      /// <value>
      ///   <c>true</c> if [show online value plotter]; otherwise, <c>false</c>.
      /// </value>
      bool ShowOnlineValuePlotter { get; set; }

      /// <summary>
      /// Gets or sets a value indicating whether [online value update per interval].
      /// </summary>
      /// <value>
      /// <c>true</c> if [online value update per interval]; otherwise, <c>false</c>.
      /// </value>
      bool OnlineValueUpdatePerInterval { get; set; }

      /// <summary>
      /// Gets or sets the value refresh interval.
      /// </summary>
      /// <value>
      /// The value refresh interval.
      /// </value>
      uint ValueRefreshInterval { get; set; }

      /// <summary>
      /// Gets or sets the value history limit for OV.
      /// </summary>
      /// <value>
      /// The value history limit.
      /// </value>
      int ValueHistoryLimit { get; set; }

      /// <summary>
      /// Updates the read list.
      /// </summary>
      /// <param name="readItems">The read items.</param>
      /// <param name="isCyclic">Syncronization mode</param>
      /// <returns></returns>
      bool UpdateReadList(IEnumerable<IVPS7OnlineItem> readItems, bool isCyclic);
   }
}
