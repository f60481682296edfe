/*
 * Builds, from an XML element, a collection of parameter mask definitions: each
 * parameterMaskDefinition child becomes one definition holding its integer id attribute and the
 * parameters created from its parameter children, all sharing the given owner.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPObjects;
using System.Linq;
using System.Collections.ObjectModel;
using Pelnolia.VPSystem.VPTypes.Extension;
using System.Xml.XPath;

namespace Pelnolia.S7System.S7Configuration.Implementations
{
    class VPS7ParameterMaskDefinitions : Collection<VPS7ParameterMaskDefinition>
    {
        public VPS7ParameterMaskDefinitions(IVPS7ParameterOwner owner, XElement definition)
        {
            foreach (var xParamMask in definition.XPathSelectElements("parameterMaskDefinition").Select(xParamMask => new VPS7ParameterMaskDefinition(owner, xParamMask)))
            {
                this.Add(xParamMask);
            }
        }
    }

    class VPS7ParameterMaskDefinition : IVPS7ParameterMaskDefinition
    {
        public int Id { get; private set; }
        public List<IVPS7Parameter> Parameters { get; private set; }

        /// <summary>
        /// Leaves Id at 0 and Parameters null.
        /// </summary>
        public VPS7ParameterMaskDefinition()
        {
        }

        public VPS7ParameterMaskDefinition(IVPS7ParameterOwner owner, XElement definition)
        {
            // int.Parse throws when the id text is not an integer, and a missing id attribute
            // gives a null reference before parsing.
            Id = int.Parse(definition.Attribute("id").Value);

            Parameters = definition.XPathSelectElements("parameter").Select(xparam => (IVPS7Parameter)VPS7Parameter.CreateInstance(owner, xparam)).ToList();
        }
    }
}
