namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using Pelnolia.VPSystem.VPTypes.Enumeration;

    /// <summary>
    /// Information for business item UI.
    /// </summary>
    public interface IVPItemUIInfo
    {
        /// <summary>
        /// Gets or sets owner for this information. The information provider calss is implementor of IVPItemKandle.
        /// The client calles should use only IVPItemKandle interface to handle an item object.
        /// </summary>
        IVPItemUI Owner { get; set; }

        /// <summary>
        /// Gets  a value which shows, if the CPU is connected with the IDE (Online mode).
        /// </summary>        
        bool IsOnline{ get; }


        /// <summary>
        /// Gets or sets the communication status. In this case an item does not block. It is allows to handle commonm actions central (ProjectTree, PropertyBrowserm, ...)
        /// For example, an related status that effect all block instances, and that none are in main state for deleting is for communication status EVPComStatus.OS_DELETE_SP_OBJECT (or than) or
        /// EVPComStatus.SP_OBJECT (or than).
        /// </summary>
        EVPComStatus CommunicationStatus { get; set; }

        /// <summary>
        /// Gets or sets a value whether an item is busy.
        /// </summary>
        bool IsBusy { get; set; }

        /// <summary>
        /// Gets or sets an identifier for an item busy state.
        /// </summary>
        EVPItemStatus BusyStatus { get; set; }

        /// <summary>
        /// Gets or sets a value whether an item is beeing compared.
        /// </summary>
        bool IsCompared { get; set; }

        /// <summary>
        /// Gets or sets the Combare information for an item (business item, this is the local block compared with cached block. It does not compare with the PMM server Projekt!)
        /// </summary>
        IVPItemUIBlockCompareInfo CompareInfo { get; set; }

        /// <summary>
        /// Gets or sets a value whether an item has an error.
        /// </summary>
        bool IsError { get; set; }

        /// <summary>
        /// Gets or sets the error info for an item
        /// </summary>
        IVPItemUIErrorInfo ErrorInfo { get; set; }

        /// <summary>
        /// Gets or sets a value whether an item has an warning.
        /// </summary>
        bool IsWarning { get; set; }

        /// <summary>
        /// Gets or sets a value whether an item is protected.
        /// </summary>
        bool IsProtect { get; set; }

        /// <summary>
        /// Gets or sets the error infomation for an item
        /// </summary>
        IVPItemUIErrorInfo WarningInfo { get; set; }

        /// <summary>
        /// Gets or sets the consistency error info for an item
        /// </summary>
        IVPItemUIErrorInfo ConsistencyErrorInfo { get; set; }

        /// <summary>
        /// Gets or sets a value whether an item has an consistency error.
        /// </summary>
        bool IsConsistencyError { get; set; }

        /// <summary>
        /// Gets or sets the consistency warning info for an item
        /// </summary>
        IVPItemUIErrorInfo ConsistencyWarningInfo { get; set; }

        /// <summary>
        /// Gets or sets a value whether an item has an consistency warning.
        /// </summary>
        bool IsConsistencyWarning { get; set; }

        /// <summary>
        /// Gets or sets the image for item compare status
        /// </summary>
        string CompareImageSource { get; set; }

        /// <summary>
        /// Gets or sets the image for item error status
        /// </summary>
        string ErrorImageSource { get; set; }
        
        /// <summary>
        /// Gets or sets the image for item busy status
        /// </summary>
        string BusyImageSource { get; set; }       

        /// <summary>
        /// Gets or sets the image for item online status
        /// </summary>
        string OnlineImageSource { get; set; }
        
        /// <summary>
        /// Gets or sets the image for item warning status
        /// </summary>
        string WarningImageSource { get; set; }
        
        /// <summary>
        /// Gets the image for item protect status
        /// </summary>
        string ProtectImageSource { get; }

        /// <summary>
        /// Gets or sets the image for item consistency warning status
        /// </summary>
        string ConsistencyWarningImageSource { get; set; }
        
        /// <summary>
        /// Gets or sets the image for item consistency error status
        /// </summary>
        string ConsistencyErrorImageSource { get; set; }

        /// <summary>
        /// Function to call Property Chnaged to UI event
        /// </summary>
        /// <param name="propertyName">Name to change</param>
        void OnPropertyChanged(string propertyName);

        /// <summary>
        /// Function to call OnDispose to UI event
        /// </summary>
        void OnDispose();
    }
}
