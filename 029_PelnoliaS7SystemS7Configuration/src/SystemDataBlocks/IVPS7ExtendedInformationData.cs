/*
 * Internal contract for objects that render an extended string description; IVPS7ParameterGroup
 * declares a method with the same name without inheriting this interface.
 */
using Pelnolia.S7System.S7Configuration.ExternalDefinitions;
using Pelnolia.S7System.S7Configuration.Language;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    internal interface IVPS7ExtendedInformationData
    {
        string ToExtendedString();
    }
}
