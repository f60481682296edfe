/*
 * Holds a source and its dependencies as plain objects, with dependency info keyed by object.
 */
using Pelnolia.S7System.Enumeration;
using System.Collections.Generic;

namespace  Pelnolia.S7System.Interfaces
{
    public interface IVPProjectCodeUnitData
    {
        object Source { get; }
        object Dependencies { get; }
        Dictionary<object, VPDependencyInfo> DependencyInfos { get; }
    }
}
