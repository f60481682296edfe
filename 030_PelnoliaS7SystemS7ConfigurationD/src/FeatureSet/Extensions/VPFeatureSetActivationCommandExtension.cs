/*
 * Loads item data objects by id through the shared data management and finds CPU components on a
 * device, for use by feature-set activation commands. Both loaders get an identity-bound accessor
 * on the default connector and set its context. They then read the element with the given id and
 * build a data object only when the read reported that same id; otherwise they return null.
 */
namespace Pelnolia.S7System.S7Configuration.Data.FeatureSet.Extensions
{
    using System;
    using System.Linq;

    using Pelnolia.VPSystem.VPManagement;
    using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
    using Pelnolia.VPSystem.VPObjects;
    using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
    using Pelnolia.VPSystem.VPObjects.VPData;
    using Pelnolia.VPSystem.VPObjects.VPFactories;
    using Pelnolia.VPSystem.VPObjects.VPModuls;
    using Pelnolia.VPSystem.VPTypes.Enumeration;

    internal static class VPFeatureSetActivationCommandExtension
    {
        /// <summary>
        /// Reads from the base-template context, so the id must name a template. The result is a
        /// clone of the data object built from it, or null when no element with that id was read.
        /// </summary>
        public static VPItemDataObject GetItemDataObjectFromTemplate(this IVPFeatureSetActivationCommand command, Guid templateGuid)
        {
            IVPDataManagement dataManagement = VPBindingManager.Instance.DataManagement;
            IVPDataAccessor accessor = dataManagement.GetAccessor(
                dataManagement.DefaultConnector,
                VPAccessorDataContext.EVPBindingType.BindByIdentity);

            accessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.BaseTemplate;
            // Stays Guid.Empty unless the read callback runs; the callback keeps the id of the
            // last element it receives.
            var templateId = Guid.Empty;
            var retrieveIdFromDataElement = new Action<IVPDataElement>(item => templateId = item.Id);
            var parameter = new VPDataAccessorReadArguments(templateGuid);

            accessor.ReadData<IVPDataElement>(retrieveIdFromDataElement, parameter);
            // A mismatch means no element with the requested id was read, so no data object is
            // built.
            if (templateId == templateGuid)
            {
                var dataObject = VPItemDataObjectFactory.Instance.CreateDataObject(dataManagement, accessor, templateId);

                dataObject.Init(-1);
                // The caller gets the clone, not the object created on the template accessor, and
                // attribute initialisation runs on the clone.
                var clonedObject = dataObject.Clone();
                clonedObject.InitObjectAttribut();
                return clonedObject;
            }

            return null;
        }

        /// <summary>
        /// Same lookup as the template variant but in the instance context, and the initialised
        /// data object is returned without cloning.
        /// </summary>
        public static VPItemDataObject GetComponentItemDataObject(this IVPFeatureSetActivationCommand command, Guid guid)
        {
            IVPDataManagement dataManagement = VPBindingManager.Instance.DataManagement;
            IVPDataAccessor accessor = dataManagement.GetAccessor(
                dataManagement.DefaultConnector,
                VPAccessorDataContext.EVPBindingType.BindByIdentity);

            accessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.Instance;
            var componentId = Guid.Empty;
            var retrieveIdFromComponent = new Action<IVPDataComponent>(item => componentId = item.Id);
            var parameter = new VPDataAccessorReadArguments(guid);

            accessor.ReadData<IVPDataComponent>(retrieveIdFromComponent, parameter);
            if (componentId == guid)
            {
                var dataObject = VPItemDataObjectFactory.Instance.CreateDataObject(dataManagement, accessor, guid);

                dataObject.Init(-1);
                return dataObject;
            }

            return null;
        }

        public static IVPICmpDynamicCpu GetCpu(this IVPFeatureSetActivationCommand command, IVPDevice device)
        {
            // First CPU component implementing the interface, or null when the device has none.
            return device.CpuComponents.OfType<IVPICmpDynamicCpu>().FirstOrDefault();
        }

        public static ICmpDynamicFieldbusMaster GetMasterCpu(this IVPFeatureSetActivationCommand command, IVPDevice device)
        {
            return device.CpuComponents.OfType<ICmpDynamicFieldbusMaster>().FirstOrDefault();
        }

        public static void OnProjectChanged(this IVPFeatureSetActivationCommand command, IVPDevice device)
        {
            // Registers the device's project as changed after a command changed its elements.
            (device.OwnerProject as VPObject)?.OnObjectChanged(EVPStatusChangeType.Changed);
        }
    }
}
