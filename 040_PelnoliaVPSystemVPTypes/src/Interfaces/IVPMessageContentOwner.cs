/*
 * Content of a user message: text and detail, icon, header caption, buttons, help link, error
 * type, context and a don't-show-again choice.
 */
namespace Pelnolia.VPSystem.VPTypes.Interfaces
{
    using Pelnolia.VPSystem.VPTypes.Enumeration;

    public interface IVPMessageContentOwner
    {
        string Message { get; set; }

        string MessageDetail { get; set; }

        string IconSource { get; set; }

        string HeaderCaption { get; set; }

        /// <summary>
        /// A flags value; a combination such as OkCancelButton shows several buttons.
        /// </summary>
        EVPMessageButtons Buttons { get; set; }

        string HelpLink { get; set; }

        EVPErrorTypes Type { get; set; }

        object Context { get; set; }

        bool DontShowNextTimes { get; set; }

        int DontShowNextTimesTextId { get; set; }

    }
}
