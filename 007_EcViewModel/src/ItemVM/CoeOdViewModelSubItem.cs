/*
 * Item view model holding a sub-index as a uint and a string, built under a parent CoeOdViewModel.
 */
namespace EcViewModel.ItemVM
{
    public class CoeOdViewModelSubItem : CoeOdViewModelItemBase
    {
        public uint SubIndex { get; set; }

        /// <summary>
        /// Set independently of SubIndex; nothing here keeps the two values matching.
        /// </summary>
        public string SubIndexAsString { get; set; }

        public CoeOdViewModelSubItem(TreeVM.DeviceViewModel deviceVm, CoeOdViewModel parent) : base(deviceVm, parent)
        {
        }
    }
}
