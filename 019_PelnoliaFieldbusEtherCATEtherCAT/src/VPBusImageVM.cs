/*
 * Exposes the slave list of the parent's current configuration, plus input and output image sizes
 * fixed when the object is created. Slaves yields null while the parent or its configuration is
 * missing.
 */
using System.Collections.ObjectModel;

using Pelnolia.Fieldbus.VPEtherCAT.Model.AddressManager;
using Pelnolia.VPSystem.VPObjects;


namespace Pelnolia.Fieldbus.EtherCAT.EtherCATManager
{
    public class VPBusImageVM : VPObject
    {
        public VPModelView ParentVm { get; set; }

        public ObservableCollection<VPEcSlaveVm> Slaves
        {
            get
            {
                if (ParentVm == null)
                {
                    return null;
                }
                if (ParentVm.EthercatConfiguration == null)
                {
                    return null;
                }
                return ParentVm.EthercatConfiguration.AdressManager.Slaves;
            }
        }
        public int InputImageSize { get; set; }
        public int OutputImageSize { get; set; }
    }
}
