/*
 * One call that takes a license key and returns generated content keyed by string, each value a
 * byte array.
 */
using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.VPElements.Hmi;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi.Generator
{
    public interface IVPHmiDisplayGenerator
    {
        Dictionary<string, byte[]> Generate(string licenseKey);
    }
}
