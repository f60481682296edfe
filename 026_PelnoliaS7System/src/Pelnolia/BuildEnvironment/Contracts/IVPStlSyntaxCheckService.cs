namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// The STL syntax check service of the build environment.
    /// </summary>
    public interface IVPStlSyntaxCheckService : IVPBuildEnvironmentService
    {
        void SetSyntaxLanguage(EVPSyntaxLanguage language);
        VPCheckLineSyntaxResponse CheckLineSyntax(VPCheckLineSyntaxRequest request);
        VPCheckParameterLineResponse CheckParameterLine(VPCheckParameterLineRequest request);
        VPIsInitialValueValidResponse IsInitialValueValid(VPIsInitialValueValidRequest request);
    }
}
