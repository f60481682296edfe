/*
 * Turns item data into VPItem objects. Items classed "component" or "element" are handed to
 * VPComponentFactory and VPElementFactory. Every other class goes through this factory's creators,
 * newest first, stopping at the first non-null result. Each call with data advances the global
 * progress value once.
 */
using System.Collections.Generic;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using static Pelnolia.VPSystem.VPObjects.VPProjectManagement.VPProjectSolution;

namespace Pelnolia.VPSystem.VPObjects.VPFactories
{
    public class VPItemFactoryCreator
    {
        #region [Methods]

        public virtual VPItem Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
        {
            return new VPDefaultItem(owner, data, ownerProject);
        }

        #endregion

        #region [Factories]

        internal class VPDefaultItem : VPItem
        {
            #region [CTor]
            internal VPDefaultItem(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
                : base(owner, data, ownerProject)
            { }

            #endregion
        }

        #endregion
    }

    public class VPItemFactory
    {
        #region [Fields]

        public static VPItemFactory Instance = new VPItemFactory();
        private readonly List<VPItemFactoryCreator> _creators;

        #endregion

        #region [CTor]

        public VPItemFactory() 
        { 
            _creators = new List<VPItemFactoryCreator>();
            // Registered first, so it ends up last in the list. Because creators are inserted at
            // the front, VPProjectSolutionCreator and any later creators are asked before it.
            RegisterCreator(new VPItemFactoryCreator());
            RegisterCreator(new VPProjectSolutionCreator());
        }

        #endregion

        #region [Methods]

        public bool RegisterCreator(VPItemFactoryCreator creator)
        {
            if (_creators.Contains(creator)) 
            {
                return false;
            }
            _creators.Insert(0, creator);
            return true;
        }

        public virtual VPItem CreateItem(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
        {
            if (data != null)
            {
                // Counted before dispatch, so components and elements advance the progress too.
                VPBindingManager.Instance.GlobalProgressExtensionInstance.IncrementProgressValue();
                var classification = data.ItemClass.Value;
                // Matching is case-sensitive, so "Component" falls to the default branch.
                switch (classification)
                {
                    case "component":
                        return VPComponentFactory.Instance.CreateComponent(owner, data, ownerProject);
                    case "element":
                        return VPElementFactory.Instance.CreateElement(owner, data, ownerProject);
                    default:
                        // The default creator always returns an item, so this loop yields a result
                        // whenever data is present.
                        foreach (var creator in _creators)
                        {
                            var result = creator.Create(owner, data, ownerProject);
                            if (result != null)
                            {
                                return result;
                            }
                        }
                        break;
                }
            }
            // Reached with null data; an error is logged and the caller receives null.
            VPLoggingFunctions.Error(Instance, "Factory Error --> return null.");
            return null;
        }

        #endregion
    }
}
