/*
 * Mirrors the device's trace variable configuration as a plain list and edits that configuration.
 * Read copies each trace variable from the device dependency data, with its computed bit offset,
 * into Variables. The add, edit, move, remove and clear methods change
 * ConfigDevice.Settings.TraceVariables by position and call Device.UpdateDependencies. After any
 * of them, Read must be called again to refresh Variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using EcResources;

namespace EcEniEngine
{
    public class EcEniDeviceTraceData
    {
        public EcEniDevice Device { get; protected set; }

        public List<Variable> Variables { get; protected set; }

        private EcEniDeviceTraceData(EcEniDevice device)
        {
            Device = device;
            Variables = new List<Variable>();
        }

        /// <summary>
        /// Returns null instead of an instance when AssertArgument returns true for the null-device
        /// check.
        /// </summary>
        public static EcEniDeviceTraceData Create(EcEniDevice device)
        {
            if (EcResources.Logger.InternalError.AssertArgument(device != null, "EcEniDeviceTraceData: device is null!")) return null;

            return new EcEniDeviceTraceData(device);
        }

        public bool Read()
        {
            Variables.Clear();
            // BitOffset is taken from the dependency object, not from the settings, because the
            // settings entries carry no offset.
            foreach (EcDependencyTraceVariable variable in Device.ConfigDevice.Dependency.TraceVariables)
                Variables.Add(new Variable() { Name = variable.Settings.Name, BitSize = variable.Settings.BitSize, DataType = variable.Settings.DataType, BitOffset = variable.BitOffset });

            return true;
        }

        public class Variable
        {
            public string Name { get; set; }

            public uint BitOffset { get; set; }

            public uint BitSize { get; set; }

            public string DataType { get; set; }
        }

        /// <summary>
        /// Only name, bit size and data type are stored; the BitOffset of the passed variable is
        /// not copied into the settings.
        /// </summary>
        public bool AddVariable(Variable variable)
        {
            Device.ConfigDevice.Settings.TraceVariables.Add(new EcConfigDeviceTraceVariable() { Name = variable.Name, BitSize = variable.BitSize, DataType = variable.DataType });

            Device.UpdateDependencies();

            return true;
        }

        public bool EditVariable(int idx, string name)
        {
            Device.ConfigDevice.Settings.TraceVariables[idx].Name = name;

            Device.UpdateDependencies();

            return true;
        }

        /// <summary>
        /// With tryOnly the list is left unchanged and the result says whether idx + step is a
        /// valid position; for 3 entries, idx 0 with step -1 gives false. Otherwise the entries at
        /// idx and idx + step swap places, so idx 1 with step 1 swaps the second and third entries.
        /// </summary>
        public bool MoveVariable(int idx, int step, bool tryOnly = false)
        {
            if (tryOnly)
            {
                if ((idx + step >= 0) && (idx + step < Device.ConfigDevice.Settings.TraceVariables.Count))
                    return true;
                else
                    return false;
            }

            EcConfigDeviceTraceVariable tmp = Device.ConfigDevice.Settings.TraceVariables[idx];

            Device.ConfigDevice.Settings.TraceVariables[idx] = Device.ConfigDevice.Settings.TraceVariables[idx + step];
            Device.ConfigDevice.Settings.TraceVariables[idx + step] = tmp; 
            
            Device.UpdateDependencies();

            return true;
        }

        public bool RemoveVariable(int idx)
        {
            Device.ConfigDevice.Settings.TraceVariables.Remove(Device.ConfigDevice.Settings.TraceVariables[idx]);

            Device.UpdateDependencies();

            return true;
        }

        /// <summary>
        /// UpdateDependencies runs only when there was something to clear; the result is true
        /// either way.
        /// </summary>
        public bool ClearVariables()
        {
            if (Device.ConfigDevice.Settings.TraceVariables.Count > 0)
            {
                Device.ConfigDevice.Settings.TraceVariables.Clear();

                Device.UpdateDependencies();
            }

            return true;
        }
    }
}
