/*
 * Models one IDevice transfer region as a bindable view model: its direction, slot, length and
 * start addresses, and the names and ids derived from them. Both Direction and the Input/Output
 * label follow IsDeviceOutput, and the caller's swappedIos flag can invert the label. The comment
 * is shared with the linked IDevice submodule when one is given and is kept locally otherwise.
 */
using System;
using System.Windows;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations;
using Pelnolia.Fieldbus.VPProfinet.Languages;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.Fieldbus.VPProfinet.Model.IDevice
{
    public class VPPnIdeviceTransferregion : VPViewModelBase, IVPPnIdeviceTransferregion
    {
        #region Private Fields

        private const string InputString = "Input";
        private const string OutputString = "Output";
        private uint _length;
        private uint _deviceStartAddress;
        private int _slotNumber;
        private uint? _controllerStartAdress;
        private int _slotNumberController;
        private bool _isDeviceOutput;
        #endregion

        /// <summary>
        /// Maps IsDeviceOutput to a label and inverts it when swappedIos is true: a device output
        /// reads "Output" normally and "Input" when swapped, and a device input the reverse.
        /// </summary>
        public string TypeString(bool swappedIos)
        {
            if (!swappedIos)
            {
                return IsDeviceOutput == false ? InputString : OutputString;
            }
            else
            {
                return IsDeviceOutput == true ? InputString : OutputString;
            }
        }

        public VPProfinetIdeviceConfiguration OwnerIdeviceConfig { get; }

        public VPProfinetIdeviceElementIo Submodule { get; }

        /// <summary>
        /// Tells the User, wich Direction in the IO-Configuration this transferregion has
        /// </summary>
        public bool IsDeviceOutput
        {
            get { return _isDeviceOutput; }
            set
            {

                // Direction is computed from this flag, so its change is announced here too, but
                // only when SetProperty reports that the value actually changed.
                if (SetProperty(ref _isDeviceOutput, value))
                {


                    RaisePropertyChanged(nameof(Direction));
                }

            }
        }
        public uint SubslotNo { get; set; }


        public int SlotNumber
        {
            get { return _slotNumber; }
            set
            {
                if (SetProperty(ref _slotNumber, value))
                {
                    RaisePropertyChanged(nameof(SlotNumber));
                }
            }
        }

        /// <summary>
        /// Offsets the subslot number by 1000, so the default SubslotNo of 1 gives 1001 and subslot
        /// 3 gives 1003.
        /// </summary>
        public uint SubmoduleIdentNumber => SubslotNo + 1000;

        public uint Length
        {
            get { return _length; }
            set
            {
                if (SetProperty(ref _length, value))
                {
                    RaisePropertyChanged(nameof(Length));
                }
            }
        }

        public uint DeviceStartAdress
        {
            get { return _deviceStartAddress; }
            set
            {
                if (SetProperty(ref _deviceStartAddress, value))
                {
                    RaisePropertyChanged(nameof(DeviceStartAdress));
                }
            }
        }

        public uint? ControllerStartAddress
        {
            get { return _controllerStartAdress; }
            set
            {
                SetProperty(ref _controllerStartAdress, value);
            }
        }

        /// <summary>
        /// If this submodule reserves PI/PQ-Area on the slave, there is a matching 
        /// Submodule on the IDevice-Side. Since they share their place in memory, they also share their comment
        /// </summary>
        public string Comment
        {
            get
            {
                // With a linked submodule the text is read from it and the local field is ignored;
                // without one the local field, empty by default, is used.
                return Submodule == null ? _comment : Submodule?.Comment;
            }
            set
            {
                // A differing value is written only to the linked submodule, and the setter
                // returns before touching the local field; an equal value or a missing submodule
                // falls through to the local store.
                if (Submodule != null && !string.Equals(Submodule.Comment, value))
                {
                    Submodule.Comment = value;
                    RaisePropertyChanged("Comment");
                    RaisePropertyChanged(nameof(Comment));
                    return;
                }
                SetProperty(ref _comment, value);
            }
        }

        public int SlotNumberController
        {
            get { return _slotNumberController; }
            set
            {
                SetProperty(ref _slotNumberController, value);
            }
        }


        /// <summary>
        /// Suffix shared by TextId and CommentId, e.g. SubslotNo 3 gives "IDS_3" and the text id
        /// "TID_Name_IDevice_SubMod_IDS_3".
        /// </summary>
        public string IdSubmoduleItem => $"IDS_{SubslotNo}";

        public string TextId => "TID_Name_IDevice_SubMod_" + IdSubmoduleItem;
        public string CommentId => "TID_Info_IDevice_SubMod_" + IdSubmoduleItem;

        public string SubmoduleName(bool swappedIos)
        {

            // Example: Length 16, IsDeviceOutput false, swappedIos false and SubslotNo 3 give
            // "16_Input_SubmoduleNo3".
            return $"{Length}_{TypeString(swappedIos)}_SubmoduleNo{SubslotNo}";

        }
        private string _comment = string.Empty;

        /// <summary>
        /// Picks one of two localized texts by id depending on IsDeviceOutput; it has no backing
        /// field and is refreshed through the IsDeviceOutput setter.
        /// </summary>
        public string Direction => IsDeviceOutput == false
            ? VPProfinetLanguageManager.Instance.GetText(62400008)
            : VPProfinetLanguageManager.Instance.GetText(62400009);

        public VPPnIdeviceTransferregion(VPProfinetIdeviceConfiguration ownerIdeviceConfig, VPProfinetIdeviceElementIo submodule)
        {
            OwnerIdeviceConfig = ownerIdeviceConfig;
            Submodule = submodule;
            SubslotNo = 1;
        }

    }
}
