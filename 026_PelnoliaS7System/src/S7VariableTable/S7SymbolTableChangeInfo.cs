/*
 * Abstract symbol table base that links a variable table to a change-info service and a persisted
 * setting identity. The constructor takes a GUID stored in the item definitions under
 * "settingIdent"/"value", or falls back to the item's data GUID and writes that back.
 * RootSettingId comes from the owning project's solution, or Guid.Empty if either is missing.
 * Message 2 stores the table's view settings before the base handles the message. Exchange removes
 * the stored setting of a deleted item and otherwise re-stores the ident and exchanges the change
 * info before the base exchange.
 */
using System;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Variable;
using Pelnolia.S7System.Types;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPManagement.SettingsManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.S7VariableTable
{
   /// <summary>
   /// Klasse, welche eine erweiterte Variablentabelle mit ChangeInfo verknüpft
   /// </summary>
   /// <typeparam name="TVariable"></typeparam>
   public abstract class S7SymbolTableChangeInfo<TVariable> : S7SymbolTable<TVariable>, IS7SymbolTableChangeInfo, IVPSettingSource
      where TVariable : VPS7VariableBase, new()
   {

      #region properties

      /// <summary>
      /// Motor des ChangeInfoServices 
      /// </summary>
      public IVPItemChangeInfo ChangeInfo { get; set; }

      /// <summary>
      /// Setting ObjektID-Property
      /// </summary>
      public Guid SettingId { get; set; }

      /// <summary>
      /// Setting RootObjektID-Property
      /// </summary>
      public Guid RootSettingId => OwnerProject?.OwnerProjectSolution?.SettingId ?? Guid.Empty;

      #endregion properties

      #region constructor
      /// <summary>
      /// Konstruktor
      /// </summary>
      /// <param name="owner"></param>
      /// <param name="data">Element basisDaten.</param>
      /// <param name="ownerProject"></param>
      protected S7SymbolTableChangeInfo(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject) : base(owner, data, ownerProject)
      {
         // Created before the setting-id logic, because that logic's early return would otherwise
         // skip this assignment.
         ChangeInfo = new VPItemChangeInfo(data);
         // Setting-Id-Manament
         var settingId = ItemData.Definitions.GetValue("settingIdent", "value");
         if (!string.IsNullOrWhiteSpace(settingId))
         {
            // A stored text that is not a valid GUID falls through, so the data GUID replaces it
            // and overwrites the stored value.
            if (Guid.TryParse(settingId, out var id))
            {
               SettingId = id;
               // Returning here skips the write-back, since the stored ident is already valid.
               return;
            }
         }
         SettingId = ItemData.DataGuid;
         ItemData.Definitions.SetValue("settingIdent", "value", SettingId.ToString());
      }
      #endregion constructor

      #region internal methods

      /// <summary>
      /// Methode, um interface freizugeben.
      /// </summary>
      protected override void OnDispose()
      {
         ChangeInfo.Dispose();
         base.OnDispose();
      }

      /// <summary>
      /// Methode um eine Aktion bekannt zu geben
      /// </summary>
      /// <param name="messageId"></param>
      public override void SendMessageToAllSubItems(uint messageId)
      {
         try
         {
            if (messageId == 2u)
            {
               // Anzeigeeinstellungen der Variablentabelle sichern
               VPBindingManager.Instance.SettingsManager?.ViewSettingsManager?.WriteViewSetting(this);
            }
         }
         finally
         {
            // Placed in finally so the base always receives the message, even if writing the view
            // settings throws.
            base.SendMessageToAllSubItems(messageId);
         }
      }
      #endregion

      /// <summary>
      /// Methode, um das Element zu exchangieren
      /// </summary>
      /// <returns></returns>
      public override bool Exchange()
      {
         try
         {
            if (ItemData.Status == EVPItemStatus.Deleted)
            {
               VPBindingManager.Instance.SettingsManager?.ViewSettingsManager?.RemoveSettingFromStorage(RootSettingId, SettingId, null);
               // Deleted items return true without calling ChangeInfo.Exchange or base.Exchange.
               return true;
            }
            ItemData.Definitions.SetValue("settingIdent", "value", SettingId.ToString());
            ChangeInfo.Exchange();
         }
         catch (System.Exception exc)
         {
            // The exception is only logged, and base.Exchange still runs afterwards.
            VPLoggingFunctions.Error(this, exc);
         }
         return base.Exchange();
      }

   }
}
