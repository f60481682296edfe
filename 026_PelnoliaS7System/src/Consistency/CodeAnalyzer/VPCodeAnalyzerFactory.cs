using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPManagement.Logging;

namespace Pelnolia.S7System.Consistency.CodeAnalyzer
{
    /// <summary>
    /// This class is the connection interface to Client software
    /// </summary>
    /// <remarks>
    /// Use this class to get nformation for Symbolic and Absolute operands (Inputs, Outputs, Memory, Timer, Counter, Data)
    /// Peripheral operands, Instance data blocks, Jump Marks and
    /// Special constructs like arrays and structs/UDT's
    /// </remarks>
    public class VPCodeAnalyzerFactory : IVPCodeAnalyzerFactory
    {
        #region IVPCodeAnalyzerFactory

        /// <summary>
        /// Creates a instance of a IVPCodeAnalyzer
        /// </summary>
        /// <param name="sourceCodeProviderType">the <see cref="EVPSourceCodeProviderType"/> of the source code to be analyzed.</param>
        /// <param name="s7Code">the <see cref="IVPS7Code"/></param>
        /// <param name="symbolicCache">the <see cref="IVPSymbolicCache" /></param>
        /// <returns>an instance of <see cref="IVPCodeAnalyzer"/></returns>
        public IVPCodeAnalyzer CreateCodeAnalyzer(EVPSourceCodeProviderType sourceCodeProviderType, IVPS7Code s7Code, IVPSymbolicCache symbolicCache)
        {
            // Null inputs are logged and give null instead of throwing, so callers must check the
            // result.
            if ((s7Code == null) || (symbolicCache == null))
            {
                VPLoggingFunctions.Error(this, string.Format("CreateS7RefListDataItemCreator: IVPS7Code: {0} or IVPSymbolicCache: {1} is null.", s7Code, symbolicCache));
                return null;
            }

            // Graphical and text sources each get their own analyzer; both share the base lookup
            // logic.
            if (sourceCodeProviderType == EVPSourceCodeProviderType.Graphical)
            {
                return new VPCodeAnalyzerGraphical(s7Code, symbolicCache);
            }
            else if (sourceCodeProviderType == EVPSourceCodeProviderType.Text)
            {
                return new VPCodeAnalyzerTextBased(s7Code, symbolicCache);
            }
            else
            {
                // Any other provider type is logged and gives null.
                VPLoggingFunctions.Error(this, "CreateS7RefListDataItemCreator: Code source code provider type is not supported: " + sourceCodeProviderType);
                return null;
            }
        }
        #endregion
    }
}
