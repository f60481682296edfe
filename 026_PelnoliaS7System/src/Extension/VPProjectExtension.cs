/*
 * Extension methods on IVPProject that find the S7 project object or the S7 hardware configuration
 * belonging to a CPU. Each returns null or default when the project is null, and otherwise reads
 * the CpuComponents of a CPU device, taking the first CPU's object. The component-based lookups
 * first search CPU devices whose own Components include the component. If that finds nothing, they
 * fall back to other owners: fieldbus slaves for the S7 project, or an owning CPU 300 device for
 * the hardware configuration.
 */
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using System.Linq;

namespace Pelnolia.S7System.Extension
{
    public static class VPProjectExtension
    {
        /// <summary>
        /// Looks only at the active device and returns the IElemS7Project of its first CPU
        /// component, or null when there is no active device or no CPU component.
        /// </summary>
        public static IElemS7Project GetS7ProjectInstance(this IVPProject project)
        {
            if (project == null)
            {
                return null;
            }

            if (project.ActiveDevice == null)
            {
                return null;
            }

            return project.ActiveDevice.CpuComponents
                                       .Select(cpu => cpu.IElemS7Project)
                                       .FirstOrDefault();
        }

        /// <summary>
        /// OfType&lt;T&gt; drops entries that are null or not a T, so a later CPU's project is
        /// returned when the first one does not match.
        /// </summary>
        public static T GetS7ProjectInstance<T>(this IVPProject project)
        {
            if (project == null ||
                project.ActiveDevice == null)
            {
                return default(T);
            }

            return project.ActiveDevice.CpuComponents
                                       .Select(cpu => cpu.IElemS7Project)
                                       .OfType<T>()
                                       .FirstOrDefault();
        }


        public static IElemS7Project GetS7ProjectInstance(this IVPProject project, IVPComponent component)
        {
            if (project == null)
            {
                return null;
            }

            // The static Equals also tolerates a null component. A matching device whose first CPU
            // has a null project gives null here, which also leads into the fallback search below.
            var result = project.CpuDevices
                                .Where(cpuDevice => cpuDevice.Components.Any(cmp => Equals(cmp, component)))
                                .Select(cpuDevice => cpuDevice.CpuComponents
                                                              .Select(cpu => cpu.IElemS7Project)
                                                              .FirstOrDefault())
                                .FirstOrDefault();

            // Walks every fieldbus slave under every master of every CPU device, matching by
            // reference, and answers with the first project of the CPU device that owns that
            // master.
            if (result == null)
            {
                foreach (var cpuDevice in project.CpuDevices)
                {
                    foreach (var fieldbusMasterComponent in cpuDevice.FieldbusMasters)
                    {
                        foreach (var master in fieldbusMasterComponent.MasterElements)
                        {
                            // The foreach casts each slave to VPDevice, so a slave of any other
                            // type throws InvalidCastException.
                            foreach (VPDevice slave in master.FieldbusConfiguration.Slaves)
                            {
                                foreach (var cmp in slave.Components)
                                {
                                    if (cmp == component)
                                    {
                                        return cpuDevice.CpuComponents
                                                        .Select(cpu => cpu.IElemS7Project)
                                                        .FirstOrDefault();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        public static IVPIElemS7HardwareConfiguration GetHWConfigProjectInstance(this IVPProject project, IVPComponent component)
        {
            if (project == null)
            {
                return null;
            }

            // A CPU component answers with its own hardware configuration, without any device
            // search.
            if (component is ICmpCpu cpuComponent)
            {
                return cpuComponent.S7HardwareConfigurationProject;
            }

            var result = project.CpuDevices
                                .Where(cpuDevice => cpuDevice.Components.Any(cmp => Equals(cmp, component)))
                                .Select(cpuDevice => cpuDevice.CpuComponents
                                                              .Select(cpu => cpu.S7HardwareConfigurationProject)
                                                              .FirstOrDefault())
                                .FirstOrDefault();

            if (result == null)
            {
                // The fallback applies only to a VPComponent owned by a VPCpu300Device.
                if (component is VPComponent vpComponent)
                {
                    if (vpComponent.ItemOwner is VPCpu300Device cpu300Device)
                    {
                        // ElementAt(0) needs at least one entry in Plcs, and the null check covers
                        // only a null first entry.
                        var plc = cpu300Device.Plcs.ElementAt(0);
                        if (plc != null)
                        {
                            return plc.S7HardwareConfigurationProject;
                        }
                    }
                }
            }

            return result;
        }
    }
}
