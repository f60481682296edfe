/*
 * Queues online requests that read a device's block list, read single block data and check whether
 * a password is needed, then turns the device's answers into cache entries and status events.
 * ReadExistingFiles, ReadFileData and CheckAccess wrap each job in a request item for the base
 * controller; ValidateProcessRequestItem merges or drops duplicates, and ProcessRequest runs the
 * access check first, then file lists, then reads. WorkRequest builds the device commands,
 * NextCommand invokes them, and ReceiveTelegram handles the replies. Initialize must run first,
 * since it sets CommunicationObject and Files. AccessCheck is never assigned here, so a caller
 * must set it before any password telegram arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.Communication.Password.PasswordRequest;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Caching;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPOnlineManagement.Cache;
using Pelnolia.VPSystem.VPOnlineManagement.Exception;
using Pelnolia.VPSystem.VPOnlineManagement.Extension;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Communication;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.VPSystem.VPOnlineManagement.Language;
using static Pelnolia.VPSystem.VPTypes.Extension.EVPBlockTypesExtension;

namespace Pelnolia.VPSystem.VPOnlineManagement.Controller
{
    public class VPS7OnlineFileController : VPS7OnlineControllerBase, IVPDeviceAuthentification
    {
        /// <summary>
        /// Maps a block type and number to block data. ReadFile answers fill it, and GetFileList
        /// answers add numbers with no data. Initialize replaces it with an empty cache.
        /// </summary>
        public IVPS7OnlineFileCache Files { get; set; }
        public object Context { get; private set; }
        /// <summary>
        /// Receives the sign-in flag, the entered password, the wrong-password flag and the cancel
        /// flag. The class reads none of them back, so it only records the outcome.
        /// </summary>
        public IVPAccessCheck AccessCheck { get; set; }
        public string DeviceName { get; set; }
        /// <summary>
        /// Set by CheckAccess. When the device demands a password, it decides whether the password
        /// dialog opens or the check just reports success and goes on.
        /// </summary>
        private bool WithLogin { get; set; }

        /// <summary>
        /// Leaves Context null, so the connector in Initialize gets a null context.
        /// </summary>
        public VPS7OnlineFileController() : base()
        { }

        /// <summary>
        /// The context is kept so that Initialize can pass it to the binding manager's connector.
        /// </summary>
        public VPS7OnlineFileController(object context) : base()
        {
            if (context == null)
                throw new VPSystemException(this, "::ctor", VPSystemOnlineManagementLanguageManager.Instance.GetText(11000014, "@The context is invalid or null."));
            this.Context = context;
        }

        /// <summary>
        /// Sends the password at once through its own command instead of the queue. The device's
        /// answer comes back as a SendPassword telegram, which resumes the worker held by
        /// NextCommand.
        /// </summary>
        public void SendPasswordAuthentification(string password)
        {
            IVPCommand cmd = this.CommunicationObject.GetCommand(EVPJobTypes.SendPassword);
            this.AccessCheck.Password = password;
            this.CommunicationObject.SetParameter(cmd, VPInteractionIPCCommEnum.Password.ToString(), password);
            cmd.Execute();
        }

        public void CancelAuthentification()
        {
            // Cancel resumes the telegram worker, reports the status, and AccessCheck
            // records that the prompt was cancelled.
            this.AccessCheck.IsCanceled = true;
            this.TelegramWorkerResume(true);
            this.InvokeComStatusChanged(new VPOnlineControllerStatusChangedEventArgs(EVPComStatus.ACTION_CANCELED));
        }

        /// <summary>
        /// Returns early when the owner is not a communication-manager owner, leaving
        /// CommunicationObject and Files unset. An existing CommunicationObject is reused, but each
        /// call replaces Files with an empty cache.
        /// </summary>
        public override void Initialize()
        {
            IVPCommunicationManagerOwner modul = this.ItemOwner as IVPCommunicationManagerOwner;
            if (modul == null) return;
            this.DeviceName = (modul as IVPDevice)?.Name ?? string.Empty;
            this.PcCommunicationInterface = modul.CommunicationSettings.ActivePcCommunicationInterface;
            if(this.CommunicationObject == null)
            {
                this.CommunicationObject = VPBindingManager.Instance.CommunicationConnector.ConnectAndGetCommands(this.Context) as IVPCommunicationObjectExtended;
            }
             this.Files = new VPS7OnlineFileCache();
        }

        /// <summary>
        /// Returns true only for answers it consumed. A password prompt that opens the dialog
        /// returns false and leaves the worker suspended until SendPassword answers or the prompt
        /// is cancelled.
        /// </summary>
        protected override bool ReceiveTelegram(EVPJobTypes telegramType, ushort telegramId, IVPAnswer data)
        {
            bool wasHandled = false;
             switch (telegramType)
            {
                case EVPJobTypes.PasswordRequired:
                    // The flag is read as an integer, and only the value 1 counts as sign-in
                    // required; 0 or any other value lets the check pass.
                    bool signInRequired = (Convert.ToInt32(data.Parameters[nameof(VPS7InteractionEnum.PasswordRequired)].GetValue()) == 1);
                    this.AccessCheck.SignInRequired = signInRequired;
                    if (signInRequired && WithLogin)
                    {
                        VPPasswordRequestDialogOwner vPPasswordRequestDialogOwner = new VPPasswordRequestDialogOwner(this, DeviceName ?? "", VPGlobalLanguageManager.Instance.GetText(70500054, "Leseberechtigung freischalten"));
                        vPPasswordRequestDialogOwner.ShowDialog();
                    }
                    else
                    {
                        // Reached both when no password is needed and when one is needed but
                        // CheckAccess was called without login, so in both cases the queue resumes
                        // and the connection is reported as password-set.
                        this.InvokeComStatusChanged(new VPOnlineControllerStatusChangedEventArgs(EVPComStatus.CONNECTION_PASSWORD_SET));
                        this.TelegramWorkerResume(true);
                        wasHandled = true;
                    }
                    break;

                case EVPJobTypes.SendPassword:
                    bool pwdIsCorrect = Convert.ToBoolean(data.Parameters[nameof(VPS7InteractionEnum.PasswordCorrect)].GetValue());
                    // The worker resumes even after a wrong password, and the status then reports
                    // ACTION_CANCELED, so queued reads proceed without access.
                    this.AccessCheck.IsWrongPassword = !pwdIsCorrect;
                    this.TelegramWorkerResume(true);
                    wasHandled = true;    
                    this.InvokeComStatusChanged(new VPOnlineControllerStatusChangedEventArgs(pwdIsCorrect ? EVPComStatus.CONNECTION_PASSWORD_SET : EVPComStatus.ACTION_CANCELED));
                    break;
                           
                case EVPJobTypes.ReadFile:
                    string fileType;
                    ushort num;
                    // The returned file name is split back into its type text and number. When it
                    // does not split, nothing is cached and no event is raised, yet the telegram
                    // still counts as handled.
                    if (data.Parameters[nameof(VPS7InteractionEnum.FileName)].GetValueAsString().GetFileNameInfo(out fileType, out num))
                    {
                        byte[] fileData = data.Parameters[nameof(VPS7InteractionEnum.FileData)].GetValue() as byte[];
                        IVPBlockType type = TranslateFileTypeToBlockType(fileType);
                        this.Files.Add(type, num, fileData);
                        this.InvokeComStatusChanged(new VPReadFileCompleteEventArgs(EVPComStatus.FILE_READ_FILEDATA_SUCCESS, type, num, fileData));
                    }
                    wasHandled = true;
                    break;

                case EVPJobTypes.GetFileList:
                    // The FileName parameter carries the type text that ReadExistingFilesInternal
                    // sent, such as "VDB", so it can be turned back into the block type the listed
                    // numbers belong to.
                    string fileTypeNum = data.Parameters[nameof(VPS7InteractionEnum.FileName)].GetValueAsString();
                    IVPFile[] fileList = data.Parameters[nameof(VPS7InteractionEnum.FileList)].GetValue() as IVPFile[];
                    IVPBlockType listBlockType = TranslateFileTypeToBlockType(fileTypeNum);
                    this.ExtractFileList(listBlockType, fileList);
                    this.InvokeComStatusChanged(new VPReadFileCompleteEventArgs(EVPComStatus.FILE_READ_EXISTFILES_SUCCESS, listBlockType));
                    wasHandled = true;
                    break;
            }
            return wasHandled;
        }

        /// <summary>
        /// Only file-list, read and access-check calls are invoked; a call of any other job type is
        /// skipped here.
        /// </summary>
        protected override void NextCommand(VPOnlineFunctionCall item)
        {
            if (item == null)
                return;
            switch (item.FunctionCallType)
            {
                case EVPJobTypes.GetFileList:
                case EVPJobTypes.ReadFile:              
                    item.Invoke();
                    break;

                case EVPJobTypes.PasswordRequired:
                    // The telegram worker is held before the access check is sent. It is resumed
                    // when the FUNC_ACCESS_CHECK or FUNC_ACCESS_CHECK_PWD answer arrives in
                    // ReceiveTelegram, or when the password prompt is cancelled, so queued reads
                    // wait for the password outcome.
                    this.TelegramWorkerSuspend();
                    item.Invoke();
                    break;
            }
        }

        /// <summary>
        /// Items are sorted by rank: PasswordRequired 0, GetFileList 1, ReadFile 2, others 4. A
        /// batch of [ReadFile, GetFileList, PasswordRequired] therefore runs as PasswordRequired,
        /// GetFileList, ReadFile. OrderBy keeps the queued order among equal ranks, and any
        /// exception silently drops the rest of the batch.
        /// </summary>
        protected override void ProcessRequest(List<VPCommandRequestItem> commandRequestItems)
        {
            try
            {
                foreach (VPCommandRequestItem requestItem in commandRequestItems.OrderBy(reg =>
                {
                    switch (reg.JobType)
                    {
                        case EVPJobTypes.GetFileList : return 1;
                        case EVPJobTypes.ReadFile : return 2;
                    }

                    if (reg.JobType == EVPJobTypes.PasswordRequired)
                        return 0;
                    
                    return 4;
                }))
                {
                    this.WorkRequest(requestItem);
                }
            }
            catch (System.Exception)
            { }
        }
       
        /// <summary>
        /// Every ReadFile request is added, and so is any job type not yet pending. A second
        /// GetFileList merges its block types into the pending one: pending {OB, FB} plus new {FB,
        /// DB} becomes {OB} after Except, then {OB, FB, DB}. Any other duplicate, such as a second
        /// PasswordRequired, is dropped.
        /// </summary>
        protected override void ValidateProcessRequestItem(IList<VPCommandRequestItem> requests, VPCommandRequestItem newRequest)
        {
            if (requests == null || newRequest == null)
                return;
            VPCommandRequestItem extisRequest = requests.FirstOrDefault(req => req.JobType == newRequest.JobType);
            if (extisRequest == null || extisRequest.JobType == EVPJobTypes.ReadFile) // we have to read data all time from online devices
            {
                requests.Add(newRequest);
                return;
            }
            else if (extisRequest.JobType == EVPJobTypes.GetFileList)
            {
                var existBlockTypes = extisRequest.GetContent<IVPBlockType>();
                if (existBlockTypes != null)
                {
                    var newBlockTypes = newRequest.GetContent<IVPBlockType>();
                    List<IVPBlockType> unionBlockTypes = existBlockTypes.Except(newBlockTypes).ToList();
                    unionBlockTypes.AddRange(newBlockTypes);
                    extisRequest.SetContent(unionBlockTypes.ToArray());
                }
            }
        }

        /// <summary>
        /// The finally block makes sure the base controller is disposed even when disposing the
        /// cache throws.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                (this.Files as IDisposable)?.Dispose();
            }
            finally
            {
                base.Dispose();
            }
        }

        #region PRIVATE Methods
        /// <summary>
        /// Turns one request into a queued function call. The access check asks the device in mode
        /// "R" and is added with the second AddFunctionCall argument set to false, unlike the file
        /// calls.
        /// </summary>
        private void WorkRequest(VPCommandRequestItem requestItem)
        {
            if (requestItem == null)
                return;
            switch (requestItem.JobType)
            {
                case EVPJobTypes.GetFileList : 
                    this.ReadExistingFilesInternal(requestItem);
                    break;

                case EVPJobTypes.ReadFile :
                    this.ReadFileDataInternal(requestItem);
                    break;

                case EVPJobTypes.PasswordRequired:
                    VPOnlineFunctionCall onlineFunctionCall = new VPOnlineFunctionCall(EVPJobTypes.PasswordRequired);
                    IVPCommand cmd = this.CommunicationObject.GetCommand(EVPJobTypes.PasswordRequired);
                    this.CommunicationObject.SetParameter(cmd, nameof(VPS7InteractionEnum.Modus), "R");
                    onlineFunctionCall.SetFunctionCall(cmd);
                    this.AddFunctionCall(onlineFunctionCall, false);
                    break;
            }
        }
 
        /// <summary>
        /// Turns the device's type text into a block type, with the leading "V" setting the flag
        /// argument: "VDB" gives DB with true, "DB" gives DB without it. Any other text, including
        /// null, gives UnKnown.
        /// </summary>
        private static IVPBlockType TranslateFileTypeToBlockType(string fileType)
        {
            switch (fileType)
            {
                case "OB" : return EVPBlockTypes.OB.ToIVPBlockType();
                case "VOB" : return EVPBlockTypes.OB.ToIVPBlockType(true);
                case "FB" : return EVPBlockTypes.FB.ToIVPBlockType();
                case "VFB" : return EVPBlockTypes.FB.ToIVPBlockType(true);
                case "FC" : return EVPBlockTypes.FC.ToIVPBlockType();
                case "VFC" : return EVPBlockTypes.FC.ToIVPBlockType(true);
                case "DB" : return EVPBlockTypes.DB.ToIVPBlockType();
                case "VDB" : return EVPBlockTypes.DB.ToIVPBlockType(true);
                case "SDB" : return EVPBlockTypes.SDB.ToIVPBlockType();
                case "VSDB" : return EVPBlockTypes.SDB.ToIVPBlockType(true);
                case "SFC" : return EVPBlockTypes.SFC.ToIVPBlockType();
                case "VSFC" : return EVPBlockTypes.SFC.ToIVPBlockType(true);
                case "SFB" : return EVPBlockTypes.SFB.ToIVPBlockType();
                case "VSFB" : return EVPBlockTypes.SFB.ToIVPBlockType(true);
            }
            return EVPBlockTypes.UnKnown.ToIVPBlockType();
        }

        /// <summary>
        /// Does the reverse of TranslateFileTypeToBlockType, prefixing "V" when IsVBlock is set.
        /// DB_UDT and DB_PLC_TAG both map to "DB". Any other type expands to all seven type texts,
        /// so an unknown non-V type asks for OB, FB, FC, DB, SDB, SFC and SFB.
        /// </summary>
        private static IEnumerable<string> TranslateBlockTypeToFileType(IVPBlockType blockType)
        {
            switch (blockType.Type)
            {
                case EVPBlockTypes.OB :
                    return new string[] { (blockType.IsVBlock ? "V" : string.Empty) + "OB" };

                case EVPBlockTypes.FB:
                    return new string[] { (blockType.IsVBlock ? "V" : string.Empty) + "FB" };

                case EVPBlockTypes.FC:
                    return new string[] { (blockType.IsVBlock ? "V" : string.Empty) + "FC" };

                case EVPBlockTypes.DB:
                case EVPBlockTypes.DB_UDT:
                case EVPBlockTypes.DB_PLC_TAG:
                    return new string[] { (blockType.IsVBlock ? "V" : string.Empty) + "DB" };

                case EVPBlockTypes.SDB:
                    return new string[] { (blockType.IsVBlock ? "V" : string.Empty) + "SDB" };

                case EVPBlockTypes.SFC:
                    return new string[] { (blockType.IsVBlock ? "V" : string.Empty) + "SFC" };

                case EVPBlockTypes.SFB:
                    return new string[] { (blockType.IsVBlock ? "V" : string.Empty) + "SFB" };

                default:
                    return blockType.IsVBlock ?
                        new string[] { "VOB", "VFB", "VFC", "VDB", "VSDB", "VSFC", "VSFB" } :
                        new string[] { "OB", "FB", "FC", "DB", "SDB", "SFC", "SFB" };
            }
        }

        /// <summary>
        /// Only names that parse as ushort are cached, each as a number without data: "12" adds 12,
        /// while "abc" or "70000" are skipped. The cache is created here if Initialize never set
        /// it.
        /// </summary>
        private void ExtractFileList(IVPBlockType blockType, IEnumerable<IVPFile> fileList)
        {
            if (fileList == null)
                return;
            if(this.Files == null)
            {
                this.Files = new VPS7OnlineFileCache();
            }
            foreach (var file in fileList)
            {
                ushort no;
                if (ushort.TryParse(file.FileName, out no))
                {
                    this.Files.Add(blockType, no);
                }
            }
        }

        /// <summary>
        /// Sends one GetFileList command per type text, so one unknown block type yields seven
        /// commands. A command is queued only if all three parameters are accepted; the &amp;&amp;
        /// chain stops at the first rejected one.
        /// </summary>
        private void ReadExistingFilesInternal(VPCommandRequestItem request)
        {
            this.LastError = null;
            IList<IVPBlockType> blockTypes = request.GetContent<IVPBlockType>();
            if (blockTypes.Any())
            {
                foreach (IVPBlockType blockType in blockTypes)
                {
                    foreach (string fileType in TranslateBlockTypeToFileType(blockType))
                    {
                        IVPCommand cmd = this.CommunicationObject.GetCommand(request.JobType);
                        if (CommunicationObject.SetParameter(cmd, nameof(VPS7InteractionEnum.FileType), EVPFileTypes.Block) &&
                            CommunicationObject.SetParameter(cmd, nameof(VPS7InteractionEnum.FileLocation), EVPFileLocations.ICE) &&
                            CommunicationObject.SetParameter(cmd, nameof(VPS7InteractionEnum.FileName), fileType))
                        {
                            VPOnlineFunctionCall onlineFunctionCall = new VPOnlineFunctionCall(request.JobType);
                            onlineFunctionCall.SetFunctionCall(cmd);
                            this.AddFunctionCall(onlineFunctionCall);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the first type-and-number tuple is used. The file name is the first type text plus
        /// the decimal number, so FB with number 12 is requested as "FB12". Logging in happens
        /// again right before queuing, because this runs later than ReadFileData.
        /// </summary>
        private void ReadFileDataInternal(VPCommandRequestItem request)
        {
            this.LastError = null;
            var typeAndNo = request.GetContent<Tuple<IVPBlockType, ushort>>().FirstOrDefault();
            if (typeAndNo != null)
            {
                VPOnlineFunctionCall onlineFunctionCall = new VPOnlineFunctionCall(request.JobType);

                IVPCommand cmd = this.CommunicationObject.GetCommand(request.JobType);
                string fileType = TranslateBlockTypeToFileType(typeAndNo.Item1).FirstOrDefault();
                if (CommunicationObject.SetParameter(cmd, nameof(VPS7InteractionEnum.FileType), EVPFileTypes.Block) &&
                    CommunicationObject.SetParameter(cmd, nameof(VPS7InteractionEnum.FileLocation), EVPFileLocations.ICE) &&
                    CommunicationObject.SetParameter(cmd, nameof(VPS7InteractionEnum.FileName), $"{fileType}{typeAndNo.Item2}"))
                {
                    onlineFunctionCall.SetFunctionCall(cmd);
                    this.DoLogIn();
                    this.AddFunctionCall(onlineFunctionCall);
                }
            }
        }
        #endregion

        #region IVPS7OnlineFileController implementiert

        /// <summary>
        /// Returns true once the request is queued, not when the list arrives. The result shows up
        /// later in Files and in a FILE_READ_EXISTFILES_SUCCESS event. On failure, false is
        /// returned and LastError holds the exception.
        /// </summary>
        public bool ReadExistingFiles(IVPBlockType type)
        {
            try
            {
                this.LastError = null;
                this.DoLogIn();
                VPCommandRequestItem requestItem = new VPCommandRequestItem(EVPJobTypes.GetFileList);
                requestItem.SetContent(new IVPBlockType[] { type }); 
                // ForceTelegramSend is set on this request, as on the reads and the access check
                // in this class.
                requestItem.ForceTelegramSend = true;
                this.AddProcessCommand(requestItem);

                return true;
            }
            catch (System.Exception ex)
            {
                this.LastError = new VPOnlineException(this, "::ReadExistingFiles", VPSystemOnlineManagementLanguageManager.Instance.GetText(11000009), ex) { MessageDetail = ex.Message };
            }
            return false;
        }

        /// <summary>
        /// The requested block's data arrives later through ReceiveTelegram, which stores it in
        /// Files and raises FILE_READ_FILEDATA_SUCCESS with the type, number and bytes.
        /// </summary>
        public bool ReadFileData(IVPBlockType type, ushort number)
        {
            try
            {
                this.LastError = null;
                this.DoLogIn();
                VPCommandRequestItem requestItem = new VPCommandRequestItem(EVPJobTypes.ReadFile);
                requestItem.SetContent(new Tuple<IVPBlockType, ushort>[] { new Tuple<IVPBlockType, ushort>(type, number) });
                requestItem.ForceTelegramSend = true;
                this.AddProcessCommand(requestItem);

                return true;
            }
            catch (System.Exception ex)
            {
                this.LastError = new VPOnlineException(this, "::ReadFileData", VPSystemOnlineManagementLanguageManager.Instance.GetText(11000010), ex) { MessageDetail = ex.Message };
            }
            return false;
        }

        /// <summary>
        /// WithLogin is stored before the request is queued, so the later PasswordRequired answer
        /// sees this call's choice; a later CheckAccess overwrites it for any answer still pending.
        /// </summary>
        public bool CheckAccess(bool withLogin)
        {
            try
            {
                WithLogin = withLogin;
                this.LastError = null;
                this.DoLogIn();
                VPCommandRequestItem requestItem = new VPCommandRequestItem(EVPJobTypes.PasswordRequired);
                requestItem.ForceTelegramSend = true;
                this.AddProcessCommand(requestItem);
                return true;
            }
            catch (System.Exception ex)
            {
                this.LastError = new VPOnlineException(this, "::CheckAccess", VPSystemOnlineManagementLanguageManager.Instance.GetText(11000010), ex) { MessageDetail = ex.Message };
            }
            return false;
        }

        /// <summary>
        /// Logs out and detaches from the connector before dropping the command object. Context is
        /// cleared only when a command object existed, so a second call leaves any remaining
        /// Context untouched.
        /// </summary>
        public void CloseCommunication()
        {
            this.LogOut();
            if (VPBindingManager.Instance != null && VPBindingManager.Instance.CommunicationConnector != null)
            {
                VPBindingManager.Instance.CommunicationConnector.Disconnect(this);
            }
            if (this.CommunicationObject != null)
            {
                this.IsConnected = false;
                this.CommunicationObject = null;
                this.Context = null;
            }
        }
        #endregion       
    }
}
