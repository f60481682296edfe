/*
 * Keeps an ordered list of configuration tasks, each an EType plus its arguments, and groups them
 * per slave for later processing. Arguments are stored as strings made by the shared
 * EcTypeSerializer and as the original objects; when only the strings exist, Get deserializes them
 * and caches the result on the task. Enum values below ESlaveBase are device tasks, a few of which
 * carry a slave id at a fixed argument position, while slave tasks are read with the id as their
 * first argument. BuildTree uses these rules to split the list into device-level tasks and one
 * group per slave unique id. ReplaceTask, UpdateSlaveId and Set rewrite entries, and GenerateHash
 * and Dump serve hashing and tracing.
 */
using EcEniEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace EcCore.UpgradeV15
{
    /// <summary>
    /// task list
    /// * assume correct order of sequence, no consistency checks at this time
    /// * tasks are not distributed to device or actual slave!
    /// </summary>
    class EcTaskList
    {
        #region Tasks

        /// <summary>
        /// enum of task types with all the parameters
        /// 
        /// note: only add new tasks at the end
        /// </summary>
        public enum EType
        {
            /// <summary>
            /// EUnknown is 0 and members are numbered implicitly. Inserting a member therefore
            /// shifts the number of every later member up to the next explicit value, ESlaveBase =
            /// 101.
            /// </summary>
            EUnknown,

            // DeviceTasks, begins at 1 ... 100

            EDeviceBase,
            EEditDeviceSettings,

            EGroupAdd,
            EGroupRemove,
            EGroupEdit,
            EGroupMoveHcToEnd,
            EGroupRemoveHc,

            EAppendSlave,
            EAppendSubSlave,
            EInsertAfterSlave,
            EClearSlaves,
            EInsertSlaveBefore,
            ECopySlave,
            ECutSlave,

            EApplySlaveLink,
            EClearSlaveLink,

            EEnableSlave,
            EDisableSlave,

            EResetEsiData,

            EAppendOnlineSlave,

            ERebuildEni,

            EAddTraceVariable,
            EEditTraceVariable,
            ERemoveTraceVariable,
            EMoveTraceVariable,

            ERebuildTree,

            ECopySlaveWithEccCache,

            EApplySlaveLink2,
            EClearSlaveLink2,

            ECopyEsiSlave, // replaces EResetEsiData but new mode with copy/paste support

            EAppendSlaveById,
            EInsertAfterSlaveById,
            ECopyEsiSlaveById,
            EApplySlaveLink3,
            EClearSlaveLink3,
            EInsertSlaveBeforeById,
            EAppendSubSlaveById,
            

            /// <summary>
            /// With the members above this equals 38. BuildTree and GetSlaveIdx compare only
            /// against ESlaveBase, so device members must stay below 101.
            /// </summary>
            EDeviceEnd,

            // SlaveTasks, begins at 102 max 200

            ESlaveBase = 101,

            /// <summary>
            /// First slave task, with value 102. Every slave task must carry the slave unique id as
            /// its first argument, because BuildTree reads Get(task)[0] for it.
            /// </summary>
            EAddCoeInitCmd,
            EEditCoeInitCmd,
            ERemoveCoeInitCmd,
            EMoveCoeInitCmd,

            EAddPdo,
            EEditPdo,
            ERemovePdo,
            EClearPdos,
            EChangePdoAssignment,
            EMovePdo,

            EEditDc,

            EEditSlaveSettings,

            EAssignSlot,
            EClearSlot,
            EClearAllSlots,

            EEditMdpSettings,
            EChangeMdpModuleName,

            EChangeSlaveName,
            EChangeSlaveAddress,
            EChangeParentLink,

            ERemoveSlave,

            /// <summary>
            /// Queued by EcSlaveCfgXml with [slave id, entry or slot index, sub-index, value].
            /// </summary>
            EXmlSlaveWrite,

            EUpdatePortPhysics,

            EEditEoe,

            EMoveModule,
            ECopyModule,

            EAddAoeInitCmd,
            EEditAoeInitCmd,
            ERemoveAoeInitCmd,
            EMoveAoeInitCmd,

            EEditAoe,

            EEditSyncUnit,

            EAddVariable,
            EDeleteVariable,
            EMoveVariable,

            EAddSoeInitCmd,
            EEditSoeInitCmd,
            ERemoveSoeInitCmd,
            EMoveSoeInitCmd,

            EAddAlias,
            EDeleteAlias,
            EEditAlias,

            EAddAlias2,
            EDeleteAlias2,
            EEditAlias2,

            ESlaveEnd,
        }

        #endregion

        #region EcTask

        /// <summary>
        /// Data holds the serialized arguments and DataAsObj the objects. Either may be null, and
        /// Get fills DataAsObj from Data when needed.
        /// </summary>
        public class EcTask
        {
            public EType Type
            {
                get;
                set;
            }

            public string[] Data
            {
                get;
                set;
            }

            public object[] DataAsObj
            {
                get;
                set;
            }

            public override string ToString()
            {
                return this.Type.ToString();
            }
        }

        #endregion

        #region Construction

        public EcTaskList()
        {
            Items = new List<EcTask>();
        }

        #endregion

        #region Items

        /// <summary>
        /// Order matters: BuildTree walks the items front to back, and it keeps a slave task only
        /// if an earlier device task opened that slave's group.
        /// </summary>
        public List<EcTask> Items { get; set; }

        #endregion

        #region Serializer

        /// <summary>
        /// custom type serializer for our task data
        /// important: RuntimeType.ComputeDisplayName is making a big mess
        /// </summary>
        public EcTypeSerializer Serializer
        {
            get
            {
                return EcTypeSerializer.Instance;
            }
        }

        #endregion

        #region Creation

        /// <summary>
        /// Wraps a single argument so it is stored like a one-element argument list.
        /// </summary>
        public static EcTask Create(EType type, object data)
        {
            return Create(type, new object[] { data });
        }

        /// <summary>
        /// Each argument is serialized on its own with the shared serializer, and the given array
        /// is kept as DataAsObj. Later changes to its elements therefore do not reach Data.
        /// </summary>
        public static EcTask Create(EType type, params object[] data)
        {
            return new EcTask()
            {
                Type = type,
                Data = data.Select(EcTypeSerializer.Instance.Serialize).ToArray(),
                DataAsObj = data
            };
        }

        #endregion

        #region ReplaceTask

        /// <summary>
        /// Rebuilds items as the items before oldTask, then newTasks, then the items after it; for
        /// example, [A,B,C] with B replaced by [X,Y] becomes [A,X,Y,C]. If oldTask is absent,
        /// IndexOf gives -1, so newTasks go in front and every old item follows.
        /// </summary>
        public static void ReplaceTask(List<EcTask> items, EcTask oldTask, EcTask[] newTasks)
        {
            // cut this list into two sub lists (old task in the middle)
            // and insert the newItems between them

            EcTask[] oldItems = items.ToArray();
            int idx = items.IndexOf(oldTask);

            items.Clear();

            // insert old items before:
            for (int i = 0 ; i < idx ; i++)
            {
                items.Add(oldItems[i]);
            }

            // insert new items:
            for (int i = 0; i < newTasks.Length; i++)
            {
                items.Add(newTasks[i]);
            }

            // insert old items after:
            for (int i = idx + 1 ; i < oldItems.Length ; i++)
            {
                items.Add(oldItems[i]);
            }
        }

        #endregion

        #region Add

        /// <summary>
        /// A task without arguments: both Data and DataAsObj are null, so Get cannot deserialize
        /// anything for it.
        /// </summary>
        public void Add(EType type)
        {
            this.Items.Add(new EcTask() { Type = type, Data = null, DataAsObj = null });
        }

        public void Add(EType type, object data)
        {
            this.Items.Add(Create(type, data));
        }

        public void Add(EType type, params object[] data)
        {
            this.Items.Add(Create(type, data));
        }

        /// <summary>
        /// The strings are taken as already serialized. DataAsObj stays null until Get deserializes
        /// them.
        /// </summary>
        public void Add(EType type, string[] data)
        {
            this.Items.Add(new EcTask()
            {
                Type = type,
                Data = data,
                DataAsObj = null,
            });
        }

        #endregion

        #region Get

        /// <summary>
        /// Deserializes lazily and caches the objects on the task, so later calls return the same
        /// array.
        /// </summary>
        public object[] Get(EcTask task)
        {
            if (task.DataAsObj == null)
            {
                task.DataAsObj = task.Data.Select(Serializer.Deserialize).ToArray();
            }

            return task.DataAsObj;
        }

        /// <summary>
        /// Returns the argument position that holds a slave id: 0 for types above ESlaveBase, 1 or
        /// 2 for the listed device tasks, and -1 for everything else, including ESlaveBase itself.
        /// </summary>
        private int GetSlaveIdx(EcTask task)
        {
            if (task.Type > EType.ESlaveBase)
            {
                return 0;
            }

            // old non copy API
            if (task.Type == EType.EAppendSlave || task.Type == EType.EInsertAfterSlave || task.Type == EType.EAppendSubSlave || task.Type == EType.EAppendOnlineSlave)
            {
                return 2;
            }
            else if (task.Type == EType.EInsertSlaveBefore || task.Type == EType.EInsertSlaveBeforeById)
            {
                return 1;
            }
            else if (task.Type == EType.ECopySlave || task.Type == EType.ECopySlaveWithEccCache)
            {
                return 2;
            }

            // new copy API since 1.18
            else if (task.Type == EType.EAppendSlaveById || task.Type == EType.EInsertAfterSlaveById || task.Type == EType.EAppendSubSlaveById)
            {
                return 2;
            }
            else if (task.Type == EType.ECopyEsiSlave || task.Type == EType.ECopyEsiSlaveById)
            {
                return 1;
            }

            return -1;
        }

        /// <summary>
        /// The argument is unboxed straight to uint, so it must have been stored as a uint. A
        /// result of 0 means the type has no slave-id position, and BuildTree then keeps the task
        /// at device level.
        /// </summary>
        public uint GetSlaveId(EcTask task)
        {
            int idx = GetSlaveIdx(task);
            if (idx != -1)
            {
                return (uint)Get(task)[idx];
            }

            return 0;
        }

        /// <summary>
        /// Returns false for types without a slave-id position. Otherwise a new task is built
        /// through Create and stored where the old one was in Items, so the passed task object
        /// keeps the old id and leaves the list. The task must be in Items.
        /// </summary>
        public bool UpdateSlaveId(EcTask task, uint newSlaveId)
        {
            int idx = GetSlaveIdx(task);
            if (idx == -1)
            {
                return false;
            }

            var list = Get(task).ToList();
            list[idx] = newSlaveId;

            // replace items in array!
            int taskIdx = Items.IndexOf(task);
            Items[taskIdx] = Create(task.Type, list.ToArray());

            return true;
        }

        #endregion

        #region Set

        /// <summary>
        /// Sets both forms together so that Data and DataAsObj describe the same arguments.
        /// </summary>
        public void Set(EcTask task, object[] data)
        {
            task.Data = data.Select(Serializer.Serialize).ToArray();
            task.DataAsObj = data;
        }

        #endregion

        #region GenerateHash

        /// <summary>
        /// MD5 over the UTF-8 bytes of the serialized form, turned into a string by
        /// EcTypeConverter; equal serializations give equal hashes.
        /// </summary>
        public string GenerateHash(object data)
        {
            using (var md5 = MD5.Create())
            {
                string serialized = Serializer.Serialize(data);
                return EcTypeConverter.ConvertByteArrayToString(md5.ComputeHash(Encoding.UTF8.GetBytes(serialized)));
            }
        }

        #endregion

        #region Data Types

        /// <summary>
        /// tree built out of our task list
        /// tasks are grouped by their slave ids in order to distribute
        /// the commands 
        /// </summary>
        public EcDeviceTask BuildTree()
        {
            EcDeviceTask deviceTask = new EcDeviceTask();

            foreach (EcTask task in this.Items)
            {
                // A device task with slave id 0 stays on the device. Any other id sends it to the
                // open group for that id, which is created on first use.
                if (task.Type < EType.ESlaveBase)
                {
                    var slaveId = GetSlaveId(task);
                    if (slaveId == 0)
                    {
                        deviceTask.Tasks.Add(task);
                    }
                    else
                    {
                        // find slave task, if not already available, lookup within device task slaves list
                        EcSlaveTask slaveTask = deviceTask.Slaves.FirstOrDefault(s => s.UniqueId == slaveId && !s.Removed);
                        if (slaveTask == null)
                        {
                            // create new slave
                            slaveTask = new EcSlaveTask() { UniqueId = slaveId };
                            deviceTask.Slaves.Add(slaveTask);
                        }
                        slaveTask.Tasks.Add(task);
                    }
                }
                else
                {
                    // Slave tasks, ESlaveBase and above, take the id from argument 0. They are
                    // dropped unless an open group already exists, so they must come after the
                    // device task that introduced the slave.
                    var slaveId = (uint)Get(task)[0];
                    EcSlaveTask slaveTask = deviceTask.Slaves.FirstOrDefault(s => s.UniqueId == slaveId && !s.Removed);
                    if (slaveTask != null)
                    {
                        slaveTask.Tasks.Add(task);
                        // ERemoveSlave closes the group, so a later task with the same id opens a
                        // new one. For example, append slave 5, remove slave 5, append slave 5
                        // gives two groups with UniqueId 5, the first marked Removed.
                        if (task.Type == EType.ERemoveSlave)
                        {
                            slaveTask.Removed = true;
                        }
                    }
                }
            }

            return deviceTask;
        }

        /// <summary>
        /// EcDeviceTask
        /// </summary>
        public class EcDeviceTask
        {
            /// <summary>
            /// Holds device-level tasks in list order, plus one EcSlaveTask per slave group in
            /// order of first appearance.
            /// </summary>
            public EcDeviceTask()
            {
                Tasks = new List<EcTask>();
                Slaves = new List<EcSlaveTask>();
            }

            public override string ToString()
            {
                return string.Format("Slaves={1} Tasks={0}", this.Tasks.Count, this.Slaves.Count);
            }

            public List<EcTask> Tasks { get; set; }
            public List<EcSlaveTask> Slaves { get; set; }
        }

        /// <summary>
        /// EcSlaveTask
        /// processed within slave.ApplyTasks
        /// </summary>
        public class EcSlaveTask
        {
            public EcSlaveTask()
            {
                Tasks = new List<EcTask>();
            }

            public override string ToString()
            {
                string msg = string.Format("Slave [{0}] Tasks={1}", this.UniqueId, this.Tasks.Count);
                if (this.Removed)
                {
                    msg += " [DEL]";
                }
                return msg;
            }

            public List<EcTask> Tasks { get; set; }
            public uint UniqueId
            {
                get;
                set;
            }

            /// <summary>
            /// Set by BuildTree on ERemoveSlave. Removed groups are not matched again, so a reused
            /// id gets a new group.
            /// </summary>
            public bool Removed
            {
                get;
                set;
            }
        }

        #endregion

        #region Debugging

        /// <summary>
        /// Writes every task to Trace with its first position in Items and marks the optional task
        /// with an arrow. Append and insert tasks show arguments 0 and 2, copy and cut tasks
        /// arguments 0 and 1, and slave tasks argument 0, all read through Get.
        /// </summary>
        public void Dump(EcTask task = null)
        {
            Trace.WriteLine("Dump()");
            foreach (var item in this.Items)
            {
                string line = string.Format("[{0:D4}] {1}", this.Items.IndexOf(item), item.Type.ToString());
                if (item == task)
                {
                    line = "--> " + line;
                }

                if (item.Type == EType.EAppendSlave || item.Type == EType.EInsertAfterSlave || item.Type == EType.EAppendOnlineSlave)
                {
                    object[] data = Get(item);
                    line += string.Format(": ParentId={0}, SlaveId={1}", data[0], data[2]);
                }

                if (item.Type == EType.ECopyEsiSlave || item.Type == EType.ECopyEsiSlaveById || item.Type == EType.ECopySlaveWithEccCache || item.Type == EType.ECutSlave)
                {
                    object[] data = Get(item);
                    line += string.Format(": ParentId={0}, SlaveId={1}", data[0], data[1]);
                }

                if (item.Type > EType.ESlaveBase)
                {
                    object[] data = Get(item);
                    line += string.Format(": SlaveId={0}", data[0]);
                }

                Trace.WriteLine("  " + line);
            }
            Trace.WriteLine("Dump() ... done");
        }

        #endregion
    }

}
