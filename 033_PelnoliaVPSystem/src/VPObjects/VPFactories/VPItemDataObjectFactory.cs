/*
 * Creates the item data objects that bind item data to an accessor. VPItemDataObjectFactoryCreator
 * picks the concrete class from the accessor's Context. The object id decides which key is set: a
 * Guid, an int link, or else a plain tag. The factory registers one built-in creator when
 * constructed; since that creator answers every context, the loop ends at the first creator in the
 * list. A missing manager or accessor never yields null; a VPDefaultDataObject whose
 * initialisation does nothing is returned instead.
 */
using System;
using System.Collections.Generic;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
using Pelnolia.VPSystem.VPManagement.Logging;
using static Pelnolia.VPSystem.VPManagement.VPAccessorDataContext;
using Pelnolia.VPSystem.VPObjects.VPData;

namespace Pelnolia.VPSystem.VPObjects.VPFactories
{
    public class VPItemDataObjectFactory
    {
        #region [Fields]

        public static VPItemDataObjectFactory Instance = new VPItemDataObjectFactory();
        private readonly List<VPItemDataObjectFactoryCreator> _creators;

        #endregion

        #region [CTor]

        public VPItemDataObjectFactory()
        {
            _creators = new List<VPItemDataObjectFactoryCreator>();
            // Because the built-in creator is always present, CreateDataObject finds a creator
            // whenever both manager and accessor are given.
            RegisterCreator(new VPItemDataObjectFactoryCreator());
        }

        #endregion

        #region [Methods]

        internal bool RegisterCreator(VPItemDataObjectFactoryCreator creator)
        {
            // No Equals override is shown for the creator, so only the very same instance counts
            // as already registered.
            if (_creators.Contains(creator))
            {
                return false;
            }
            _creators.Insert(0, creator);
            return true;
        }

        /// <summary>
        /// Each call passes a new creator instance, which the duplicate check never matches. So
        /// this adds another built-in creator at the front and returns true.
        /// </summary>
        public bool RegisterCreator()
        {
            return RegisterCreator(new VPItemDataObjectFactoryCreator());
        }

        public VPItemDataObject CreateDataObject(IVPDataAccessor accessor, Object objectId)
        {
            // With no accessor this returns a default object without logging; otherwise the
            // binding manager's DataManagement serves as the manager.
            if (accessor == null)
            {
                return new VPItemDataObjectFactoryCreator.VPDefaultDataObject();
            }
            return CreateDataObject(VPBindingManager.Instance.DataManagement, accessor, objectId);
        }

        public VPItemDataObject CreateDataObject(IVPDataManagement manager, IVPDataAccessor accessor, Object objectId)
        {
            if (manager != null && accessor != null)
            {
                foreach (var creator in _creators)
                {
                    // The built-in creator never returns null and falls back to
                    // VPDefaultDataObject for contexts it does not map.
                    var result = creator.Create(accessor.Context);
                    if (result != null)
                    {
                        result.DataManager = manager;
                        result.Accessor = accessor;

                        // Example: a Guid id sets DataGuid, the int 42 sets DataLink to 42, and a
                        // string or null goes to Tag.
                        if (objectId is Guid)
                        {
                            result.DataGuid = (Guid)objectId;
                        }
                        else if (objectId is int)
                        {
                            result.DataLink = int.Parse(objectId.ToString());
                        }
                        else
                            result.Tag = objectId;
                        return result;
                    }
                }
            }
            // Reached when manager or accessor is null; the caller still gets a usable default
            // object.
            VPLoggingFunctions.Error(Instance, "VPItemDataObjectFactory Error --> return null.");
            return new VPItemDataObjectFactoryCreator.VPDefaultDataObject();
        }

        #endregion

        internal class VPItemDataObjectFactoryCreator
        {
            public virtual VPItemDataObject Create(EVPDataSourceBaseContext context)
            {
                // Several contexts share one class: Modul, Template and DeviceTemplate all produce
                // a VPItemDataObjectDevice.
                switch (context)
                {
                    case EVPDataSourceBaseContext.Item:
                    case EVPDataSourceBaseContext.ParentItem:
                        return new VPItemDataObjectItem();
                    case EVPDataSourceBaseContext.ItemSolution:
                        return new VPItemDataObjectSolution();
                    case EVPDataSourceBaseContext.ItemProject:
                        return new VPItemDataObjectProject();
                    case EVPDataSourceBaseContext.Modul:
                    case EVPDataSourceBaseContext.Template:
                    case EVPDataSourceBaseContext.DeviceTemplate:
                        return new VPItemDataObjectDevice();
                    case EVPDataSourceBaseContext.Component:
                    case EVPDataSourceBaseContext.TemplateItem:
                    case EVPDataSourceBaseContext.ComponentTemplate:
                        return new VPItemDataObjectComponent();
                    case EVPDataSourceBaseContext.ElementGroup:
                    case EVPDataSourceBaseContext.Element:
                    case EVPDataSourceBaseContext.ElementTemplate:
                        return new VPItemDataObjectElement();
                    default:
                        return new VPDefaultDataObject();
                }
            }

            #region [VPDefaultDataObject]

            /// <summary>
            /// Both Init overloads report success and InitSubData does nothing, so callers can
            /// initialise it like any other data object.
            /// </summary>
            internal class VPDefaultDataObject : VPItemDataObject
            {
                public override Guid DataGuid { get; set; }

                public override Int32 DataLink { get; set; }

                public override Boolean Init()
                {
                    return true;
                }

                public override Boolean Init(Int32 subObjectLevel)
                {
                    return true;
                }

                internal override void InitSubData(Int32 subObjectLevel)
                {
                }
            }

            #endregion
        }
    }
}
