/*
 * Callback for progress reports that carries info of type T, a progress value and a count; T is
 * contravariant.
 */
namespace Pelnolia.VPSystem.VPManagement.DialogFactory
{
    public delegate void DVPReportProgressInfo<in T>(T info, int progressValue, int progressCount);
}
