/*
 * Holds the display state of one item entry: communication status, busy/changed status, compare,
 * error, warning, consistency and protection flags, and the icon path shown for each. Most setters
 * ignore an unchanged value and otherwise raise a property-changed notification, so bindings
 * refresh only on real changes. CommunicationStatus drives OnlineImageSource through a switch that
 * picks one of four icon families, and each family varies by the owner's Context. BusyStatus
 * writes through to the owning item's data and can flag the owning project as changed. The owner's
 * notification suspension also counts as suspension of this object.
 */
using System;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPTypes.Constants;

namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    public class VPItemUIInfo : VPObject, IVPItemUIInfo
    {
        #region Owner

        /// <summary>
        /// The item UI this info belongs to. The icon methods read its Context, and BusyStatus
        /// reaches the owning item through its ItemUIOwner. OnDispose sets it to null.
        /// </summary>
        public IVPItemUI Owner { get; set; }

        public override bool IsObjectChangeNotificationSuspended
        {
            // Counts as suspended when either this object's own flag is set or the owner reports
            // suspension. With no owner, only the own flag counts.
            get { return base.IsObjectChangeNotificationSuspended || (Owner != null && Owner.IsObjectChangeNotificationSuspended); }
            protected set { base.IsObjectChangeNotificationSuspended = value; }
        }

        #endregion

        #region Online

        public bool IsOnline
        {
            // False only for Undefined and Offline, so every other status yields true, including
            // CommOffline, DevOffline and Error. It has no backing field; the CommunicationStatus
            // setter raises its notification.
            get { return !(CommunicationStatus == EVPComStatus.Undefined || CommunicationStatus == EVPComStatus.Offline); }
        }

        private string _onlineImageSource;

        public string OnlineImageSource
        {
            get { return _onlineImageSource; }
            set
            {
                if (_onlineImageSource == value)
                    return;

                _onlineImageSource = value;
                this.RaisePropertyChanged(p => p.OnlineImageSource);
            }
        }

        private EVPComStatus _communicationStatus;
        public EVPComStatus CommunicationStatus
        {
            get { return _communicationStatus; }
            set
            {
                if (Equals(_communicationStatus, value))
                    return;

                _communicationStatus = value;

                // The icon is updated before IsOnline and CommunicationStatus are announced, so a
                // listener reacting to either already sees the matching OnlineImageSource.
                SetOnlineImageSource();

                this.RaisePropertyChanged(p => p.IsOnline);
                this.RaisePropertyChanged(p => p.CommunicationStatus);
            }
        }

        /// <summary>
        /// Maps the status to an icon family: CommOffline to stop, CommOnline and Online to run,
        /// Error to error, the four device or dongle offline statuses to standby, and Undefined to
        /// no image. Any status not listed, such as Offline, leaves OnlineImageSource as it was.
        /// </summary>
        private void SetOnlineImageSource()
        {
            switch (_communicationStatus)
            {
                case EVPComStatus.Undefined:
                    OnlineImageSource = null;
                    break;
                case EVPComStatus.CommOffline:
                    SetOnlineImageStop();
                    break;
                case EVPComStatus.CommOnline:
                case EVPComStatus.Online:
                    SetOnlineImageRun();
                    break;
                case EVPComStatus.Error:
                    SetOnlineImageError();
                    break;
                case EVPComStatus.DevOffline:
                case EVPComStatus.DongleDevOffline:
                case EVPComStatus.DongleCommOffline:
                case EVPComStatus.DongleOffline:
                    SetOnlineImageStandby();
                    break;
            }
        }

        /// <summary>
        /// Chooses the error icon by the owner's Context: the code unit and watch table contexts
        /// each have their own icon, and any other context gets the generic configuration error
        /// icon. Like the other three icon methods, it reads Owner.Context, so Owner must be set
        /// whenever the status changes to a mapped value other than Undefined.
        /// </summary>
        private void SetOnlineImageError()
        {
            if (SVPGlobalConstants.ApplicationContextCodeUnit == Owner.Context)
            {
                OnlineImageSource = "/Pelnolia.Icons;component/S7Code/CodeUnitOnlineError_16.png";
                return;
            }
            if (SVPGlobalConstants.ApplicationContextWatchTable == Owner.Context)
            {
                OnlineImageSource = "/Pelnolia.Icons;component/S7Code/BTOnlineError_16.png";
                return;
            }

            OnlineImageSource = "/Pelnolia.Icons;component/Environment/ConfigError_16.png";
        }

        /// <summary>
        /// Uses the same context order as the error icon. Outside the code unit and watch table
        /// contexts, the fallback is a pause icon.
        /// </summary>
        private void SetOnlineImageStandby()
        {
            if (SVPGlobalConstants.ApplicationContextCodeUnit == Owner.Context)
            {
                OnlineImageSource = "/Pelnolia.Icons;component/S7Code/CodeUnitOnlineStandby_16.png";
                return;
            }
            if (SVPGlobalConstants.ApplicationContextWatchTable == Owner.Context)
            {
                OnlineImageSource = "/Pelnolia.Icons;component/S7Code/BTOnlineStandby_16.png";
                return;
            }
                OnlineImageSource = "/Pelnolia.Icons;component/S7Code/Monitoring/Pause_16.png";

        }

        /// <summary>
        /// Outside the two special contexts, the fallback is the generic online icon, which is the
        /// same path the constructor assigns.
        /// </summary>
        private void SetOnlineImageRun()
        {
            if (SVPGlobalConstants.ApplicationContextCodeUnit == Owner.Context)
            {
                OnlineImageSource = "/Pelnolia.Icons;component/S7Code/CodeUnitOnlineRun_16.png";
                return;
            }
            if (SVPGlobalConstants.ApplicationContextWatchTable == Owner.Context)
            {
                OnlineImageSource = "/Pelnolia.Icons;component/S7Code/BTOnlineRun_16.png";
                return;
            }

            OnlineImageSource = "/Pelnolia.Icons;component/Connectivity/Online_16.png";
        }

        /// <summary>
        /// Outside the two special contexts, the fallback is the PLC stop icon.
        /// </summary>
        private void SetOnlineImageStop()
        {
            if (SVPGlobalConstants.ApplicationContextCodeUnit == Owner.Context)
            {
                OnlineImageSource = "/Pelnolia.Icons;component/S7Code/CodeUnitOnlineStop_16.png";
                return;
            }
            if (SVPGlobalConstants.ApplicationContextWatchTable == Owner.Context)
            {
                OnlineImageSource = "/Pelnolia.Icons;component/S7Code/BTOnlineStop_16.png";
                return;
            }

            OnlineImageSource = "/Pelnolia.Icons;component/Connectivity/PLCStop_16.png";
        }

        #endregion

        #region Busy/Changed

        private bool _isBusy;

        /// <summary>
        /// This is a plain flag with a notification. It is independent of BusyStatus and
        /// BusyImageSource.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value)
                    return;

                _isBusy = value;
                this.RaisePropertyChanged(p => p.IsBusy);
            }
        }

        private EVPItemStatus _busyStatus;

        public EVPItemStatus BusyStatus
        {
            get { return _busyStatus; }
            set
            {
                // Without an owner, the new value is discarded and _busyStatus keeps its old
                // value.
                if (Owner == null || _busyStatus == value)
                    return;

                // The value is stored before the owner item is checked. It therefore stays set
                // even when the owner is not a VPItem or has no ItemData and nothing is written
                // through.
                _busyStatus = value;

                VPItem item = Owner.ItemUIOwner as VPItem;
                if (item == null || item.ItemData == null)
                    return;

                // Writes the status through to the owning item's data, so this property and
                // ItemData.Status stay equal after every accepted assignment.
                item.ItemData.Status = _busyStatus;
                if (item.OwnerProject != null)
                {
                    // Only Changed, ChangedNotCompiled and New set HasChanges to true. Any other
                    // status leaves the project flag untouched, so it is never cleared here.
                    switch (_busyStatus)
                    {
                        case EVPItemStatus.Changed:
                        case EVPItemStatus.ChangedNotCompiled:
                        case EVPItemStatus.New:
                            item.OwnerProject.HasChanges = true;
                            break;
                    }
                }
            }
        }

        private string _busyImageSource;

        public string BusyImageSource
        {
            get { return _busyImageSource; }
            set
            {
                if (_busyImageSource == value)
                    return;

                _busyImageSource = value;
                this.RaisePropertyChanged(p => p.BusyImageSource);
            }
        }

        #endregion

        #region Compared

        private bool _isCompared;
        private string _compareImageSource;

        public bool IsCompared
        {
            get { return _isCompared; }
            set
            {
                if (_isCompared == value)
                    return;

                _isCompared = value;

                // The constructor does not create CompareInfo. The first real change of IsCompared
                // (false to true, since the field starts false) creates it, and later changes keep
                // the same instance.
                if (CompareInfo == null)
                    CompareInfo = new VPItemUIBlockCompareInfo(this);

                this.RaisePropertyChanged(p => p.IsCompared);
            }
        }

        public IVPItemUIBlockCompareInfo CompareInfo { get; set; }

        public string CompareImageSource
        {
            get { return _compareImageSource; }
            set
            {
                if (_compareImageSource == value)
                    return;

                _compareImageSource = value;
                this.RaisePropertyChanged("CompareImageSource");
            }
        }
        #endregion

        #region Errors

        private bool _isError;
        private string _errorImageSource;

        public bool IsError
        {
            get { return _isError; }
            set
            {
                if (_isError == value)
                    return;

                _isError = value;

                // The constructor already creates ErrorInfo, so this recreates it only if null was
                // assigned through the public setter.
                if (ErrorInfo == null)
                    ErrorInfo = new VPItemUIErrorInfo(this);

                this.RaisePropertyChanged(p => p.IsError);
            }
        }

        public IVPItemUIErrorInfo ErrorInfo { get; set; }

        public string ErrorImageSource
        {
            get { return _errorImageSource; }
            set
            {
                if (_errorImageSource == value)
                    return;

                _errorImageSource = value;
                this.RaisePropertyChanged(p => p.ErrorImageSource);
            }
        }

        private bool _isWarning;
        private string _warningImageSource;
        private bool _isProtect;

        public bool IsWarning
        {
            get { return _isWarning; }
            set
            {
                if (_isWarning == value)
                    return;

                _isWarning = value;

                // Same lazy fallback as IsError. WarningInfo is normally already created by the
                // constructor.
                if (WarningInfo == null)
                    WarningInfo = new VPItemUIErrorInfo(this);

                this.RaisePropertyChanged(p => p.IsWarning);
            }
        }

        public bool IsProtect
        {
            get { return _isProtect; }
            set
            {
                if (_isProtect == value)
                    return;

                _isProtect = value;
                this.RaisePropertyChanged(p => p.IsProtect);
            }
        }

        /// <summary>
        /// A fixed lock icon path with no backing field and no notification, because the value
        /// never changes.
        /// </summary>
        public string ProtectImageSource
        {
            get { return "/Pelnolia.Icons;component/Environment/Locked_16.png"; }
        }

        public IVPItemUIErrorInfo WarningInfo { get; set; }
        public IVPItemUIErrorInfo ConsistencyErrorInfo { get; set; }
        private bool _isConsistencyError;

        public bool IsConsistencyError
        {
            get { return _isConsistencyError; }
            set
            {
                if (_isConsistencyError == value)
                    return;

                _isConsistencyError = value;

                // Recreates the info object only if null was assigned, as for IsError.
                if (ConsistencyErrorInfo == null)
                    ConsistencyErrorInfo = new VPItemUIErrorInfo(this);

                this.RaisePropertyChanged(p => p.IsConsistencyError);
            }
        }

        public IVPItemUIErrorInfo ConsistencyWarningInfo { get; set; }
        private bool _isConsistencyWarning;
        private string _consistencyWarningImageSource;
        private string _consistencyErrorImageSource;

        public bool IsConsistencyWarning
        {
            get { return _isConsistencyWarning; }
            set
            {
                if (_isConsistencyWarning == value)
                    return;

                _isConsistencyWarning = value;

                // Recreates the info object only if null was assigned, as for IsError.
                if (ConsistencyWarningInfo == null)
                    ConsistencyWarningInfo = new VPItemUIErrorInfo(this);

                this.RaisePropertyChanged(p => p.IsConsistencyWarning);
            }
        }


        public string WarningImageSource
        {
            get { return _warningImageSource; }
            set
            {
                if (_warningImageSource == value)
                    return;

                _warningImageSource = value;
                this.RaisePropertyChanged(p => p.WarningImageSource);
            }
        }

        public string ConsistencyWarningImageSource
        {
            get { return _consistencyWarningImageSource; }
            set
            {
                if (_consistencyWarningImageSource == value)
                    return;

                _consistencyWarningImageSource = value;
                this.RaisePropertyChanged(p => p.ConsistencyWarningImageSource);
            }
        }

        public string ConsistencyErrorImageSource
        {
            get { return _consistencyErrorImageSource; }
            set
            {
                if (_consistencyErrorImageSource == value)
                    return;

                _consistencyErrorImageSource = value;
                this.RaisePropertyChanged(p => p.ConsistencyErrorImageSource);
            }
        }
        #endregion

        #region ctor

        public VPItemUIInfo(IVPItemUI owner)
        {
            // Owner is assigned first because the CommunicationStatus assignment can reach the
            // icon methods, which read Owner.Context.
            Owner = owner;

            // Assigning Undefined may set OnlineImageSource to null. The next line then sets the
            // online icon, so a new instance always starts with that icon whatever the status.
            CommunicationStatus = EVPComStatus.Undefined;
            OnlineImageSource = "/Pelnolia.Icons;component/Connectivity/Online_16.png";
            BusyImageSource = "/Pelnolia.Icons;component/Environment/Changed_16.png";
            ErrorImageSource = "/Pelnolia.Icons;component/Environment/ConfigError_16.png";
            WarningImageSource = "/Pelnolia.Icons;component/Environment/Inconsistence_16.png";
            CompareImageSource = "/Pelnolia.Icons;component/Basic/Status_Green_16.png";
            ConsistencyErrorImageSource = "/Pelnolia.Icons;component/Environment/Consistency_Error_16.png";
            ConsistencyWarningImageSource = "/Pelnolia.Icons;component/Environment/Consistency_Warning_16.png";
            // The four error info objects are created eagerly, and OnDispose relies on that.
            // CompareInfo is left to IsCompared.
            WarningInfo = new VPItemUIErrorInfo(this);
            ErrorInfo = new VPItemUIErrorInfo(this);
            ConsistencyErrorInfo = new VPItemUIErrorInfo(this);
            ConsistencyWarningInfo = new VPItemUIErrorInfo(this);
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Clears Owner, disposes the four info objects and then the base. Each info property must
        /// be non-null here, because OnDispose is called on it directly.
        /// </summary>
        protected override void OnDispose()
        {
            Owner = null;
            WarningInfo.OnDispose();
            ErrorInfo.OnDispose();
            ConsistencyErrorInfo.OnDispose();
            ConsistencyWarningInfo.OnDispose();
            base.OnDispose();
        }

        /// <summary>
        /// An explicit interface implementation that lets callers holding only IVPItemUIInfo run
        /// the protected dispose logic.
        /// </summary>
        void IVPItemUIInfo.OnDispose()
        {
            OnDispose();
        }

        #endregion
    }
}
