/*
 * Checks the standard commands of a set of command groups, and separately the commands of a single
 * executer.
 */
namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    public interface IVPCommandProvider
    {
        void CheckStandardCommands(VPCommandGroups commandGroups);
        void CheckCommands(IVPCommandExecuter cmdExecuter);
    }
}
