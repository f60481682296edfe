namespace Pelnolia.VPSystem.VPManagement.DialogFactory
{
    /// <summary>
    /// Color of the animation that the progress dialog shows.
    /// </summary>
    public enum ProgressAnimationColor
    {
        Blue,
        DarkBlue,
        Olive,
        Yellow
    }
}
