/*
 * Queues change notifications for an EcDevice and sends them through SendGenericNotification. Add
 * appends a code, then expands it into the tab-level and tree-level codes it implies, inserting
 * each implied code once at the front of the queue. Notify sends the queue either as separate
 * events or, when EOnUpdateTree is queued, as one EOnUpdateTree event that carries the other
 * entries as an array. While caching is enabled Notify sends nothing, and turning caching off
 * flushes everything as one such event. GetAllNotifications unpacks such an event back into a flat
 * array for receivers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EcEniEngine;

namespace EcCore {
    public class EcNotifier {
        /// <summary>
        /// Pending notifications in the order they will be sent; implied codes are inserted at
        /// index 0.
        /// </summary>
        private readonly List<NotificationElem> _changes;
        /// <summary>
        /// Codes from the current Add call that are waiting for expansion; this list is emptied
        /// before Add returns.
        /// </summary>
        private readonly List<NotificationCode> _newCodes;
        private readonly EcDevice _device;
        /// <summary>
        /// While true, Notify sends nothing and changes keep accumulating.
        /// </summary>
        private bool _caching;

        public EcNotifier(EcDevice device) {
            if (EcResources.Logger.InternalError.AssertArgument(device != null,
                "EcNotifier.EcNotifier(): device is null!")) {
                throw new ArgumentNullException(nameof(device));
            }

            _device = device;
            _changes = new List<NotificationElem>();
            _newCodes = new List<NotificationCode>();
        }

        /// <summary>
        /// Drops queued notifications without sending them.
        /// </summary>
        public void Clear() {
            _changes.Clear();
        }

        /// <summary>
        /// Example: Add(EOnAssignSlot) queues that element and, through the rules below, also
        /// EOnMdpTabChanged, EOnPdoTabChanged, EOnInitCmdTabChanged and the codes that follow from
        /// those, among them EOnUpdateTree.
        /// </summary>
        public void Add(NotificationCode code, object data = null) {
            _changes.Add(new NotificationElem {Code = code, Data = data});
            _newCodes.Add(code);
            AddSymbolicNotifications();
            SubmitNewCodes();
        }

        /// <summary>
        /// Rules run in this order, and each one sees the codes added by earlier rules, so
        /// implications chain forward: EOnMdpTabChanged added by the first rule triggers
        /// EOnPdoTabChanged in the second. A rule never sees codes that a later rule adds.
        /// </summary>
        private void AddSymbolicNotifications() {
            AddSymbolicNotification(NotificationCode.EOnMdpTabChanged, new[] {
                NotificationCode.EOnAssignSlot, NotificationCode.EOnAssignAndMoveSlot,
                NotificationCode.EOnClearSlot, NotificationCode.EOnClearAndMoveSlot,
                NotificationCode.EOnMoveModule, NotificationCode.EOnCopyModule
            });
            AddSymbolicNotification(NotificationCode.EOnPdoTabChanged, new[] {
                NotificationCode.EOnEditPdo, NotificationCode.EOnMdpTabChanged,
                NotificationCode.EOnXmlSlaveChanged, NotificationCode.EOnDcTabChanged
            });
            AddSymbolicNotification(NotificationCode.EOnInitCmdTabChanged, new[] {
                NotificationCode.EOnAssignSlot, NotificationCode.EOnAssignAndMoveSlot,
                NotificationCode.EOnClearSlot, NotificationCode.EOnClearAndMoveSlot,
                NotificationCode.EOnPdoTabChanged, NotificationCode.EOnXmlSlaveChanged
            });
            AddSymbolicNotification(NotificationCode.EOnCoeOdTabChanged, new[] {
                NotificationCode.EOnInitCmdTabChanged
            });
            AddSymbolicNotification(NotificationCode.EOnSoeOdTabChanged, new[] {
                NotificationCode.EOnInitCmdTabChanged
            });
            AddSymbolicNotification(NotificationCode.EOnHcTabChanged, new[] {
                NotificationCode.EOnAddGroup, NotificationCode.EOnEditGroup,
                NotificationCode.EOnRemoveGroup
            });
            AddSymbolicNotification(NotificationCode.EOnVariablesTabChanged, new[] {
                NotificationCode.EOnPdoTabChanged, NotificationCode.EOnHcTabChanged
            });
            AddSymbolicNotification(NotificationCode.EOnSettingsTabChanged, new[] {
                NotificationCode.EOnVariablesTabChanged
            });
            AddSymbolicNotification(NotificationCode.EOnCyclicTasksTabChanged, new[] {
                NotificationCode.EOnSettingsTabChanged, NotificationCode.EOnVariablesTabChanged
            });
            AddSymbolicNotification(NotificationCode.EOnXmlSlaveChanged, new[] {
                NotificationCode.EOnInitCmdTabChanged
            });
            AddSymbolicNotification(NotificationCode.EOnHcTabChanged, new[] {
                NotificationCode.EOnAddGroup, NotificationCode.EOnEditGroup,
                NotificationCode.EOnRemoveGroup
            });
            AddSymbolicNotification(NotificationCode.EOnSlaveCopyTabChanged, new[] {
                NotificationCode.EOnApplySlaveLink, NotificationCode.EOnClearSlaveLink
            });
            AddSymbolicNotification(NotificationCode.EOnGeneralTabChanged, new[] {
                NotificationCode.EOnAddSlave
            });
            AddSymbolicNotification(NotificationCode.EOnUpdateTree, new[] {
                NotificationCode.EOnAddSlave, NotificationCode.EOnMoveSlave,
                NotificationCode.EOnRemoveSlave, NotificationCode.EOnDisableSlave,
                NotificationCode.EOnEnableSlave, NotificationCode.EOnHcTabChanged,
                NotificationCode.EOnMdpTabChanged, NotificationCode.EOnSlaveCopyTabChanged,
                NotificationCode.EOnGeneralTabChanged
            });
        }

        private void AddSymbolicNotification(NotificationCode symbolicCode,
            IList<NotificationCode> codes) {
            // A symbolic code that is already pending is not added again.
            if(_newCodes.Contains(symbolicCode)) {
                return;
            }

            // A snapshot is iterated because matches append to _newCodes. Several matches can
            // append the symbolic code more than once, but InsertSymbolicNotifications later
            // inserts it only once.
            var newCodes = _newCodes.ToArray();

            for (var i = 0; i < newCodes.Length; i++) {
                var code = newCodes[i];
                if (codes.Any(c => c == code)) {
                    _newCodes.Add(symbolicCode);
                }
            }
        }

        private void SubmitNewCodes() {
            // The original code is passed too, but Add has already put it in _changes, so that
            // call returns without changes and only implied codes get new entries.
            foreach (var m in _newCodes) {
                InsertSymbolicNotifications(m, null);
            }

            _newCodes.Clear();
        }

        private void InsertSymbolicNotifications(NotificationCode symbolicCode, IEnumerable<NotificationElem> newCodes) {
            // Inserted entries go to index 0, so implied codes end up ahead of the real change,
            // with the latest one inserted first. Example: on an empty queue, Add(EOnAddGroup)
            // leaves EOnUpdateTree, EOnCyclicTasksTabChanged, EOnSettingsTabChanged,
            // EOnVariablesTabChanged, EOnHcTabChanged, EOnAddGroup.
            var symbolicEntry = _changes.FirstOrDefault(n => n.Code == symbolicCode);
            if (symbolicEntry == null) {
                _changes.Insert(0, new NotificationElem {Code = symbolicCode, Data = newCodes});
                return;
            }

            // An existing entry is extended only when elements are given. Its Data must then be
            // null or a NotificationElem array, and the new elements are appended to it.
            if (newCodes == null) {
                return;
            }
            
            var elems = new List<NotificationElem>();
            if (symbolicEntry.Data != null) {
                elems.AddRange((NotificationElem[]) symbolicEntry.Data);
            }
                
            elems.AddRange(newCodes);

            symbolicEntry.Data = elems.ToArray();
        }

        /// <summary>
        /// Enabling only sets the flag. Disabling sends one EOnUpdateTree event carrying every
        /// queued element except EOnUpdateTree entries, even when the queue is empty, and then
        /// empties the queue.
        /// </summary>
        internal void EnableCaching(bool enable) {
            _caching = enable;

            if (!_caching) {
                var data = CollectChanges(_changes);
                _changes.Clear();
                _device.SendGenericNotification(this, new GenericNotificationEventArgs {
                    Code = NotificationCode.EOnUpdateTree,
                    Data = data
                });
            }
        }

        public void Notify() {
            if (_caching) {
                return;
            }

            // With nothing queued, a bare EOnUpdateTree without data is still sent.
            if (_changes.Count == 0) {
                _device.SendGenericNotification(this, new GenericNotificationEventArgs {
                    Code = NotificationCode.EOnUpdateTree
                });
                return;
            }

            // A queued EOnUpdateTree folds all other entries into a single event; otherwise each
            // entry is sent on its own in queue order.
            if (_changes.Any(n => n.Code == NotificationCode.EOnUpdateTree)) {
                var data = CollectChanges(_changes);
                _changes.Clear();
                _device.SendGenericNotification(this, new GenericNotificationEventArgs {
                    Code = NotificationCode.EOnUpdateTree,
                    Data = data
                });
            }
            else {
                foreach (var change in _changes) {
                    _device.SendGenericNotification(this, new GenericNotificationEventArgs {
                        Code = change.Code,
                        Data = change.Data
                    });
                }

                _changes.Clear();
            }
        }

        /// <summary>
        /// EOnUpdateTree entries are left out because the bundle itself is sent as EOnUpdateTree.
        /// </summary>
        private static NotificationElem[] CollectChanges(List<NotificationElem> changes) {
            return changes.Where(c => c.Code != NotificationCode.EOnUpdateTree).ToArray();
        }

        /// <summary>
        /// Reverses the bundling: an EOnUpdateTree with an element array yields a data-less
        /// EOnUpdateTree followed by the array's elements. An EOnUpdateTree without an array, such
        /// as the bare one Notify sends for an empty queue, yields an empty array, and any other
        /// code yields itself with its data.
        /// </summary>
        public static NotificationElem[] GetAllNotifications(NotificationCode code, object data) {
            var ret = new List<NotificationElem>();

            if (code == NotificationCode.EOnUpdateTree) {
                var data2 = data as NotificationElem[];

                if (data2 != null) {
                    ret.Add(new NotificationElem { Code = code, Data = null });
                    ret.AddRange(data2);
                }
            }
            else {
                ret.Add(new NotificationElem { Code = code, Data = data });
            }

            return ret.ToArray();
        }
    }
}
