namespace Pelnolia.BuildEnvironment.Contracts.BuildManagement
{
    /// <summary>
    /// Tells the build environment about changes of a project.
    /// </summary>
    public interface IVPProjectChangedMediator
    {
    }
}
