using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPManagement.Logging;

namespace Pelnolia.S7System.S7Configuration.Implementations
{
    /// <summary>
    /// Parameter mask whose parameters come from the mask definition selected by its value, shifted
    /// by BytePosOffset and IdOffset.
    /// </summary>
    class VPS7ParameterMask : VPObject, IVPS7ParameterMask
    {
        // Hosting parameter mask definition
        private readonly VPS7ParameterMaskDefinitions _parameterMaskDefintions;
        string _valueAsString;

        // Mask definition attributes
        public int Id { get; private set; }
        public int BytePosOffset { get; private set; }
        public int IdOffset { get; private set; }
        public int DefaultValue { get; set; }

        // Mask-specific parameter
        public IVPS7Parameter this[int parameterIdentifier]
        {
            get
            {
                // Callers pass an unshifted identifier and IdOffset is added here. First throws if
                // no parameter matches.
                return Parameters.First(param => param.Identifier == IdOffset + parameterIdentifier);
            }
        }

        // IVPS7ParameterOwner
        // Parameters of the mask definition; successively changed according to the value
        public IEnumerable<IVPS7Parameter> Parameters { get; private set; }

        public string ValueAsString { get
            {
                return _valueAsString;
            }
            set
            {
                // Parameters are rebuilt only when the value changes. The value must parse as an
                // int and must name an existing definition Id, otherwise Parse or First throws.
                if (_valueAsString != value)
                {
                    _valueAsString = value;

                    var id = int.Parse(_valueAsString);
                    this.Parameters = GetParametersOfMaskDefinition(id).ToList();
                    this.RaisePropertyChanged(p => p.ValueAsString);
                }
            }
        }

        public VPS7ParameterMask(VPS7ParameterMaskDefinitions paramMaskDefinitions, XElement definition)
        {
            _parameterMaskDefintions = paramMaskDefinitions;

            var xMaskDef = definition.XPathSelectElement("definition");

            // Read attributes
            Id = int.Parse(xMaskDef.Attribute("id").Value);
            BytePosOffset = int.Parse(xMaskDef.Attribute("bytePosOffset").Value);
            IdOffset = int.Parse(xMaskDef.Attribute("idOffset").Value);

            // Read configuration
            var xConfig = definition.XPathSelectElement("configuration");
            _valueAsString = xConfig.Attribute("defaultValue").Value;
            DefaultValue = int.Parse(_valueAsString);

            // Get the default parameters from the mask definition and add them
            Parameters = GetParametersOfMaskDefinition(DefaultValue).ToList();
        }

        /// <summary>
        /// Gets the parameters of mask definition.
        /// Returns a copy of the parameter of the mask definition,
        /// adjusts the byteposition and the id with help of the
        /// offset attributes of the parameter mask.
        /// </summary>
        /// <param name="id">The id of the mask definition.</param>
        /// <returns>Copy of the parameters with adjusted property bytepos and id.</returns>
        private IEnumerable<VPS7Parameter> GetParametersOfMaskDefinition(int id)
        {
            var parameter = _parameterMaskDefintions.First(maskDefinition => maskDefinition.Id == id)
                .Parameters.Select(
                    param =>
                    {
                        // Create an instance and adjust bytepos and id
                        var p = VPS7Parameter.CreateInstance(param.Owner, (XElement)param.Definition);
                        // Fresh instances receive the offsets, so the shared definition parameters
                        // stay unshifted.
                        p.Value.BytePosition += BytePosOffset;
                        p.Identifier += IdOffset;

                        IVPS7ParameterValueDependencies vd = ((VPS7ParameterValue)(p.Value)).Dependencies;

                        // Adjust dependencies
                        if (vd != null)
                        {
                            AdjustDependencies(vd);
                        }
                        return p;
                    });
            return parameter;
        }

        /// <summary>
        /// Adjusts the dependencies.
        /// Set all ids of dependencies and all sub-dependencies according to the
        /// offset from the mask.
        /// </summary>
        /// <param name="dependencies">The dependencies.</param>
        private void AdjustDependencies(IVPS7ParameterValueDependencies dependencies)
        {
            if (dependencies.Count == 0)
            {
                return;
            }

            dependencies.ForEach(
                dep =>
                    {
                        // An id of 0 is not shifted, so it does not get an offset applied.
                        if (dep.ParameterId != 0)
                        {
                            dep.ParameterId += IdOffset;
                        }
                        // Recurses into sub-dependencies. A null child would throw on Count.
                        AdjustDependencies(dep.Dependencies);
                        return;
                    });
        }
    }
}
