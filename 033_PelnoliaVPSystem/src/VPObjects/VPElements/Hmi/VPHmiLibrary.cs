using System.Linq;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi
{
    /// <summary>
    /// The HMI resource library of a project (item type hmiProjectLibrary). It keeps its entries as
    /// sub items, so a project loads and saves the library together with its own data. Editing the
    /// library (IVPHmiLibrary) belongs to the HMI tools, which this program does not ship.
    /// </summary>
    public class VPHmiLibrary : VPElement, IVPExchangeable
    {
        public static bool RegisterCreator()
        {
            return VPElementFactory.Instance.RegisterCreator(new VPHmiLibraryCreator());
        }

        private sealed class VPHmiLibraryCreator : VPElementFactoryCreator
        {
            public override VPElement Create(IVPItemOwner ownerDevice, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data == null) return null;
                if (data.ItemClass.Value == "element" && data.ItemType.Value == VPItemTypeAttribute.TypeAttribute.HmiLibrary)
                {
                    return new VPHmiLibrary(ownerDevice, data, ownerProject);
                }
                return null;
            }
        }

        protected VPHmiLibrary(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
        }

        /// <summary>
        /// Hands the exchange on to the entries and stops at the first one that fails.
        /// </summary>
        public bool Exchange()
        {
            return SubItems.OfType<IVPExchangeable>().All(item => item.Exchange());
        }
    }
}
