namespace Pelnolia.VPSystem.VPManagement.DialogFactory
{
    using System.Collections.Generic;
    using Pelnolia.VPSystem.VPTypes.Enumeration;
    using Pelnolia.VPSystem.VPTypes.Interfaces;

    /// <summary>
    /// Entry point for the dialogs of the framework. The dialogs themselves belong to the UI: its
    /// IVPDialogProvider registers a handler for each key below at VPDynamicEventManager, with
    /// VPBindingManager.Instance as owner. Without a registered handler nothing is shown and a
    /// request returns EVPDialogButtonTypes.None.
    /// </summary>
    public static class VPDialogProviderFactory
    {
        /// <summary>Func&lt;VPDialogProviderRequestArg, EVPDialogButtonTypes&gt;</summary>
        public const string UserRequestDialogKey = "VPDialogProviderFactory.UserRequestDialog";

        /// <summary>Action&lt;IVPException, EVPErrorTypes&gt;</summary>
        public const string SystemDialogKey = "VPDialogProviderFactory.SystemDialog";

        /// <summary>Action&lt;ProgressAnimationColor, string, double, IVPProgressExtension, object&gt;</summary>
        public const string ShowProgressKey = "VPDialogProviderFactory.ShowProgress";

        /// <summary>Action</summary>
        public const string HideProgressKey = "VPDialogProviderFactory.HideProgress";

        /// <summary>Action</summary>
        public const string ProgressRefreshKey = "VPDialogProviderFactory.ProgressRefresh";

        /// <summary>Func&lt;IVPGroupDialogOwner, IVPDialogWindow&gt;</summary>
        public const string OpenDialogKey = "VPDialogProviderFactory.OpenDialog";

        /// <summary>
        /// Answers of the user request dialogs, keyed by the context given with the request.
        /// </summary>
        public static Dictionary<string, VPDialogContext> ListOfDialogContexts { get; } = new Dictionary<string, VPDialogContext>();

        public static bool IsProgressActive { get; private set; }

        /// <summary>
        /// Asks the user. With a context whose answer was stored with "don't show anymore", the
        /// stored answer is returned without asking again; otherwise the answer is stored for it.
        /// </summary>
        public static EVPDialogButtonTypes ShowUserRequestDialog(string headerCaption, string message, string messageDetail = null,
            string helpLink = null, EVPMessageButtons buttons = EVPMessageButtons.YesNoButton,
            string iconSource = "/Pelnolia.Icons;component/Basic/Help_128.png", string context = null, int dontShowNextTimesTextId = 0)
        {
            if (context != null && ListOfDialogContexts.TryGetValue(context, out var stored) && stored.DontShowAnymore)
            {
                return stored.DialogResult;
            }

            var request = new VPDialogProviderRequestArg
            {
                HeaderCaption = headerCaption ?? string.Empty,
                Message = message ?? string.Empty,
                MessageDetail = messageDetail ?? string.Empty,
                HelpLink = helpLink ?? string.Empty,
                Buttons = buttons,
                IconSource = iconSource,
                Context = context,
                DontShowNextTimesTextId = dontShowNextTimesTextId,
                Type = EVPErrorTypes.Info
            };
            var result = VPDynamicEventManager.Instance.InvokeHandler<EVPDialogButtonTypes>(VPBindingManager.Instance, UserRequestDialogKey, request);
            if (context != null)
            {
                ListOfDialogContexts[context] = new VPDialogContext { DontShowAnymore = request.DontShowNextTimes, DialogResult = result };
            }
            return result;
        }

        public static void ShowSystemErrorDialog(IVPException exception)
        {
            ShowSystemDialog(exception, EVPErrorTypes.Error);
        }

        public static void ShowSystemWarningDialog(IVPException exception)
        {
            ShowSystemDialog(exception, EVPErrorTypes.Warning);
        }

        /// <summary>
        /// Shows the exception as the kind of dialog its own Type names.
        /// </summary>
        public static void ShowSystemDialogDependingOnTheType(IVPException exception)
        {
            ShowSystemDialog(exception, exception.Type);
        }

        private static void ShowSystemDialog(IVPException exception, EVPErrorTypes type)
        {
            VPDynamicEventManager.Instance.InvokeHandler(VPBindingManager.Instance, SystemDialogKey, exception, type);
        }

        public static void ShowProgress(ProgressAnimationColor color, string text, double size = 16, IVPProgressExtension progress = null, object context = null)
        {
            IsProgressActive = true;
            VPDynamicEventManager.Instance.InvokeHandler(VPBindingManager.Instance, ShowProgressKey, color, text, size, progress, context);
        }

        public static void HideProgress()
        {
            IsProgressActive = false;
            VPDynamicEventManager.Instance.InvokeHandler(VPBindingManager.Instance, HideProgressKey);
        }

        public static void DoProgressRefresh()
        {
            VPDynamicEventManager.Instance.InvokeHandler(VPBindingManager.Instance, ProgressRefreshKey);
        }

        public static IVPDialogWindow OpenDialog(IVPGroupDialogOwner owner)
        {
            return VPDynamicEventManager.Instance.InvokeHandler<IVPDialogWindow>(VPBindingManager.Instance, OpenDialogKey, owner);
        }
    }
}
