/*
 * Keeps the ordered, user-edited list of trace variables for one EcDevice and keeps the device
 * informed of every change. Adding, removing, clearing and moving variables, and EditVariable,
 * each post EOnTraceDataTabChanged to the device notifier and then call UpdateDependencies(false).
 * Static helpers relate these variables to the ENI-side trace data: by bit offset for lookup, by
 * list position for the absolute offset, and by copying fields for creation. Instances come only
 * from Create, which rejects a null device.
 */
namespace EcCore
{
    using EcEniEngine;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;

    public class EcDeviceCfgTraceData
    {
        /// <summary>
        /// Plain settings record; the XmlType attribute gives it the element name TraceVariable
        /// when it is serialized with XmlSerializer.
        /// </summary>
        [System.Xml.Serialization.XmlType("TraceVariable")]
        public class Variable
        {
            public string Name { get; set; }
            public uint BitOffset { get; set; }
            public uint BitSize { get; set; }
            public string DataType { get; set; }
            /// <summary>
            /// Besides marking direction, IsInput decides whether FindEniVariable can find a match
            /// at all.
            /// </summary>
            public bool IsInput { get; set; }
        }

        #region Constructor

        /// <summary>
        /// Fixed at construction; every mutating method reports through its Notifier and
        /// UpdateDependencies.
        /// </summary>
        private readonly EcDevice _device;

        public EcDevice Device
        {
            get { return this._device; }
        }

        /// <summary>
        /// Order matters: MoveVariable swaps positions, and CalcAbsoluteBitOffsetOfVariable uses a
        /// variable's position as the index into the ENI variable list.
        /// </summary>
        public List<Variable> Variables { get; set; }

        private EcDeviceCfgTraceData(EcDevice device)
        {
            if (EcResources.Logger.InternalError.AssertArgument(device != null, "EcDeviceCfgTraceData.EcDeviceCfgTraceData(): device is null!"))
            {
                return;
            }

            this._device = device;
            this.Variables = new List<Variable>();
        }
        #endregion

        #region Functions

        /// <summary>
        /// A true result from AssertArgument means the check failed, so a null device logs an
        /// internal error and yields null.
        /// </summary>
        public static EcDeviceCfgTraceData Create(EcDevice device)
        {
            if (EcResources.Logger.InternalError.AssertArgument(device != null, "EcDeviceCfgTraceData: device is null!"))
            {
                return (null);
            }

            return new EcDeviceCfgTraceData(device);
        }

        /// <summary>
        /// Returns the first ENI trace variable whose BitOffset equals the given variable's, or
        /// null. The !variable.IsInput term does not depend on the candidate, so for an input
        /// variable nothing matches and the result is null; null arguments also give null.
        /// </summary>
        public static EcEniDeviceTraceData.Variable FindEniVariable(EcEniDevice eniDevice, Variable variable)
        {
            if (EcResources.Logger.InternalError.AssertArgument(eniDevice != null, "EcDeviceCfgTraceData.FindEniVariable(): eniDevice is null!"))
            {
                return null;
            }

            if (EcResources.Logger.InternalError.AssertArgument(variable != null, "EcDeviceCfgTraceData.FindEniVariable(): variable is null!"))
            {
                return null;
            }

            return eniDevice.TraceData.Variables.FirstOrDefault(c => c.BitOffset == variable.BitOffset && !variable.IsInput);
        }

        /// <summary>
        /// Copies Name, BitOffset, BitSize and DataType into a new ENI variable; IsInput is not
        /// copied.
        /// </summary>
        public static EcEniDeviceTraceData.Variable CreateEniVariable(Variable variable)
        {
            if (EcResources.Logger.InternalError.AssertArgument(variable != null, "EcDeviceCfgTraceData.CreateEniVariable(): variable is null!"))
            {
                return null;
            }

            return new EcEniDeviceTraceData.Variable
            {
                Name = variable.Name,
                BitOffset = variable.BitOffset,
                BitSize = variable.BitSize,
                DataType = variable.DataType
            };
        }

        /// <summary>
        /// Appends at the end with no check for duplicates, then notifies and refreshes
        /// dependencies; always returns true. With duplicates, IndexOf-based lookups find the first
        /// copy.
        /// </summary>
        public bool AddVariable(Variable variable)
        {
            this.Variables.Add(variable);
            this._device.Notifier.Add(NotificationCode.EOnTraceDataTabChanged, null);
            this._device.UpdateDependencies(false);

            return true;
        }

        /// <summary>
        /// Leaves the list unchanged; it only posts the change notification and refreshes
        /// dependencies, and always returns true.
        /// </summary>
        public bool EditVariable(Variable variable)
        {
            this._device.Notifier.Add(NotificationCode.EOnTraceDataTabChanged, null);
            this._device.UpdateDependencies(false);

            return true;
        }

        /// <summary>
        /// Tests only whether index plus step stays inside the list; nothing is changed or
        /// notified. Example: with 3 variables and the variable at index 2, step 1 gives 3, out of
        /// range, so false; step -2 gives 0, so true.
        /// </summary>
        public bool CanMoveVariable(Variable variable, int step)
        {
            return this.MoveVariableInt(variable, step, tryOnly: true);
        }

        /// <summary>
        /// Performs the move and logs an internal error when MoveVariableInt returns false, which
        /// happens when the variable is not in the list.
        /// </summary>
        public void MoveVariable2(Variable variable, int step)
        {
            EcResources.Logger.InternalError.Assert(this.MoveVariableInt(variable, step, tryOnly: false), "EcDeviceCfgTraceData.MoveVariable2(" + variable.Name + ") failed");
        }

        [Obsolete("MoveVariable is deprecated, please use MoveVariable2 instead.")]
        public bool MoveVariable(Variable variable, int step, bool tryOnly = false)
        {
            return MoveVariableInt(variable, step, tryOnly);
        }

        /// <summary>
        /// IndexOf uses Equals, which Variable does not override, so the match is by reference; -1
        /// means not found and gives false for both the check and the move.
        /// </summary>
        private bool MoveVariableInt(Variable variable, int step, bool tryOnly = false)
        {
            int index = this.Variables.IndexOf(variable);

            if (index == -1)
            {
                return false;
            }

            return this.MoveVariable(index, step, tryOnly);
        }

        /// <summary>
        /// With tryOnly the bounds test is the whole job. Otherwise it swaps the entries at idx and
        /// idx+step, so step need not be ±1: step 2 from index 0 swaps items 0 and 2 and leaves
        /// item 1 in place. This path makes no bounds test, so an out-of-range target throws
        /// ArgumentOutOfRangeException from the list indexer before anything is changed or
        /// notified.
        /// </summary>
        private bool MoveVariable(int idx, int step, bool tryOnly = false)
        {
            if (tryOnly)
            {
                if ((idx + step >= 0) && (idx + step < this.Variables.Count))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            var temp = this.Variables[idx];
            this.Variables[idx] = this.Variables[idx + step];
            this.Variables[idx + step] = temp;

            this._device.Notifier.Add(NotificationCode.EOnTraceDataTabChanged, null);
            this._device.UpdateDependencies(false);

            return true;
        } 
        #endregion

        /// <summary>
        /// Removes the first matching entry; still notifies and returns true when the variable was
        /// not in the list.
        /// </summary>
        public bool RemoveVariable(Variable variable)
        {
            this.Variables.Remove(variable);
            this._device.Notifier.Add(NotificationCode.EOnTraceDataTabChanged, null);
            this._device.UpdateDependencies(false);

            return true;
        }

        /// <summary>
        /// Notifies even when the list was already empty.
        /// </summary>
        public bool ClearVariables()
        {
            this.Variables.Clear();
            this._device.Notifier.Add(NotificationCode.EOnTraceDataTabChanged, null);
            this._device.UpdateDependencies(false);

            return true;
        }

        /// <summary>
        /// Maps a configured variable to its ENI counterpart by list position, not by name or
        /// offset: the variable at index 2 of device.TraceData.Variables yields the BitOffset of
        /// ENI entry 2. Returns 0 for null arguments, a missing ENI device or a variable not in the
        /// list.
        /// </summary>
        public static uint CalcAbsoluteBitOffsetOfVariable(EcDevice device, Variable variable)
        {
            if (EcResources.Logger.InternalError.AssertArgument(variable != null, "EcDeviceCfgTraceData.CalcAbsoluteBitOffsetOfVariable(): variable is null!"))
            {
                return (0);
            }

            if (EcResources.Logger.InternalError.AssertArgument(device != null, "EcDeviceCfgTraceData.CalcAbsoluteBitOffsetOfVariable(): device is null!"))
            {
                return (0);
            }

            EcEniDevice eniDevice = device.ProcessImage.GetDevice();
            if (eniDevice == null) 
            { 
                return (0); 
            }
            
            int index = device.TraceData.Variables.IndexOf(variable);
            if (index == -1)
            {
                return (0);
            }
            
            // The ENI list must have at least as many entries as the configured list; a shorter
            // one makes this indexer throw.
            return eniDevice.TraceData.Variables[index].BitOffset;
        }
    }
}
