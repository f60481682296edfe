/*
 * Lists the code snippets of a motion-control code definition. Each snippet names a block by
 * number and type and carries pre-call and post-call text, each with its own System.Version.
 */
using System.Collections.ObjectModel;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPElements.MotionControl
{
    public interface IVPS7MotionControlCodeDefinition
    {
        Collection<IVPS7MotionControlCodeSnippets>    CodeSnippets { get; set; }
    }

    public interface IVPS7MotionControlCodeSnippets
    {
        ushort            BlockNumber     { get; set; }
        EVPBlockTypes     BlockType       { get; set; }
        string            PreCallAscii    { get; set; }
        string            PostCallAscii   { get; set; }
        System.Version    PreCallVersion  { get; set; }
        System.Version    PostCallVersion { get; set; }
    }
}
