/*
 * Mirrors the device's ENI trace variables into a read-only list and routes every change to them
 * through the device task list. Read copies the ENI variables. AddVariable, EditVariable,
 * MoveVariable and RemoveVariable each queue a task and then call UpdateDependencies, leaving the
 * ENI data itself to the task processing. FindEniVariable links a local variable back to its ENI
 * counterpart by bit offset, which MoveVariable needs in order to find the variable's position.
 */
#region Using
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EcEniEngine;
using EcMasterDotNet;
using EcResources;
using System;
using Logger = EcResources.Logger;
#endregion

namespace EcCore.UpgradeV15
{
    #region class EcDeviceCfgTraceData
    public class EcDeviceCfgTraceData
    {
        #region Inner Types
        public class Variable
        {
            public string Name { get; set; }
            public uint BitOffset { get; set; }
            public uint BitSize { get; set; }
            public string DataType { get; set; }
            public bool IsInput { get; set; }
        }
        #endregion

        #region Fields
        private readonly EcDevice _device;
        #endregion

        #region Properties
        public EcDevice Device {
            get { return _device; }
        }
        /// <summary>
        /// Replaced as a whole by Read, never edited in place.
        /// </summary>
        public ReadOnlyCollection<Variable> Variables { get; set; }
        #endregion

        #region Constructor
        private EcDeviceCfgTraceData(EcDevice device)
        {
            _device = device;
            Variables = new List<Variable>().AsReadOnly();
        }
        #endregion

        #region Create
        public static EcDeviceCfgTraceData Create(EcDevice device)
        {
            if (Logger.InternalError.AssertArgument(device != null, "EcDeviceCfgVariables: device is null!"))
                return null;
            return new EcDeviceCfgTraceData(device);
        }
        #endregion

        #region Load/Save

        /// <summary>
        /// When the device has no ENI device, the method returns true without touching Variables,
        /// so any earlier list stays. Each copied variable gets IsInput false whatever the source
        /// holds.
        /// </summary>
        public bool Read()
        {
            var variables = new List<Variable>();

            if (_device.EniDevice == null)
                return true;

            foreach (var variable in _device.EniDevice.TraceData.Variables)
            {
                var temp = new Variable()
                {
                    Name = variable.Name,
                    BitOffset = variable.BitOffset,
                    BitSize = variable.BitSize,
                    DataType = variable.DataType,
                    IsInput = false
                };
                variables.Add(temp);
            }

            Variables = variables.AsReadOnly();
            return true;
        }
       
        /// <summary>
        /// Matches on bit offset alone and returns the first hit. The condition also requires
        /// variable.IsInput to be false, so for an input variable the result is always null.
        /// </summary>
        public static EcEniDeviceTraceData.Variable FindEniVariable(EcEniDevice eniDevice, Variable variable)
        {
            if (Logger.InternalError.AssertArgument(eniDevice != null,
                "EcEniDeviceTraceData.FindEniVariable(): eniDevice is null!"))
                return null;
            if (Logger.InternalError.AssertArgument(variable != null,
                "EcEniDeviceTraceData.FindEniVariable(): variable is null!"))
                return null;

            return eniDevice.TraceData.Variables.FirstOrDefault(c => c.BitOffset == variable.BitOffset && !variable.IsInput);
        }

        /// <summary>
        /// Copies every field except IsInput, which the ENI variable does not receive.
        /// </summary>
        public static EcEniDeviceTraceData.Variable CreateEniVariable(Variable variable)
        {
            if (Logger.InternalError.AssertArgument(variable != null,
                "EcEniDeviceTraceData.CreateEniVariable(): variable is null!"))
                return null;

            return new EcEniDeviceTraceData.Variable()
            {
                Name = variable.Name,
                BitOffset = variable.BitOffset,
                BitSize = variable.BitSize,
                DataType = variable.DataType
            };
        }

        /// <summary>
        /// Always returns true; the outcome of the queued task is not known at this point.
        /// </summary>
        public bool AddVariable(Variable variable)
        {
            _device.TaskList.Add(EcTaskList.EType.EAddTraceVariable, new object[] {variable});

            _device.UpdateDependencies(false);
            return true;
        }

        public bool EditVariable(Variable variable)
        {
            _device.TaskList.Add(EcTaskList.EType.EEditTraceVariable, new object[] { variable});

            _device.UpdateDependencies(false);
            return true;
        }

        /// <summary>
        /// Returns false when the variable has no ENI counterpart matched by offset. With tryOnly,
        /// the ENI trace data is asked directly (third argument true) and its answer is returned,
        /// with no task queued. Otherwise the move by step is queued and true is returned.
        /// </summary>
        public bool MoveVariable(Variable variable, int step, bool tryOnly = false)
        {
            var eniVariable = FindEniVariable(_device.EniDevice, variable);
            if (eniVariable == null)
                return false;

            var index = _device.EniDevice.TraceData.Variables.IndexOf(eniVariable);
            if (index == -1)
                return false;

            if (tryOnly)
            {
                return _device.EniDevice.TraceData.MoveVariable(index, step, true);
            }

            _device.TaskList.Add(EcTaskList.EType.EMoveTraceVariable, new object[] { variable, step });
            _device.UpdateDependencies(false);
            return true;
        }

        /// <summary>
        /// Like AddVariable, queues the task and reports true without checking the outcome.
        /// </summary>
        public bool RemoveVariable(Variable variable)
        {
            _device.TaskList.Add(EcTaskList.EType.ERemoveTraceVariable, new object[] {variable});

            _device.UpdateDependencies(false);
            return true;
        }

        #endregion
    }
    #endregion
}
