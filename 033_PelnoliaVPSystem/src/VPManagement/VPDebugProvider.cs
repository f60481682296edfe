/*
 * Static debug-output entry points that take a message plus an optional category or detail; the
 * event manager passes caught exception messages to Fail.
 */
namespace Pelnolia.VPSystem.VPManagement {
    /// <summary>
    /// Pelnolia Library Debug Logging Support Provider
    /// </summary>
    public static class VPDebugProvider {
        public static void WriteLine(string debugMsg, string category = null) {
        }

        public static void ForceWriteLine(string debugMsg, string category = null) {
        }

        public static void Fail(string debugMsg, string detailMsg = null) {
        }
    }
}
