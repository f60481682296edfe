/*
 * Callback for trace reports that carries only info of type T; T is contravariant.
 */
namespace Pelnolia.VPSystem.VPManagement.DialogFactory
{
	public delegate void DVPReportTraceInfo<in T>(T info);
}
