namespace Pelnolia.VPSystem.VPOnlineManagement.Controller
{
    /// <summary>
    /// Raised by an online controller (the sender) for each status it reports.
    /// </summary>
    public delegate void DVPOnlineControllerChanged(object sender, IVPOnlineControllerChangedArg arg);
}
