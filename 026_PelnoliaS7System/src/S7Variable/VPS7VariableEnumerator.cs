using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Pelnolia.S7System.AddressManagement.Calculator;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.Extension.Environment;
using Pelnolia.S7System.Extension.OnlineValues;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Notification;
using Pelnolia.S7System.OnlineManagement;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPOnlineManagement.Controller;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Environment = System.Environment;
#pragma warning disable 693
namespace Pelnolia.S7System.S7Variable
{
   /// <summary>
   /// Verwaltungsinstanz, welche alle relevanten S7-Variablen des zugeordneten Ownerobjektes 
   /// zur uebergebenen Adresse durchsucht.
   /// </summary>
   /// <typeparam name="TVariable">Angabe des zu enumierierenden Variablentyps wie VPS7TableVariable u.s.w.</typeparam>
   public class VPS7VariableEnumerator<TVariable> : DependencyObject, IVPS7VariableEnumeratorExtension, IVPGlobalEventCacheOwner, IVPMultiThreaded,
      IEnumerable<IVPS7VariableEnumeratorItem>, IEnumerator<IVPS7VariableEnumeratorItem>, IDisposable
      where TVariable : IVPS7VariableEnumeratorSource
   {
      #region events

      /// <summary>
      /// Ereignis, welches aufgerufen wird sobald der Online-/Offline-Zustand sich ändert
      /// </summary>
      public event DVPVariableTableChangeDelegate VariableTableContextChanged;

      #endregion events

      #region fields

      /// <summary>
      /// Index Zaehler fuer die Enumeratorsource
      /// </summary>
      private int _arrayIndex;

      /// <summary>
      /// Flag, das anzeigt, das der Plotter aktiv geschaltet ist
      /// </summary>
      private bool _showOnlineValuePlotter;

      /// <summary>
      /// Wert des mindest Aktualisierungsinterwalls
      /// </summary>
      private uint _valueRefreshInterval;

      /// <summary>
      /// Flag, das anzeigt, das die Online-Variablenbeobachtung eingeschaltet wurde
      /// </summary>
      private bool _isOnline;

      #endregion

      #region properties

      /// <summary>
      /// Zugeordneter Eigentümer der die Variablen enumerierbar haelt.
      /// </summary>
      public IVPS7VariableOwner Owner { get; set; }

      /// <summary>
      /// Interne operative Liste, um die Onlineverarbeitung duchzufuehren
      /// </summary>
      private VPConcurrentList<IVPS7VariableEnumeratorItem> TargetCollection { get; } = new VPConcurrentList<IVPS7VariableEnumeratorItem>();

      /// <summary>
      /// Öffentliche Auflistung der Source Variablen.
      /// </summary>
      public IEnumerable<VPS7VariableEnumerationItem<TVariable>> Content
      {
         // Content hides null slots and empty variables and keeps only items of the TVariable item
         // type, so it can hold fewer entries than TargetCollection and its positions do not match
         // TargetCollection indices.
         get
         {
            return TargetCollection.Where(v => v != null && !v.Variable.IsEmptyVariable).OfType<VPS7VariableEnumerationItem<TVariable>>();
         }
      }

      /// <summary>
      /// Gibt das aktuelle Element zurück.
      /// </summary>
      public IVPS7VariableEnumeratorItem Current
      {
         get
         {
            // Before the first MoveNext the index is -1 and access throws; past the end the list
            // indexer decides what happens.
            if (_arrayIndex > -1)
            {
               return TargetCollection[_arrayIndex];
            }
            throw new InvalidOperationException();
         }
      }

      /// <summary>
      /// Gibt das aktuelle Element zurück.
      /// </summary>
      object IEnumerator.Current
      {
         get
         {
            if (_arrayIndex > -1)
            {
               return TargetCollection[_arrayIndex];
            }
            throw new InvalidOperationException();
         }
      }

      /// <summary>
      /// Flag, das anzeigt, ob die online-Verarbeitung aktiv ist
      /// </summary>
      public bool IsOnline
      {
         get { return _isOnline; }
         set
         {
            _isOnline = value;
            if (value)
            {
               // GoOnline is raised after the flag is set, so handlers already read IsOnline as
               // true.
               VariableTableContextChanged?.Invoke(EVPVariableChangeContext.GoOnline);
            }
            else
            {
               // Reads are stopped before GoOffline is raised, so handlers see the controller with
               // this owner already removed.
               CyclicReadValueStop();
               VariableTableContextChanged?.Invoke(EVPVariableChangeContext.GoOffline);
            }
         }
      }

      /// <summary>
      /// Flag, das anzeigt, ob die Variablenliste nicht nur zyklisch aktualisiert wird, sondern auch eine Graphik zeichnet
      /// </summary>
      public bool ShowOnlineValuePlotter
      {
         get { return _showOnlineValuePlotter; }
         set
         {
            _showOnlineValuePlotter = value;
            VariableTableContextChanged?.Invoke(EVPVariableChangeContext.Plotter);
         }
      }

      /// <summary>
      /// Flag, das anzeigt, ob alle im Anzeigebereich darstellbaren Variablen zyklisch aktualisiert werden sollen.
      /// </summary>
      public bool OnlineValueUpdatePerInterval { get; set; }

      /// <summary>
      /// Zeit in Millisekunden, nach der der zyklische Monitoringaufruf für alle online geschalteten Variablen erfolgen soll.
      /// </summary>
      public uint ValueRefreshInterval
      {
         get { return _valueRefreshInterval; }
         set
         {
            // Values under 10 ms are dropped silently, with no change event, and the previous
            // interval stays.
            if (value >= 10)
            {
               _valueRefreshInterval = value;
               VariableTableContextChanged?.Invoke(EVPVariableChangeContext.Interval);
            }
         }
      }

      /// <summary>
      /// Maximale Anzahl der im Verlauf gehaltenen Werte.
      /// </summary>
      public int ValueHistoryLimit { get; set; }

      #endregion

      #region Constructorn

      public VPS7VariableEnumerator(IVPS7VariableOwner owner)
      {
         Owner = owner;
         // -1 marks the position before the first element, which is what Current and MoveNext
         // expect.
         _arrayIndex = -1;
         ValueHistoryLimit = 20;
         // This goes through the setter, so a handler attached before construction would see an
         // Interval event; 50 passes the 10 ms minimum.
         ValueRefreshInterval = 50;
      }
      #endregion

      #region internal methods

      /// <summary>
      /// Methode baut die enumerable Instanz neu auf
      /// </summary>
      public void Syncronize()
      {
         // The list is not rebuilt while online, because the cyclic reads refer to the current
         // item instances.
         if (Owner == null || IsOnline)
         {
            return;
         }

         Reset();
         try
         {
            var item = Owner as IVPCodeUnitInterface;
            if (item != null)
            {
               // Change notification is suppressed during the rebuild and turned back on in
               // finally, even when the rebuild throws.
               item.SuspendChangeNotification = true;
               item.IsInitializing = true;
            }
            // An owner that is not a code unit is always rebuilt; a code unit is rebuilt only when
            // it is marked for synchronization. Addresses are recalculated in both cases.
            if (item == null || item.IsSyncronizeMarked)
            {
               // retrieve old list
               var oldList = TargetCollection.ToList();
               TargetCollection.Clear();
               foreach (var variable in Owner.UnionOfVariables().ToList())
               {
                  TargetCollection.AddRange(variable.EnumerateVariable().ToList());
               }

               // Values are carried over only when the old and new lists have the same length; an
               // item keeps its value only when its address path at the same index is unchanged.
               SubstituateActualValue(oldList);
            }

            VPS7VariableAddressCalculator.Instance.CalculateAbsoluteAddress(Content);
         }
         catch (System.Exception exc)
         {
            new VPSystemException(this, "::Syncronize", exc).Flush();
         }
         finally
         {
            var unit = Owner as IVPCodeUnitInterface;
            if (unit != null)
            {
               unit.SuspendChangeNotification = false;
               unit.IsInitializing = false;
            }
         }
      }

      /// <summary>
      /// Methode belegt die Werte bei gleichen Adressen aus der alten Liste in diese
      /// </summary>
      /// <param name="oldList"></param>
      private void SubstituateActualValue(List<IVPS7VariableEnumeratorItem> oldList)
      {
         if (TargetCollection.Count == oldList.Count)
         {
            for (int i = 0; i < TargetCollection.Count; i++)
            {
               var oldValue = oldList[i]?.ActualValue;
               // Only the Value is copied into the existing ActualValue object, so bindings to
               // that object stay valid.
               if (oldValue != null && TargetCollection[i]?.ActualValue != null && TargetCollection[i].AddressPath == oldList[i].AddressPath)
               {
                  // keep always the original value instance only get an new value
                  TargetCollection[i].ActualValue.Value = oldValue.Value;
               }
            }
         }
      }

      /// <summary>
      /// Methode stoppt die zyklische Updategenerierung für Änderungen, die durch die Online-Verarbeitung entstehen
      /// </summary>
      internal void CyclicReadValueStop()
      {
         var block = Owner.GetBlock();
         if (VPS7OnlineFunctionControllerManager.Instance.Exists(block))
         {
            VPS7OnlineFunctionControllerManager.Instance[block].Delete(Owner);
         }
      }

      #endregion

      #region IDisposeStep and IDisposablePelnolia implementation

      /// <summary>
      /// Methode, um das Objekt wieder freizugeben.
      /// </summary>
      public void OnDisposeFromModel()
      {
         try
         {
            // The clearing runs as an observed task, so Owner is set to null here and can be null
            // before the items are disposed.
            this.StartTaskObserved(ClearCollection);
         }
         catch (System.Exception exc)
         {
            VPDebugProvider.Fail(exc.Message);
         }
         finally
         {
            Owner = null;
         }
      }

      #endregion

      #region private methods

      /// <summary>
      /// Gibt den Enumerator für die Auflistung zurück.
      /// </summary>
      /// <returns>
      /// Ein Enumerator, der die aktuelle Auflistung durchlaufen kann.
      /// </returns>
      public IEnumerator<IVPS7VariableEnumeratorItem> GetEnumerator()
      {
         // The class is its own enumerator, so each GetEnumerator rewinds the shared index; two
         // loops running at the same time interfere with each other.
         Reset();
         return this;
      }

      /// <summary>
      /// Gibt den Enumerator für die Auflistung zurück.
      /// </summary>
      /// <returns>
      /// Ein Enumerator, der die aktuelle Auflistung durchlaufen kann.
      /// </returns>
      IEnumerator IEnumerable.GetEnumerator()
      {
         Reset();
         return this;
      }

      /// <summary>
      /// Führt anwendungsspezifische Aufgaben aus, die mit dem Freigeben, Zurückgeben oder Zurücksetzen von nicht verwalteten Ressourcen zusammenhängen.
      /// </summary>
      public void Dispose()
      {
         // Only the event subscribers are released here; the items are disposed by
         // OnDisposeFromModel.
         VariableTableContextChanged = null;
      }

      /// <summary>
      /// Arbeitet den Enumerator auf den nächsten Wert in der Auflistung vor.
      /// </summary>
      /// <returns>
      /// true, wenn der Enumerator, der die verfügbaren Werte in der Fundstellen-Liste durchläuft, erfolgreich auf den nächsten Wert vorgearbeitet werden konnte, 
      /// false, wenn der Enumerator bereits über das letzte Element vor dem Quellenaufzählbaren hinaus an das Ende geschritten ist.
      /// </returns>
      public bool MoveNext()
      {
         // The index is incremented even after the end is reached, so it keeps growing until
         // Reset.
         return ++_arrayIndex < TargetCollection.Count;
      }

      /// <summary>
      /// Setzt den Enumerator auf seine Startposition zurück. Das ist dann die Position vor dem ersten Element in der Sammlung.
      /// </summary>
      public void Reset()
      {
         _arrayIndex = -1;
      }

      /// <summary>
      /// Methode, um die Aktualisierungsliste zu Aktualisieren
      /// </summary>
      /// <param name="readItems">Adressbaum der zu Aktualisierende VariablenAdresse</param>
      /// <param name="isCyclic"></param>
      public bool UpdateReadList(IEnumerable<IVPS7OnlineItem> readItems, bool isCyclic)
      {
         return UpdateReadList(readItems, (onlineControllerBase, deleteList, readList) =>
         {
            onlineControllerBase.UpdateReadAsync(deleteList, readList, isCyclic, false);
         });
      }

      public bool UpdateReadListIncrementally(IEnumerable<IVPS7OnlineItem> readItems, bool isCyclic)
      {
         return UpdateReadList(readItems, (onlineControllerBase, deleteList, readList) =>
         {
            // Logik war bisher andersum im gleichen CodeBaustein müssen gleiche Operanden beachtet werden
            var deleteItems = deleteList.Except(readList);
            var readItem = readList.Except(deleteList);
            // When nothing changed, the controller is not called at all.
            if (deleteItems.Any() || readItem.Any())
            {
               onlineControllerBase.UpdateReadAsync(deleteItems, readItem, isCyclic, false);
            }
         });
      }

      /// <summary>
      /// Methode, fuer den Vorgang UpdateReadList
      /// </summary>
      /// <param name="readItems"></param>
      /// <param name="updateAction"></param>
      /// <returns></returns>
      private bool UpdateReadList(IEnumerable<IVPS7OnlineItem> readItems, Action<VPS7OnlineControllerBase, IEnumerable<IVPS7OnlineItem>, IEnumerable<IVPS7OnlineItem>> updateAction)
      {
         // GetBlock is called on Owner without a null check, so this must not run after
         // OnDisposeFromModel.
         var block = Owner.GetBlock();

         // Check first if a controller exists
         if (VPS7OnlineFunctionControllerManager.Instance.Exists(block))
         {
            // Create list of all enumerators items which are online
            var oldList = Content.Where(item => item.IsOnline).ToList();

            // Setzt alle VariablenInfos der letzten Variablenart auf offline, um die neuen Variablen zu aktualisieren
            foreach (var enumeratorItem in Content.Where(item => item.IsOnline))
            {
               enumeratorItem.IsOnline = false;
            }

            var readList = readItems as IList<IVPS7OnlineItem> ?? readItems.ToList();
            // Null entries in readItems are skipped when setting flags but stay in readList for
            // the controller.
            foreach (var enumeratorItem in readList.Where(item => item != null))
            {
               enumeratorItem.IsOnline = true;
            }

            // ein Delete-Vorgang umass auf jeden Fall alle Sollklassen betrachten
            var deleteList = oldList.Except(readList);

            updateAction(VPS7OnlineFunctionControllerManager.Instance[block], deleteList, readList);
            return true;
         }
         // false means no online controller exists for the block, and no IsOnline flag has been
         // changed.
         return false;
      }

      /// <summary>
      /// Gibt die Auflistung der Variablenelemente zurück.
      /// </summary>
      IEnumerable<IVPS7VariableEnumeratorItem> IVPS7VariableEnumeratorExtension.Content => Content;

      #endregion

      /// <summary>
      /// Methode stoppt die aktuelle Datenermittelung 
      /// </summary>
      /// <param name="cancel"></param>
      private void ClearCollection(CancellationToken cancel)
      {
         try
         {
            if (TargetCollection.Any())
            {
               foreach (var item in TargetCollection)
               {
                  // On cancellation the loop stops early but the list is still cleared, so some
                  // items stay undisposed.
                  if (cancel.IsCancellationRequested)
                  {
                     break;
                  }
                  item.Dispose();
               }
               TargetCollection.Clear();
            }
         }
         catch (System.Exception exc)
         {
            VPDebugProvider.Fail(exc.Message);
         }
      }

      /// <summary>
      /// Flag, das anzeigt das diese Instanz als weltverändernd anzusehen ist
      /// </summary>
      public bool IsProjectChildren => true;

   }
}
