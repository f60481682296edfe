/*
 * Chooses how VPElement objects are built from item data. Creators are kept newest first. Creators
 * that report a non-empty CreatorGroup are tried first when the data's ItemGroup matches their
 * group, ignoring case; only then is the whole list asked in order. The first non-null result is
 * returned; otherwise a VPDefaultElement is built.
 */
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.VPSystem.VPObjects.VPFactories
{
    public class VPElementFactoryCreator
    {
        #region[Fields]
        private string _creatorGroup = string.Empty;
        #endregion

        #region [Methods]

        /// <summary>
        /// Empty for the base creator, so it is never among GroupCreators; a subclass overrides
        /// this to join a group.
        /// </summary>
        public virtual string CreatorGroup { get { return _creatorGroup; } }

        public virtual VPElement Create(IVPItemOwner ownerDevice, IVPItemDataObject data, IVPProject ownerProject)
        {
            return new VPDefaultElement(ownerDevice, data, ownerProject);
        }

        #endregion

        #region [Factories]

        internal class VPDefaultElement : VPElement
        {
            #region [CTor]
            internal VPDefaultElement(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
                : base(owner, data, ownerProject)
            { }

            #endregion
        }

        #endregion
    }

    public class VPElementFactory
    {
        #region [Fields]

        private readonly List<VPElementFactoryCreator> _creators;

        #region [Properties]

        /// <summary>
        /// Re-evaluated on every access, because Where over the list is lazy.
        /// </summary>
        internal IEnumerable<VPElementFactoryCreator> GroupCreators
        {
            get { return _creators.Where(c => !string.IsNullOrEmpty(c.CreatorGroup)); }
        }
        #endregion

        public static VPElementFactory Instance = new VPElementFactory();

        #endregion

        #region [CTor]

        public VPElementFactory()
        {
            _creators = new List<VPElementFactoryCreator>();
        }

        #endregion

        #region [Methods]

        public bool RegisterCreator(VPElementFactoryCreator creator)
        {
            if (_creators.Contains(creator))
            {
                return false;
            }
            _creators.Insert(0, creator);
            return true;
        }

        public virtual VPElement CreateElement(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
        {
            // Read from the data before any check, so data must not be null here.
            var dataGroup = data.ItemGroup.Value;
            if (!string.IsNullOrEmpty(dataGroup) && GroupCreators.Any())
            {
                // Both sides are upper-cased before comparing, so data group "io" matches creator
                // group "IO".
                var filteredCreators = GroupCreators.Where(c => c.CreatorGroup.ToUpper() == dataGroup.ToUpper()).ToList();
                if (filteredCreators.Any())
                {
                    // Select is lazy, so creators are called one at a time only until the first
                    // non-null element is found.
                    foreach (var element in filteredCreators.Select(creator => creator.Create(owner, data, ownerProject)).Where(result => result != null))
                    {
                        return element;
                    }
                }
            }
            // Group creators are in _creators too, so when their group pass returned null they are
            // asked again here.
            foreach (var element in _creators.Select(creator => creator.Create(owner, data, ownerProject)).Where(result => result != null))
            {
                return element;
            }
            return new VPElementFactoryCreator.VPDefaultElement(owner, data, ownerProject);
        }

        #endregion
    }
}
