/*
 * Collects EtherCAT log entries in an observable list and shows them in a log view. The view is
 * built in the constructor with this object as its data context, and a checkable main-menu command
 * is set up to show it. Entries arrive through AddEntry, either directly or through the
 * master-specific AddEntries overload, which turns a log level and message into an entry. Every
 * addition is marshalled onto the WPF dispatcher thread. Messages passed to the LogMsg overloads
 * are not stored here: they are filtered by ProcessMessage and forwarded to LogMessageReceived
 * subscribers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq.Expressions;
using System.Windows;
using EcCore;
using EcResources.Logger;
using Pelnolia.Fieldbus.VPEtherCAT.UI.Languages;
using Pelnolia.Fieldbus.VPEtherCAT.UI.UI;
using Pelnolia.S7System;
using Pelnolia.VPSystem.VPCommandImpl.Commands;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Constants;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Fieldbus.VPEtherCAT.UI.Model
{
    public class VPEtherCatOutputController : AbstractLogger, IVPOutputController
    {
        #region constants

       static string SHOW_LOG_COMMAND_NAME = "Show EtherCAT Log";

        #endregion

        #region fields

        private readonly object _view;

        #endregion

        #region constructor

        public VPEtherCatOutputController()
        {
            // Created before the view is built, so the collection is not null when the view's
            // DataContext is assigned below.
            LogEntries = new ObservableCollection<IVPOutputEntry>();

            // The caption id 100206000 is the same text id that Title resolves, so the menu entry
            // and the view caption show the same text; the icon is read from ImageSource.
            VPCheckableCommand command = new VPCheckableCommand(null);
            command.Identifier.Name = SHOW_LOG_COMMAND_NAME;
            command.Identifier.Id = -1001;
            command.Title.CaptionId = 100206000;
            command.Title.ImagePath = ImageSource;
            command.UiPlacement.IsMainMenu = true;
            command.UiPlacement.IsMainQuickCommand = true;
            command.IsChecked = false;

            Command = command;
            ControllerId = SVPOutputControllerIds.EtherCATController;
            _view = new VPEthercatLogView
            {
                DataContext = this
            };
        }

        #endregion
        
        #region properties
        
        public ObservableCollection<IVPOutputEntry> LogEntries { get; private set; }

        
        /// <summary>
        /// The setters of View, ImageSource, Title and ViewName ignore assignments; the view is
        /// fixed at construction and the other values are constants or looked up on each read.
        /// </summary>
        public object View
        {
            get { return _view; }
            set { }
        }

        public string ImageSource
        {
            get { return "/Pelnolia.Icons;component/Environment/DokumentClosed_16.png"; } 
            set { }
        }

        public string Title
        {
            get
            {
              return  VPEtherCATLanguageManager.Instance.GetText(100206000);
            }
            set { }
        }

        public string ViewName
        {
            get
            {
              return "EthercatLogView";
            }
            set { }
        }

        public VPCommand Command { get; set; }

        public Guid ControllerId { get; private set; }

        public bool IsTraceOutSuspended { get; set; }

        public string UICaption { get; }

        #endregion

        public event Action<LogLevel,string> LogMessageReceived;

        public IEnumerable<IVPOutputEntry> GetOutputList()
        {
            return LogEntries;
        }

        public void AddEntry(IVPOutputEntry entry)
        {
            // An ObservableCollection bound to a WPF view must be changed on the dispatcher
            // thread. Calls from other threads are queued with BeginInvoke and return before the
            // entry is added, so the entry appears in LogEntries later.
            if (Application.Current.Dispatcher.CheckAccess())
            {
                LogEntries.Add(entry);
            }
            else
            {
                Action<IVPOutputEntry> dlgt = outputEntry =>
                 {
                    LogEntries.Add(outputEntry);
                };

                Application.Current.Dispatcher.BeginInvoke(dlgt, entry);
            }
        }

        /// <summary>
        /// Each entry goes through AddEntry in array order, so entries from a background thread are
        /// queued one by one.
        /// </summary>
        public void AddEntries(IVPOutputEntry[] entries)
        {
            foreach (IVPOutputEntry entry in entries)
            {
                AddEntry(entry);
            }
        }

        public void ClearOutput(Expression<Func<IVPOutputEntry, bool>> criteria = null)
        {
            LogEntries.Clear();
        }

        public IVPOutputEntry CreateOutputEntry()
        {
            return new VPEthercatLogEntry();
        }

        #region implement IEtherCatLogger

        public void AddEntries(IVPIElemFieldbusMaster master, LogLevel logLevel, string msg)
        {
            VPEthercatLogEntry vpEthercatLogEntry = new VPEthercatLogEntry();
            // Device is the master's owner's owner; it stays null when that object is not an
            // IVPDevice.
            vpEthercatLogEntry.Device = master.ItemOwner.ItemOwner as IVPDevice;
            vpEthercatLogEntry.Message = msg;
            // EError maps to Error; EWarn and every other level map to Warning.
            switch (logLevel)
            {
                case LogLevel.EError:
                    vpEthercatLogEntry.ErrorType = VPBindingManager.Instance.OutputManager.CreateErrorType(EVPErrorTypes.Error);
                    break;
                case LogLevel.EWarn:
                    vpEthercatLogEntry.ErrorType = VPBindingManager.Instance.OutputManager.CreateErrorType(EVPErrorTypes.Warning);
                    break;
                default:
                    vpEthercatLogEntry.ErrorType = VPBindingManager.Instance.OutputManager.CreateErrorType(EVPErrorTypes.Warning);
                    break;
            }
            AddEntry(vpEthercatLogEntry);
        }

        public  void LogMsg(LogLevel logLevel, string msg)
        {
            // Messages that ProcessMessage rejects for their level are dropped; with no subscriber
            // the null-conditional call does nothing.
            if (ProcessMessage(logLevel) == false)
                return;
            LogMessageReceived?.Invoke(logLevel, msg);
        }

        /// <summary>
        /// Same filtering as the overload above, with level and text read from the entry.
        /// </summary>
        public override void LogMsg(LogEntry logEntry)
        {
            if (ProcessMessage(logEntry.LogLevel) == false)
                return;
            LogMessageReceived?.Invoke(logEntry.LogLevel, logEntry.Msg);
        }

        #endregion

  
    }
}
