namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    public enum EVPCodeNoteStatus
    {
        ToDo = 0,
        InProgress = 1,
        Done = 2,
        Rejected = 3,

        // Names under which the callers use the states above.
        NotStarted = ToDo,
        Completed = Done,
        Resubmit = Rejected
    }
}
