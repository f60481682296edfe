using System.Collections.Generic;
using System.IO;

namespace EcEniEngine
{
    /// <summary>
    /// Streams of files that an ESI references, keyed by the reference text, used instead of
    /// files beside the ESI.
    /// </summary>
    public class EsiReferenceList : Dictionary<string, Stream>
    {
    }
}
