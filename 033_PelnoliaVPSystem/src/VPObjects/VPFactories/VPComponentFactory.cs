/*
 * Builds VPComponent objects from item data through a list of pluggable creators. Creators
 * registered later are asked first and the first non-null result wins. When the list is empty, or
 * every creator returns null, a VPDefaultComponent is created.
 */
using System.Collections.Generic;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.VPSystem.VPObjects.VPFactories
{
    public class VPComponentFactoryCreator
    {
        #region [Methods]

        /// <summary>
        /// The base creator always returns a component, so any creator of this exact type ends the
        /// search in CreateComponent; a subclass returns null to pass to the next one.
        /// </summary>
        public virtual VPComponent Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
        {
            return new VPDefaultComponent(owner, data, ownerProject);
        }

        #endregion

        #region [Factories]

        internal class VPDefaultComponent : VPComponent
        {
            #region [CTor]
            internal VPDefaultComponent(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
                : base(owner, data, ownerProject)
            { }

            #endregion
        }

        #endregion
    }

    public class VPComponentFactory
    {
        #region [Fields]

        public static VPComponentFactory Instance = new VPComponentFactory();
        private List<VPComponentFactoryCreator> _creators;

        #endregion

        #region [CTor]

        public VPComponentFactory() 
        { 
            _creators = new List<VPComponentFactoryCreator>();
        }

        #endregion

        #region [Methods]

        public bool RegisterCreator(VPComponentFactoryCreator creator)
        {
            // No Equals override is shown for creators, so this check catches only the same
            // instance being registered twice.
            if (_creators.Contains(creator)) 
            {
                return false;
            }
            // Inserting at the front gives the newest creator priority: registering A and then B
            // asks B before A.
            _creators.Insert(0, creator);
            return true;
        }

        internal virtual VPComponent CreateComponent(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
        {
            foreach (var creator in _creators)
            {
                var result = creator.Create(owner, data, ownerProject);
                if (result != null)
                {
                    return result;
                }
            }
            return new VPComponentFactoryCreator.VPDefaultComponent(owner, data, ownerProject);
        }

        #endregion
    }
}
