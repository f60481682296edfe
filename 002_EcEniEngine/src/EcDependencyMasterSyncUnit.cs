using System.Collections.Generic;

namespace EcEniEngine
{
    /// <summary>
    /// A master sync unit as laid out: its part of the process image, its commands and slaves.
    /// </summary>
    public class EcDependencyMasterSyncUnit
    {
        public EcDependencyMasterSyncUnit(EcConfigDeviceMasterSyncUnit settings)
        {
            Settings = settings;
            Commands = new List<EcDependencyFrameCommand>();
            SyncUnitGroup = new EcDependencySyncUnitGroup();
        }

        /// <summary>
        /// The user's settings, or generated settings for groups and default units.
        /// </summary>
        public EcConfigDeviceMasterSyncUnit Settings { get; private set; }

        internal int TaskIndex { get; set; }

        /// <summary>
        /// Byte offsets and sizes in the input and output process image.
        /// </summary>
        public uint InputOffset { get; internal set; }
        public uint OutputOffset { get; internal set; }
        public uint InputSize { get; internal set; }
        public uint OutputSize { get; internal set; }

        public List<EcDependencyFrameCommand> Commands { get; private set; }
        public EcDependencySyncUnitGroup SyncUnitGroup { get; private set; }
    }
}
