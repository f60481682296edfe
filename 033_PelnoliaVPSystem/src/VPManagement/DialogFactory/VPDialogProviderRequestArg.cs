namespace Pelnolia.VPSystem.VPManagement.DialogFactory
{
    using Pelnolia.VPSystem.VPTypes.Enumeration;
    using Pelnolia.VPSystem.VPTypes.Interfaces;

    /// <summary>
    /// Content of a dialog that a dialog provider shows on request: texts, icon, buttons and help link.
    /// </summary>
    public class VPDialogProviderRequestArg : IVPMessageContentOwner
    {
        public string Message { get; set; }

        public string MessageDetail { get; set; }

        public string IconSource { get; set; }

        public string HeaderCaption { get; set; }

        public EVPMessageButtons Buttons { get; set; }

        public string HelpLink { get; set; }

        public EVPErrorTypes Type { get; set; }

        public object Context { get; set; }

        public bool DontShowNextTimes { get; set; }

        public int DontShowNextTimesTextId { get; set; }

        /// <summary>
        /// Sets empty texts, the question icon, an OK button and the information type.
        /// </summary>
        protected void InitializeDefaults()
        {
            Message = string.Empty;
            MessageDetail = string.Empty;
            HeaderCaption = string.Empty;
            HelpLink = string.Empty;
            IconSource = "/Pelnolia.Icons;component/Basic/Help_128.png";
            Buttons = EVPMessageButtons.OK;
            Type = EVPErrorTypes.Info;
        }
    }
}
