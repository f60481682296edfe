using System;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPTypes.Constants;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPManagement.Logging
{
    /// <summary>
    /// Logging funktions for the visual plant core-app
    /// </summary>
    public static class VPLoggingFunctions
    {
        #region Delegates
        /// <summary>
        /// Info message delegate(for appenvironment window logbook)
        /// </summary>
        /// <param name="sender">sender of message(object)</param>
        /// <param name="message">message</param>
        public delegate void VPDebugMessageDelegate(object sender, object message);
        /// <summary>
        /// ProjectInfo message delegate(for project logebook)
        /// </summary>
        /// <param name="sender">sender of message(object)</param>
        /// <param name="message">message</param>
        /// <param name="logentry">IVPLogEntry message(a detailed logging)</param>
        public delegate void VPProjectInfoMessageDelegate(object sender, object message, IVPLogEntry logentry);
        /// <summary>
        /// Clear delegate for clearing the appenvironment window logbook
        /// </summary>
        /// <param name="sender">sender of message(object)</param>
        public delegate void VPClearMessageDelegate(object sender);
        #endregion

        /// <summary>
        /// Ausgabe des Text ins AppEnvirement
        /// </summary>
        /// <param name="sender">object, der hier gelogged wird</param>
        /// <param name="message">gelogged NachrichtObjekt</param>
        /// <param name="category">klasse für messagewindow</param>
        public static void Write(this object sender, object message, VPLogCategory logCategory){
            //wenn noch kein LogManager zur verfügung steht,wird nachricht über den globaen eventcache an inizialisation weitergeleitet, bis der LM da ist.
            if (VPBindingManager.Instance.LogManager != null)
            {
                // message.ToString() throws on a null message, so callers must pass a non-null
                // message.
                VPBindingManager.Instance.LogManager.Write(sender, message.ToString(), logCategory);
            }
            else
            {
                // Before the LogManager exists the message goes through the event cache so it can
                // be replayed once logging is initialised.
                VPDynamicEventManager.Instance.InvokeHandler(VPBindingManager.Instance, ModuleEvents.WriteStaticDebugMessage, new[] { message });
            }

            //schreibt nachricht ins EnvirementWindowLogbook
            WriteToOutputWindow(sender, message, logCategory);
        }

        /// <summary>
        /// Ausgabe des WarningTextes ins ProjectLogbook
        /// </summary>
        /// <param name="sender">object, der hier gelogged wird</param>
        /// <param name="message">gelogged NachrichtObjekt</param>
        public static void WriteWarningToProjectLog(object sender, object message){
            // Passing Warning explicitly keeps WriteToOutputWindow from mapping ProjectLog to
            // Notification.
            WriteToOutputWindow(sender, message, VPLogCategory.ProjectLog, EVPErrorTypes.Warning);
        }

        /// <summary>
        /// Ausgabe als Debug-Meldung im LogManager
        /// </summary>
        /// <param name="sender">object, der hier gelogged wird</param>
        /// <param name="message">gelogged NachrichtObjekt</param>
        public static void Debug(this object sender, object message){
            if (VPBindingManager.Instance.LogManager != null)
            {
                VPBindingManager.Instance.LogManager.Write(sender, message.ToString(), VPLogCategory.Debug);
            }
            else
            {
                VPDynamicEventManager.Instance.InvokeHandler(VPBindingManager.Instance, ModuleEvents.WriteStaticDebugMessage, new[] {message});
            }
        }
        /// <summary>
        /// Ausgabe als Fehler im LogManager
        /// </summary>
        /// <param name="sender">object, der hier gelogged wird</param>
        /// <param name="message">gelogged NachrichtObjekt</param>
        public static void Error(this object sender, object message){
            if (VPBindingManager.Instance.LogManager != null)
            {
                VPBindingManager.Instance.LogManager.Write(sender, message.ToString(), VPLogCategory.Error);
            }
            else
            {
                VPDynamicEventManager.Instance.InvokeHandler(VPBindingManager.Instance, ModuleEvents.WriteStaticDebugMessage, new[] {message});
            }
        }
        /// <summary>
        /// Ausgabe als Fehler im LogManager
        /// </summary>
        /// <param name="sender">object, der hier gelogged wird</param>
        /// <param name="ex">Exception</param>
        public static void Error(this object sender, Exception ex){
            if (VPBindingManager.Instance.LogManager != null)
            {
                VPBindingManager.Instance.LogManager.Write(sender, ex.Message+ "\n" + ex.StackTrace, VPLogCategory.Error);
            }
            else
            {
                VPDynamicEventManager.Instance.InvokeHandler(VPBindingManager.Instance, ModuleEvents.WriteStaticDebugMessage, new object[] { ex.Message + "\n" + ex.StackTrace });
            }
        }

        /// <summary>
        /// Ausgabe als Fehler im LogManager, ohne Absender
        /// </summary>
        /// <param name="message">gelogged NachrichtObjekt</param>
        public static void Error(object message){
            Error(null, message);
        }

        /// <summary>
        /// Ausgabe als Info im LogManager
        /// </summary>
        /// <param name="sender">object, der hier gelogged wird</param>
        /// <param name="message">gelogged NachrichtObjekt</param>
        public static void Info(object sender, object message){
            if (VPBindingManager.Instance.LogManager != null)
            {
                VPBindingManager.Instance.LogManager.Write(sender, message.ToString(), VPLogCategory.Info);
            }
            else
            {
                VPDynamicEventManager.Instance.InvokeHandler(VPBindingManager.Instance, ModuleEvents.WriteStaticDebugMessage, new[] { message });
            }
        }

        /// <summary>
        /// Gibt an, ob Debug-Ausgaben im LogManager aktiviert sind
        /// </summary>
        public static bool IsDebugEnabled
        {
            get { return VPBindingManager.Instance.LogManager != null && VPBindingManager.Instance.LogManager.IsDebugEnabled; }
        }

        /// <summary>
        /// Schreibt die Meldung ins Output Fenster
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="message"></param>
        /// <param name="category"></param>
        private static void WriteToOutputWindow(object sender, object message, VPLogCategory category, EVPErrorTypes errorType = EVPErrorTypes.Unknown ){
            // Only an unknown error type is derived from the category; Error maps to Error, Info
            // and ProjectLog map to Notification, and every other category such as Debug is not
            // shown in the output window at all.
            if (errorType == EVPErrorTypes.Unknown){
                switch (category){
                    case VPLogCategory.Error:
                        errorType = EVPErrorTypes.Error;
                        break;
                    case VPLogCategory.Info:
                    case VPLogCategory.ProjectLog:
                        errorType = EVPErrorTypes.Notification;
                        break;
                    default:
                        return;
                }
            }

            try{
                // Without an output manager the message is only in the LogManager or event cache,
                // never in a logbook window.
                if (VPBindingManager.Instance.OutputManager == null){ return; }

                if (category == VPLogCategory.ProjectLog){
                    var x = VPBindingManager.Instance.OutputManager.CreateDefaultOutputEntry(SVPOutputControllerIds.ProjectLogbookController);
                    x.Message = message.ToString();
                    x.MessageObject = string.Format(@"{0}\{1}", Environment.UserDomainName, Environment.UserName);
                    var owner = sender as IVPOutputOwner;
                    // Only senders implementing IVPOutputOwner get a source caption in the project
                    // logbook; others leave it empty.
                    x.Source = owner != null ? owner.Caption : string.Empty;

                    x.ErrorType = VPBindingManager.Instance.OutputManager.CreateErrorType(errorType);
                    VPBindingManager.Instance.OutputManager.RaiseEvent(x, SVPOutputControllerIds.ProjectLogbookController);
                    
                }else{
                    var x = VPBindingManager.Instance.OutputManager.CreateDefaultOutputEntry(SVPOutputControllerIds.AppEnvironmentController);
                    x.Message = message.ToString();
                    x.Source = sender == null ? string.Empty : sender.ToString();
                    x.ErrorType = VPBindingManager.Instance.OutputManager.CreateErrorType(errorType);
                    // The active project is attached only when a model view manager with a loaded
                    // solution exists; otherwise Project stays at its default.
                    if (VPBindingManager.Instance.ModelViewManager != null && 
                        VPBindingManager.Instance.ModelViewManager.ProjectManager.ProjectSolution != null)
                    {
                        x.Project = VPBindingManager.Instance.ModelViewManager.ProjectManager.ProjectSolution.ActiveProject;
                    }
                    VPBindingManager.Instance.OutputManager.RaiseEvent(x, SVPOutputControllerIds.AppEnvironmentController);
                }
                
            }catch (Exception ex){
                if (VPBindingManager.Instance.LogManager != null)
                {
                    string logmessage = "Fehler beim Laden des Error Output Controllers - " + ex;
                    // The failure is written to the LogManager only, so it does not pass through
                    // WriteToOutputWindow again.
                    VPBindingManager.Instance.LogManager.Write(sender, logmessage, VPLogCategory.Info);
                }
            }
        }
    }
}
