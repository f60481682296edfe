/*
 * Keeps the creation and modification user and time of an item data object in view-model
 * properties and writes them back into the item's Definitions. The constructor reads the stored
 * values and fills gaps with the current user and time. It writes the cleaned values back and then
 * restores the item's previous status. Exchange stamps new values depending on the item status and
 * flags, then writes again. Dispose drops the item reference, after which nothing can be written.
 */
using System;

using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Block;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.Types
{
    public class VPItemChangeInfo : VPViewModelBase, IVPItemChangeInfo, IVPExchangeable, IDisposable
    {
        private IVPItemDataObject _itemData;
        private string _creationUser;
        private DateTime _creationTime;
        private string _modificationUser;
        private DateTime _modificationTime;
        /// <summary>
        /// Set once in the constructor: true for block types SDB, SFC and SFB. These blocks never
        /// get their creation info replaced in Exchange.
        /// </summary>
        private readonly bool IsSystemBlock;
        /// <summary>
        /// True when the item's "know_how_protect" value is above zero. Like system blocks, such
        /// items keep their creation info.
        /// </summary>
        private readonly bool IsKnowHowProtected;
        private bool _disposedValue;
        /// <summary>
        /// When false, Exchange leaves the modification user and time unchanged. The creation-info
        /// rule does not depend on this flag.
        /// </summary>
        public bool UpdateChangeInfo { get; set; } = true;

        public string CreationUser
        {
            get { return this._creationUser; }
            set
            {
                // Equal values return early, so PropertyChanged fires only on a real change. The
                // other three setters follow the same pattern.
                if (this._creationUser == value)
                    return;
                this._creationUser = value;
                this.RaisePropertyChanged("CreationUser");
            }
        }
        public DateTime CreationTime
        {
            get { return this._creationTime; }
            set
            {
                if (this._creationTime == value)
                    return;

                this._creationTime = value;
                this.RaisePropertyChanged("CreationTime");
            }
        }
        public string ModificationUser
        {
            get { return this._modificationUser; }
            set
            {
                if (this._modificationUser == value)
                    return;
                this._modificationUser = value;
                this.RaisePropertyChanged("ModificationUser");
            }
        }

        public DateTime ModificationTime
        {
            get { return this._modificationTime; }
            set
            {
                if (this._modificationTime == value)
                    return;

                this._modificationTime = value;
                this.RaisePropertyChanged("ModificationTime");
            }
        }

        public VPItemChangeInfo(IVPItemDataObject itemData)
        {
            if (itemData == null)
                throw new ArgumentNullException(nameof(itemData));

            this._itemData = itemData;
            // The status is saved before anything is written, so it can be restored once the
            // constructor has written back the values.
            EVPItemStatus statusBackup = this._itemData.Status;
            // The cast is done before the null-conditional. If ItemType is null, Parse receives
            // null instead of the code throwing here.
            EVPBlockTypes type = S7BlockTypes.Parse(((VPItemAttribute)this._itemData.ItemType)?.Value);

            this.IsSystemBlock = EVPBlockTypes.SDB == type || EVPBlockTypes.SFC == type || EVPBlockTypes.SFB == type;
            this.IsKnowHowProtected = this._itemData.Definitions.GetValue<byte>("know_how_protect", "value") > 0;


            // Missing values are replaced: an empty user becomes Environment.UserName and a zero
            // time becomes DateTime.Now. A freshly loaded item therefore never keeps empty fields.
            this.CreationUser = ValidateUser(this._itemData.GetCreationUser());
            this.CreationTime = ValidateTime(this._itemData.GetCreationTime());
            this.ModificationUser = ValidateUser(this._itemData.GetModificationUser());
            this.ModificationTime = ValidateTime(this._itemData.GetModificationTime());

            // Persists the normalized values, then puts back the saved status, whatever status the
            // writes may have left.
            this.WriteToItemData();
            this._itemData.Status = statusBackup;
        }




        /// <summary>
        /// Uses one clock reading for both stamps, so creation and modification times match when
        /// both change in a single call. Always writes and returns true.
        /// </summary>
        public bool Exchange()
        {
            string userName = Environment.UserName;
            DateTime currentTime = DateTime.Now;
            // Creation info is replaced only for WRITABLE_DIRTY items that are neither know-how
            // protected nor system blocks. A READONLY_DIRTY item keeps it.
            if (!this.IsKnowHowProtected && !this.IsSystemBlock && this._itemData.Status == EVPItemStatus.WRITABLE_DIRTY)
            {
                this.CreationUser = userName;
                this.CreationTime = currentTime;
            }
            if (this.UpdateChangeInfo)
            {
                // Both dirty states count here. This means a read-only dirty item still gets its
                // modification stamp updated.
                if (this._itemData.Status == EVPItemStatus.WRITABLE_DIRTY || this._itemData.Status == EVPItemStatus.READONLY_DIRTY)
                {
                    this.ModificationUser = userName;
                    this.ModificationTime = currentTime;
                }
            }
            this.WriteToItemData();
            return true;
        }

        /// <summary>
        /// Only clears the item reference; repeat calls do nothing once _disposedValue is set.
        /// Exchange must not be called afterwards, because WriteToItemData needs the reference.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this._disposedValue)
            {
                if (disposing)
                {
                    this._itemData = null;
                }

                this._disposedValue = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Users are stored as strings. Times are converted to the unsigned timestamp form by
        /// ConvertToUtc1984 before storing.
        /// </summary>
        private void WriteToItemData()
        {
            this._itemData.Definitions.SetValue("creationUser", "value", this.CreationUser, VPDataConvertFunction.EVPValueType.VPString);
            this._itemData.Definitions.SetValue("creationtime", "value", this.ConvertToUtc1984(this.CreationTime), VPDataConvertFunction.EVPValueType.VPUInt);
            this._itemData.Definitions.SetValue("modificationUser", "value", this.ModificationUser, VPDataConvertFunction.EVPValueType.VPString);
            this._itemData.Definitions.SetValue("modificationtime", "value", this.ConvertToUtc1984(this.ModificationTime), VPDataConvertFunction.EVPValueType.VPUInt);

        }

        #region Helpers

        /// <summary>
        /// Validates this instance.
        /// </summary>
        private string ValidateUser(string userName)
        {
            if (string.IsNullOrEmpty(userName))
                userName = Environment.UserName;

            return userName;
        }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        private DateTime ValidateTime(uint timeValue)
        {
            // A stored zero means no time was recorded, so the current local time is used. Any
            // other value is converted to local time by VPDataConvertFunction.GetLocalTime.
            if (timeValue == 0)
            {
                return DateTime.Now;
            }
            return VPDataConvertFunction.GetLocalTime(timeValue);
        }

        /// <summary>
        /// Counterpart of ValidateTime: VPDataConvertFunction.GetUtcTimeStamp turns the DateTime
        /// back into the stored uint form.
        /// </summary>
        private uint ConvertToUtc1984(DateTime timeStamp)
        {
            return VPDataConvertFunction.GetUtcTimeStamp(timeStamp);
        }
        #endregion
    }
}
